// Warrior strength attacks, indexes 0-2 (skillsDB[0][3 + i]); the later ones are extra cases the crossbow switch names.
public enum WarriorSkillsStrength
{
    str1_Blood,
    str2_ShieldBum,
    str3_ShieldThrow,
    str4_CounterBest,
    shStr1_ShieldBonus,
    shStr2_Explosions,
}
