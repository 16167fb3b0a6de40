// What an ItemEffectWeapon does; _addEffect applies its effectBuff.
public enum WeaponEffects
{
    _addEffect,
    damageFire,
    damagePoison,
    damageMod_Undead,
    damageMod_Demons,
    destroyContainers,
    bossKilling,
    reaper,
    pain,
    hunter,
    vamp_hp,
    vamp_mp,
}
