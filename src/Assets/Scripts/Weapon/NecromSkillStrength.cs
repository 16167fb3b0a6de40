// Necromancer strength attacks, indexes 0-2; necrStrRune is the skeleton spawner rune (levels from necrStrAtck1).
public enum NecromSkillStrength
{
    necrStrSkeletonSpawner,
    necrStrBlood,
    necrStrRessurection,
    necrStrRune = necrStrSkeletonSpawner,
}
