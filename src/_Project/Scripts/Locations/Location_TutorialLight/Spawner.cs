/*
 * Update drops destroyed mobs, and mobs whose Mob HP is zero or less, from the list; then, once
 * per spawnTime, it spawns one random prefab unless a cap is reached.
 */
using System.Collections.Generic;
using Extensions;
using UnityEngine;

// Spawns mobs around itself while enabled, keeping at most maxAlive of them alive.
public class Spawner : MonoBehaviour
{
    public GameObject[] mobPrefabs = new GameObject[0];
    public float spawnTime = 5f;
    public float firstSpawnDelay = 1f;
    public int maxAlive = 3;
    public int totalLimit = 0; // 0: no limit
    public float range = 1f;

    public List<GameObject> mobs = new List<GameObject>();

    int spawnedTotal;
    float nextSpawn;

    void OnEnable()
    {
        nextSpawn = Time.time + firstSpawnDelay;
    }

    void Update()
    {
        mobs.RemoveAll(m => m == null || (m.GetComponent<Mob>() && m.GetComponent<Mob>().HP_cur <= 0));

        if (Time.time < nextSpawn) return;
        // The timer restarts even when a cap blocks the spawn, so after a mob dies the replacement
        // waits for the next tick, up to spawnTime.
        nextSpawn = Time.time + spawnTime;

        if (mobs.Count >= maxAlive || (totalLimit > 0 && spawnedTotal >= totalLimit)) return;

        Spawn();
    }

    public GameObject Spawn()
    {
        GameObject prefab = mobPrefabs.RandomItem();
        if (prefab == null) return null;

        // The offset is within range in x and y; converting the Vector2 for Instantiate sets z to
        // 0.
        Vector2 pos = (Vector2)transform.position + Random.insideUnitCircle * range;
        GameObject mob = Instantiate(prefab, pos, Quaternion.Euler(0, 0, Random.Range(0, 360)));
        mobs.Add(mob);
        spawnedTotal++;
        return mob;
    }
}
