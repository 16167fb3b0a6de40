// Wizard strength attacks, indexes 0-2; strengthWizShield is the magic shield.
public enum WizardSkillsStrength
{
    strengthWizMagicShield,
    strengthWizControl,
    strengthWizDeadExplosion,
    strengthWizShield = strengthWizMagicShield,
}
