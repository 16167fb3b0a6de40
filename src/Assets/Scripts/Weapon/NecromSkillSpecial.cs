// Necromancer specials, indexes 0-2; necrSkeleton is the plain skeleton summon.
public enum NecromSkillSpecial
{
    necrSpecSkeleton,
    necrSkeletonArcher,
    necrSkeletonZombie,
    necrSkeleton = necrSpecSkeleton,
}
