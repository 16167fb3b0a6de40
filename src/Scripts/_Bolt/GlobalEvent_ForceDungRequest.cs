// Bolt-generated global event (plain C#): a client asks the server to stream the floor map again.
using Bolt;

public class GlobalEvent_ForceDungRequest : Bolt.Event
{
    GlobalEvent_ForceDungRequest(GlobalTargets targets) : base(targets) { }

    public static GlobalEvent_ForceDungRequest Create() { return new GlobalEvent_ForceDungRequest(GlobalTargets.Everyone); }

    public static GlobalEvent_ForceDungRequest Create(GlobalTargets targets) { return new GlobalEvent_ForceDungRequest(targets); }
}
