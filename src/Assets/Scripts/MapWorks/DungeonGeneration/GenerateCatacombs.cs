/*
 * Builds catacombs offline or on the Bolt server: walls, floor finishing and room extras, then
 * marks generation done. Clients wait for the floor instead.
 */
using Bolt;
using UnityEngine;
using c;

/// <summary>
/// Class for creating a catacombs on a level.
/// </summary>
public class GenerateCatacombs : Generation
{
    public void Generate()
    {
        if (BoltNetwork.IsConnected == false || BoltNetwork.IsServer)
        {
            GenerateWalls();
            FinilizeFloor();
            BuildOtherForRooms();
            GenerManager.WasGenerated = true;
            Invoke("UpdateSFSS", 0.05f);
        }
        else
        {
            StartCoroutine(WaitWhileFloorGenerate(true));
        }
    }
}
