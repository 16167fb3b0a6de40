/*
 * Awake publishes the instance and keeps it across scene loads; OnDestroy clears it only if it is
 * still the published one. Every write to the state goes through IsServerState, so only the
 * server's owned, attached entity changes it, and calls from anywhere else are ignored. NextFloor
 * runs only on the server: it waits nextFloorDelay seconds of real time, then sets FloorDeep to
 * one past GameManager's current floor and uses the scene's stairs.
 */
using System.Collections;
using System.Collections.Generic;
using Bolt;
using UnityEngine;

// The server's dungeon record shared with every player of a session: floor depth, start floor, whether a floor is
// being played, the lobby players, and the countdown to the next floor once the server takes the stairs.
public class DungeonNetworkManager : EntityBehaviour<DungeonNetworkManager.IDungeonState>
{
    public interface IDungeonState : IState
    {
        int FloorDeep { get; set; }
        int StartFloorIndex { get; set; }
        bool DungIsActive { get; set; }
    }

    public static DungeonNetworkManager Instance;

    public List<LobbyPlayer> lobbyPlayers = new List<LobbyPlayer>();
    public float nextFloorDelay = 1.5f;

    IEnumerator nextFloor;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    bool IsServerState
    {
        // The server, attached and owner tests must all hold, and entity and its attachment are
        // checked before any state access.
        get { return BoltNetwork.IsServer && entity && entity.IsAttached && entity.IsOwner; }
    }

    public void ChangeDungState(bool active)
    {
        if (IsServerState)
        {
            state.DungIsActive = active;
        }
    }

    public void ChangeNetworkFloorDeep(int deep)
    {
        if (IsServerState)
        {
            state.FloorDeep = deep;
        }
    }

    public void NextFloor()
    {
        if (!BoltNetwork.IsServer)
        {
            return;
        }
        // A repeated call restarts the wait instead of running two countdowns.
        StopNextFloor();
        nextFloor = NextFloorCoroutine();
        StartCoroutine(nextFloor);
    }

    public void StopNextFloor()
    {
        if (nextFloor != null)
        {
            StopCoroutine(nextFloor);
            nextFloor = null;
        }
    }

    IEnumerator NextFloorCoroutine()
    {
        // Uses real time, so a timeScale of 0 doesn't hold the countdown.
        yield return new WaitForSecondsRealtime(nextFloorDelay);
        // Cleared before the stairs run, so a later StopNextFloor finds nothing to stop.
        nextFloor = null;
        UO_Stairs stairs = FindObjectOfType<UO_Stairs>();
        if (stairs)
        {
            // With curDungLvl at 4, the shared FloorDeep becomes 5 just before the stairs are
            // used. When the scene has no stairs, neither step happens.
            ChangeNetworkFloorDeep(GameManager.Instance.curDungLvl + 1);
            stairs.OnUse();
        }
    }
}
