// Bolt-generated entity event (plain C#): a buff or debuff added to a creature.
using Bolt;

public class Event_CreatureAddEffect : Bolt.Event
{
    public bool Buff;
    public int EffectType;
    public float Time;
    public string EffPath;

    Event_CreatureAddEffect(BoltEntity entity, EntityTargets targets) : base(entity, targets) { }

    public static Event_CreatureAddEffect Create(BoltEntity entity) { return new Event_CreatureAddEffect(entity, EntityTargets.Everyone); }

    public static Event_CreatureAddEffect Create(BoltEntity entity, EntityTargets targets) { return new Event_CreatureAddEffect(entity, targets); }
}
