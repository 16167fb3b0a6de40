// Hero classes, 0-5 as used for prefs keys ("curSkill0_spd"), skillsDB rows and save arrays; lower-case names are the same values.
public enum CharacterClasses
{
    WARRIOR,
    ARCHER,
    WIZARD,
    HUNTER,
    BERSERKER,
    NECROM,
    warrior = WARRIOR,
    archer = ARCHER,
    wizard = WIZARD,
    hunter = HUNTER,
    berserk = BERSERKER,
    necromancer = NECROM,
}
