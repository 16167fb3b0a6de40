// Archer strength attacks, indexes 0-2; strArchDamage is the main shot (levels from archStrAtck1).
public enum ArcherSkillsStrength
{
    strengthArchMain,
    stealthArchAttack,
    througArchAttack,
    strArchDamage = strengthArchMain,
}
