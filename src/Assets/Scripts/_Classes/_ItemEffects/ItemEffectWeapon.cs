/*
 * Weapon effect asset that adds only a weapon effect kind.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Weapon Effect", menuName = "Effects/Weapon Effect", order = 4)]
public class ItemEffectWeapon : ItemEffect
{
    public WeaponEffects effect;
}
