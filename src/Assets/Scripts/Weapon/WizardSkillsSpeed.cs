// Wizard speed attacks, indexes 0-2; speedWizFire is the fireball (levels from wizSpAtck1).
public enum WizardSkillsSpeed
{
    speedWizFireball,
    speedWizLightball,
    speedWizLightblade,
    speedWizFire = speedWizFireball,
}
