// What an ItemEffectArmor does; _addEffect applies its effectBuff.
public enum ArmorEffect
{
    _addEffect,
    stoneForce,
    mirror,
    asceticism,
    defence_undead,
    defence_demons,
    defence_animals,
    defence_humanoid,
}
