// Hunter strength attacks, indexes 0-2; huntArchDamage is the common arrow (levels from huntStrAtck1).
public enum HunterSkillsStrength
{
    huntArchMain,
    huntArchMulti,
    huntArchStun,
    huntArchDamage = huntArchMain,
}
