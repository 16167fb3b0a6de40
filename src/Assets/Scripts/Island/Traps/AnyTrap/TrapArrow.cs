/*
 * Fires arrows from every configured spawn transform at a fixed interval. When offline, Awake
 * pre-creates a pool of six arrows per spawn point, and Arch reuses them in rotation. In a
 * connected Bolt session only the server fires, creating a new arrow per spawn point for each
 * volley; clients return early in FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrapArrow : MonoBehaviour
{
    public GameObject Arrow;

    public float timeOffset;
    public Transform[] arrowPositions;
    public float timeNext;

    List<GameObject> arrowsPool = new List<GameObject>();
    private int poolIndex;

    private void Awake()
    {
        // Turns timeNext from a relative delay into an absolute time, so the first volley comes
        // timeNext seconds after Awake.
        timeNext += Time.time;

        if (!BoltNetwork.IsConnected)
        {
            // Pool size example: two spawn points give 12 arrows, enough for six volleys before an
            // arrow is reused.
            for (int i = 0; i < 6 * arrowPositions.Length; i++)
            {
                arrowsPool.Add(CustomPhotonNetwork.Instantiate(Arrow, Vector2.zero, Quaternion.identity));

                arrowsPool[i].SetActive(false);
            }
        }
    }

    private void FixedUpdate()
    {
        if (BoltNetwork.IsConnected && !BoltNetwork.IsServer)
            return;

        // A timeOffset of zero or less turns off automatic firing; Arch can still be called
        // directly.
        if (timeOffset > 0)
            if (Time.time > timeNext)
            {
                Arch();

                timeNext = Time.time + timeOffset;
            }
    }

    public void Arch()
    {
        if (!BoltNetwork.IsConnected)
        {
            foreach (Transform item in arrowPositions)
            {
                arrowsPool[poolIndex].SetActive(true);
                arrowsPool[poolIndex].transform.position = item.position;
                arrowsPool[poolIndex].transform.rotation = item.rotation;
                // The index wraps to 0 after the last slot. With two spawn points it cycles
                // through 0 to 11, so the oldest arrow is reused first.
                if (poolIndex < (6 * arrowPositions.Length) - 1)
                    poolIndex++;
                else
                    poolIndex = 0;
            }
        }
        else if (BoltNetwork.IsServer)
            foreach (Transform item in arrowPositions)
            {
                GameObject boltSlashAttack = CustomPhotonNetwork.Instantiate(Arrow, Vector2.zero, Quaternion.identity);
                boltSlashAttack.transform.position = item.position;
                boltSlashAttack.transform.rotation = item.rotation;
            }
    }
}
