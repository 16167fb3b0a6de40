// Wizard specials, indexes 0-2; darkSphere is the black fire (the held dark flame).
public enum WizardSkillsSpecial
{
    blackFire,
    heal,
    inferno,
    darkSphere = blackFire,
}
