// Bolt-generated global event (plain C#): the spawn position (or spawned character) for the other players.
using Bolt;
using UnityEngine;

public class GlobalEvent_PlayerSpawn : Bolt.Event
{
    public Vector3 Position;
    public BoltEntity Character;

    GlobalEvent_PlayerSpawn(GlobalTargets targets) : base(targets) { }

    public static GlobalEvent_PlayerSpawn Create() { return new GlobalEvent_PlayerSpawn(GlobalTargets.Everyone); }

    public static GlobalEvent_PlayerSpawn Create(GlobalTargets targets) { return new GlobalEvent_PlayerSpawn(targets); }
}
