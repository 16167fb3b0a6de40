// Archer specials, indexes 0-2; hide is the stealth skill.
public enum ArcherSkillsSpecial
{
    stealth,
    roll,
    explosion,
    hide = stealth,
}
