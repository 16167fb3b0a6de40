// Berserker speed attacks, indexes 0-2; bersAtckSlowly is the first (debuffing) attack.
public enum BerserkerSkillsSpeed
{
    bersAtckStun,
    bersAtckDefence,
    bersAtckBloodMP,
    bersAtckSlowly = bersAtckStun,
}
