/*
 * Spawns one prefab per use at a set transform, then starts a cooldown of timeUseOffset seconds.
 * During the cooldown disableOnUse is hidden and enableOnUse is shown. Condition and FixedUpdate
 * both swap the two objects back once the cooldown has passed.
 */
using UnityEngine;
using Bolt;

/// <summary>
/// Спавн предмета, если таковой требуется.
/// </summary>
public class UO_SpawnObject : IUO
{
    /// <summary>
    /// ПРиклеп объекта для спавна.
    /// </summary>
    public GameObject[] SpawnedPrefabs;
    /// <summary>
    /// Место спавна объекта.
    /// </summary>
    public Transform SpawnObjectPosition;
    /// <summary>
    /// Выбрать рандомный предмет из массива SpawnedPrefabs при создании объекта.
    /// </summary>
    public bool RandomObject = false;

    public GameObject disableOnUse;
    public GameObject enableOnUse;

    public float timeUseOffset;
    private float _time = 0f;
    private bool used = false;
    private int index;
    /// <summary>
    /// Besides reporting whether the cooldown is over and prefabs exist, this also restores the
    /// idle visuals on the first check after the cooldown ends.
    /// </summary>
    public override bool Condition(Creature t)
    {
        if (used && Time.time > _time)
        {
            disableOnUse.SetActive(true);
            enableOnUse.SetActive(false);
            used = false;
        }
        return Time.time > _time && SpawnedPrefabs.Length != 0;
    }
    public override void OnUse()
    {
        disableOnUse.SetActive(false);
        enableOnUse.SetActive(true);
        OnUseRPC();
    }
    public void OnUseRPC()
    {
        // The index advances before spawning, so in order mode with three prefabs successive uses
        // pick 1, 2, 0; with one prefab it stays 0.
        if (SpawnedPrefabs.Length > 1)
        {
            if (RandomObject)
                index = Random.Range(0, SpawnedPrefabs.Length);
            else
            {
                index++;
                if (index >= SpawnedPrefabs.Length)
                    index = 0;
            }
        }
        // Offline the spawn is a local Instantiate; online only the server creates it, through
        // Bolt.
        if (!BoltNetwork.IsConnected || BoltNetwork.IsServer)
        {
            GameObject g = BoltNetwork.IsConnected ? (GameObject)BoltNetwork.Instantiate(SpawnedPrefabs[index], SpawnObjectPosition.position, SpawnObjectPosition.rotation) :
                Instantiate(SpawnedPrefabs[index], SpawnObjectPosition.position, SpawnObjectPosition.rotation);

            if (g.GetComponent<AIController>())
                GameManager.Instance.AddMob(g.GetComponent<AIController>(), true);
        }
        // The cooldown and the used flag are set on every caller, including peers that skipped the
        // spawn.
        _time = Time.time + timeUseOffset;
        used = true;
    }
    private void FixedUpdate()
    {
        if (!disableOnUse.activeInHierarchy && Time.time > _time)
        {
            disableOnUse.SetActive(true);
            enableOnUse.SetActive(false);
        }
    }
}
