// Archer speed attacks, indexes 0-2; speedArchDamage is the main shot (levels from archSpAtck1).
public enum ArcherSkillsSpeed
{
    speedArchMain,
    speedArchNoStunAttack,
    MultiArchAttack,
    speedArchDamage = speedArchMain,
}
