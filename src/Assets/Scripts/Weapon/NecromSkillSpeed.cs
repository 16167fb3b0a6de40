// Necromancer speed attacks, indexes 0-2; necrSpdArrows is the first attack (levels from necrSpAtck1).
public enum NecromSkillSpeed
{
    necrSpdDarkSphere,
    necrSpdHealth,
    necrSpdSoul,
    necrSpdArrows = necrSpdDarkSphere,
}
