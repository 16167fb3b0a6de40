// Bolt-generated entity event (plain C#): a creature taken under (or released from) a wizard's control.
using Bolt;

public class Event_CreatureSetAsControlled : Bolt.Event
{
    public bool Controlled;
    public float Time;
    public BoltEntity Wizard;

    Event_CreatureSetAsControlled(BoltEntity entity, EntityTargets targets) : base(entity, targets) { }

    public static Event_CreatureSetAsControlled Create(BoltEntity entity) { return new Event_CreatureSetAsControlled(entity, EntityTargets.Everyone); }

    public static Event_CreatureSetAsControlled Create(BoltEntity entity, EntityTargets targets) { return new Event_CreatureSetAsControlled(entity, targets); }
}
