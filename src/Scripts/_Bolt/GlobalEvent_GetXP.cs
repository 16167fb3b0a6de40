// Bolt-generated global event (plain C#): experience shared with the other players.
using Bolt;

public class GlobalEvent_GetXP : Bolt.Event
{
    public int Value;
    public BoltEntity XpSource;

    GlobalEvent_GetXP(GlobalTargets targets) : base(targets) { }

    public static GlobalEvent_GetXP Create() { return new GlobalEvent_GetXP(GlobalTargets.Everyone); }

    public static GlobalEvent_GetXP Create(GlobalTargets targets) { return new GlobalEvent_GetXP(targets); }
}
