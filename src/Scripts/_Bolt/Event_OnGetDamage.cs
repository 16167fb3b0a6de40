// Bolt-generated entity event (plain C#): damage a creature took.
using Bolt;

public class Event_OnGetDamage : Bolt.Event
{
    public float Damage;
    public BoltEntity Source;
    public BoltEntity ArrowSource;
    public bool showPopup;

    Event_OnGetDamage(BoltEntity entity, EntityTargets targets) : base(entity, targets) { }

    /// <summary>
    /// Without a targets argument the event goes to everyone; the private constructor leaves Create
    /// as the only way to build it.
    /// </summary>
    public static Event_OnGetDamage Create(BoltEntity entity) { return new Event_OnGetDamage(entity, EntityTargets.Everyone); }

    public static Event_OnGetDamage Create(BoltEntity entity, EntityTargets targets) { return new Event_OnGetDamage(entity, targets); }
}
