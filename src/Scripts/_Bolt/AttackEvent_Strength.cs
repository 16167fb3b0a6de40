// Bolt-generated entity event (plain C#): a strength attack.
using Bolt;

public class AttackEvent_Strength : Bolt.Event
{
    public bool Pressed;
    public int SkillIndex;

    AttackEvent_Strength(BoltEntity entity, EntityTargets targets) : base(entity, targets) { }

    /// <summary>
    /// With no targets given, the base constructor receives EntityTargets.Everyone; the constructor
    /// is private, so code outside this class can build one only through either Create overload.
    /// </summary>
    public static AttackEvent_Strength Create(BoltEntity entity) { return new AttackEvent_Strength(entity, EntityTargets.Everyone); }

    public static AttackEvent_Strength Create(BoltEntity entity, EntityTargets targets) { return new AttackEvent_Strength(entity, targets); }
}
