/*
 * Armor effect asset that adds an effect kind, an optional custom skill with its type, and a flag
 * for removal.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Armor Effect", menuName = "Effects/Armor Effect", order = 3)]
public class ItemEffectArmor : ItemEffect
{
    public ArmorEffect effect;
    public bool customSkillEffect;
    public SO_Skill customSkill;
    public SO_Skill.SkillType customSkillType;
    public bool zeroingOnRemove = false;
}
