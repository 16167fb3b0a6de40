// Bolt-generated entity event (plain C#): damage dealt to a container.
using Bolt;

public class Event_ContainerDamage : Bolt.Event
{
    public int index;
    public float Damage;
    public BoltEntity ArrowSource;

    Event_ContainerDamage(BoltEntity entity, EntityTargets targets) : base(entity, targets) { }

    /// <summary>
    /// The constructor is private, so Create is the only way to make this event; the one-argument
    /// form targets EntityTargets.Everyone.
    /// </summary>
    public static Event_ContainerDamage Create(BoltEntity entity) { return new Event_ContainerDamage(entity, EntityTargets.Everyone); }

    public static Event_ContainerDamage Create(BoltEntity entity, EntityTargets targets) { return new Event_ContainerDamage(entity, targets); }
}
