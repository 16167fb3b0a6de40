/*
 * Shield item with float Armor and DamageDefence, class restrictions, a pets buff and a type of
 * default or crossbow. It keeps armor effects like the head item, with the same reset, scale, draw
 * and deduplicate flow in ChangeQuality, plus a weapon effect list filled by Init when a weapon is
 * turned into a shield-slot item.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;

public class SO_ItemShield : SO_ItemEquip
{
    #region Vars

    public enum Types
    {
        _Def,
        CrossBow,
    }

    public Buff newPetsBuff;

    [SerializeField]
    public float Armor;
    [SerializeField]
    public float DamageDefence;

    public CharacterClasses characterClass;

    public List<CharacterClasses> characterClasses;

    public List<ItemEffectArmor> defaultEffects;

    public List<ItemEffectArmor> effects;

    public List<ItemEffectWeapon> effectsWeapon;

    public List<ItemEffectArmor> allEffects;

    public Types type;

    #endregion

    /// <summary>
    /// Builds an Arrow-class item from a weapon: Armor is a quarter of the damage range sum,
    /// clamped to 1..100 and truncated, e.g. damage 6 to 10 gives 4. effectsWeapon ends up
    /// referencing the weapon's own list.
    /// </summary>
    public void Init(SO_ItemWeapon item)
    {
        Name = item.Name;
        Price = item.Price;
        Icon = item.Icon;
        Quality = item.Quality;
        characterClass = item.characterClass;
        Armor = (int)Mathf.Clamp((item._damageMin + item._damageMax) / 4f, 1, 100);
        EquipSprite = item.EquipSprite;
        itemClass = ItemsClasses.Arrow;
        effectsWeapon = new List<ItemEffectWeapon>();
        effectsWeapon = item.effects;
    }

    #region Copy

    /// <summary>
    /// Lists are shared with the source, so the NormalizeEffects call here also trims the source's
    /// effects.
    /// </summary>
    public static SO_ItemShield Copy(SO_ItemShield item, SO_ItemShield itemOut = null)
	{
		if (itemOut == null)
			itemOut = CreateInstance<SO_ItemShield>();

		itemOut = (SO_ItemShield)SO_ItemEquip.Copy(item, itemOut);

        itemOut.newPetsBuff = item.newPetsBuff;
        itemOut.Armor = item.Armor;
        itemOut.DamageDefence = item.DamageDefence;
        itemOut.characterClass = item.characterClass;
        itemOut.characterClasses = item.characterClasses;
        itemOut.defaultEffects = item.defaultEffects;
        itemOut.effects = item.effects;
        itemOut.effectsWeapon = item.effectsWeapon;
        itemOut.allEffects = item.allEffects;
        itemOut.type = item.type;
        itemOut.NormalizeEffects();
		return itemOut;
	}

	/// <summary>
	/// Copies no effect lists and no type; those keep itemOut's values.
	/// </summary>
	public static SO_ItemShield Copy(ItemShield item, SO_ItemShield itemOut)
	{
		if (itemOut == null)
			itemOut = CreateInstance<SO_ItemShield>();

		itemOut = (SO_ItemShield)SO_ItemEquip.Copy(item, itemOut);

        itemOut.newPetsBuff = item.newPetsBuff;
		itemOut.Armor = item.Armor;
        itemOut.DamageDefence = item.DamageDefence;
        itemOut.characterClass = item.characterClass;
        itemOut.characterClasses = item.characterClasses;
        return itemOut;
	}

    #endregion

    #region Quality Change

    /// <summary>
    /// Armor is float but is truncated after scaling: 7.5 at rare becomes 10. With AddEffects false
    /// no effects are drawn or normalized.
    /// </summary>
    public override void ChangeQuality(Qualities quality, bool AddEffects = true)
	{
		if (initialized) return;

		effects = new List<ItemEffectArmor>();
		effects.Clear();
		if (defaultEffects != null && defaultEffects.Count > 0)
			effects.AddRange(defaultEffects);

		switch (quality) {
		case Qualities.UNCOMMON2:
			Armor = (int)(Armor * 1.25f);
            if (AddEffects) AddRandomEffect(this, 1);
			break;
		case Qualities.RARE3:
			Armor = (int)(Armor * 1.4f);
            if (AddEffects) AddRandomEffect(this, 2);
			break;
		case Qualities.EPIC4:
			Armor = (int)(Armor * 1.75f);
            if (AddEffects) AddRandomEffect(this, 3);
			break;
		case Qualities.LEGENDARY5:
			Armor = (int)(Armor * 2.25f);
            if (AddEffects) AddRandomEffect(this, 4);
			break;
		}
		base.ChangeQuality(quality, true);

        if (AddEffects)
            NormalizeEffects();
    }

	/// <summary>
	/// Same draw rule as the head item, but the fallback multiplies both Armor and DamageDefence by
	/// 1 + count/10, e.g. count 3 turns Armor 10 into 13, and ends the whole method.
	/// </summary>
	public static void AddRandomEffect(SO_ItemShield item, int count)
	{
		for (int i = 0; i < count; i++)
        {
			ItemEffectArmor itemEffect;
			int attempt = 0;
			if (item.allEffects == null || item.allEffects.Count == 0)
				attempt = 31;
			do
            {
				if (attempt > 30)
                {
					item.Armor = (int)System.Math.Round(item.Armor * (1f + count/10f), 1);
					item.DamageDefence = (float)System.Math.Round(item.DamageDefence * (1f + count/10f), 1);
					return;
				}
				itemEffect = item.allEffects[Random.Range(0, item.allEffects.Count)];
				attempt++;
			}while (item.ItemContainsEffect(itemEffect));
			item.effects.Add(itemEffect);
		}
	}

	public bool ItemContainsEffect(ItemEffectArmor effect)
    {
		foreach (var item in effects)
        {
			if (effect.effect == ArmorEffect._addEffect && item.effect == ArmorEffect._addEffect)
            {
				if (effect.effectBuff.buffType != item.effectBuff.buffType)
					continue;
				return true;
			}
			if (effect.effect == item.effect)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike the head and weapon versions, a null effects list is skipped here.
	/// </summary>
	public override void NormalizeEffects() 
    {
		if (effects != null && effects.Count > 1)
        {
			for (int i = 0; i < effects.Count; i++)
            {
				for (int j = effects.Count - 1; j > i; j--)
                {
					if (effects[j].effect == effects[i].effect)
                    {
						if(effects[j].effect != ArmorEffect._addEffect || effects[i].effect != ArmorEffect._addEffect || effects[j].effectBuff.buffType == effects[i].effectBuff.buffType)
							effects.RemoveAt(j);
					}
				}
			}
		}
        base.NormalizeEffects();
    }

    #endregion
}
