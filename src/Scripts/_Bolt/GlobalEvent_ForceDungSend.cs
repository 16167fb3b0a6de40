// Bolt-generated global event (plain C#): the server announces a floor map send.
using Bolt;

public class GlobalEvent_ForceDungSend : Bolt.Event
{
    GlobalEvent_ForceDungSend(GlobalTargets targets) : base(targets) { }

    public static GlobalEvent_ForceDungSend Create() { return new GlobalEvent_ForceDungSend(GlobalTargets.Everyone); }

    public static GlobalEvent_ForceDungSend Create(GlobalTargets targets) { return new GlobalEvent_ForceDungSend(targets); }
}
