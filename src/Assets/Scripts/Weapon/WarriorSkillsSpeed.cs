// Warrior speed attacks, indexes 0-2 of skillsDB[0] and of the skill icons; spd1_Normal is the same skill as spd1_Gumanoid.
public enum WarriorSkillsSpeed
{
    spd1_Gumanoid,
    spd2_Undead,
    spd3_Blood,
    spd1_Normal = spd1_Gumanoid,
}
