// Bolt-generated entity event (plain C#): a special attack (block).
using Bolt;

public class AttackEvent_Special : Bolt.Event
{
    public bool Pressed;

    AttackEvent_Special(BoltEntity entity, EntityTargets targets) : base(entity, targets) { }

    /// <summary>
    /// Uses EntityTargets.Everyone unless the overload below is given other targets; because the
    /// constructor is private, code outside the class must build this event through Create.
    /// </summary>
    public static AttackEvent_Special Create(BoltEntity entity) { return new AttackEvent_Special(entity, EntityTargets.Everyone); }

    public static AttackEvent_Special Create(BoltEntity entity, EntityTargets targets) { return new AttackEvent_Special(entity, targets); }
}
