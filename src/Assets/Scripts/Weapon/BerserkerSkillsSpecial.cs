// Berserker specials, indexes 0-2.
public enum BerserkerSkillsSpecial
{
    bersSpecAngry,
    bersSpecMad,
    bersSpecBloodHP,
}
