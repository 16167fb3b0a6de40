// Hunter specials, indexes 0-2 (prefs skill_huntSpecStep/Throw/Sign); huntDefBack is the step back.
public enum HunterSkillsSpecial
{
    huntSpecStep,
    huntSpecThrow,
    huntSpecSign,
    huntDefBack = huntSpecStep,
}
