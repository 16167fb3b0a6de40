// Bolt-generated entity event (plain C#): a speed attack.
using Bolt;

public class AttackEvent_Spd : Bolt.Event
{
    public bool Pressed;
    public int AttackIndex;

    AttackEvent_Spd(BoltEntity entity, EntityTargets targets) : base(entity, targets) { }

    /// <summary>
    /// Passes EntityTargets.Everyone to the base constructor when no targets are given; the
    /// constructor is private, so Create is the only way to build this event.
    /// </summary>
    public static AttackEvent_Spd Create(BoltEntity entity) { return new AttackEvent_Spd(entity, EntityTargets.Everyone); }

    public static AttackEvent_Spd Create(BoltEntity entity, EntityTargets targets) { return new AttackEvent_Spd(entity, targets); }
}
