// Warrior specials, indexes 0-2 (skillsDB[0][6 + i]); spec1_update is the upgraded block that Creature checks for.
public enum WarriorSkillsSpecial
{
    spec1_block,
    spec2_getPain,
    spec3_hollowBlock,
    spec1_update,
}
