// What a Debuff does; sent over the network as int (Creature.SendEvent_GetBuff).
public enum DebuffTypes
{
    Poison,
    Pertification,
    Stun,
    Slowly,
    Bleeding,
    CantRegen,
    HunterSign,
    JustDamage_Fire,
    MP_Seal,
    NecroLife,
    NecroRessurection,
    MonsterRessurection,
    ZombieStenchDebuff,
    TerrorDebuff,
}
