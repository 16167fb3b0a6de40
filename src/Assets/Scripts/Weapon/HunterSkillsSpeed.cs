// Hunter speed attacks, indexes 0-2.
public enum HunterSkillsSpeed
{
    huntAtckSpd,
    huntAtckBlood,
    huntAtckRange,
}
