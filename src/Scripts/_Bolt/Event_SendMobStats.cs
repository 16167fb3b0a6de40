// Bolt-generated entity event (plain C#): a mob's level, damage and upgrade.
using Bolt;

public class Event_SendMobStats : Bolt.Event
{
    public int Level;
    public float Damage;
    public int Upgrade;

    Event_SendMobStats(BoltEntity entity, EntityTargets targets) : base(entity, targets) { }

    public static Event_SendMobStats Create(BoltEntity entity) { return new Event_SendMobStats(entity, EntityTargets.Everyone); }

    public static Event_SendMobStats Create(BoltEntity entity, EntityTargets targets) { return new Event_SendMobStats(entity, targets); }
}
