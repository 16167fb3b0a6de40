// Berserker strength attacks, indexes 0-2; str1_Bloodrequest is an extra case the crossbow switch names.
public enum BerserkerSkillsStrength
{
    bersStrRotate,
    bersStrRandom,
    bersStrRangeOnce,
    str1_Bloodrequest,
}
