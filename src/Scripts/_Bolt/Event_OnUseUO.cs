// Bolt-generated entity event (plain C#): a usable object was used.
using Bolt;

public class Event_OnUseUO : Bolt.Event
{
    Event_OnUseUO(BoltEntity entity, EntityTargets targets) : base(entity, targets) { }

    public static Event_OnUseUO Create(BoltEntity entity) { return new Event_OnUseUO(entity, EntityTargets.Everyone); }

    public static Event_OnUseUO Create(BoltEntity entity, EntityTargets targets) { return new Event_OnUseUO(entity, targets); }
}
