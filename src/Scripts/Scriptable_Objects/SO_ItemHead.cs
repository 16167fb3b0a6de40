/*
 * Head item with integer armor and FOW values and three effect lists: defaults, current effects
 * and the pool random effects are drawn from. ChangeQuality resets effects to the defaults, scales
 * Armor, draws one to four pool effects by tier, then lets the base set price and colour and
 * removes duplicates.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;

public class SO_ItemHead : SO_ItemEquip
{
    #region Vars

    public int Armor;
	public float FOW_main;
	public float FOW_mod;

    public List<ItemEffectArmor> defaultEffects;
    public List<ItemEffectArmor> effects;
    public List<ItemEffectArmor> allEffects;

    #endregion

    #region Copy

    /// <summary>
    /// The effect lists are assigned, not duplicated, so source and copy share them and
    /// NormalizeEffects also trims the source's list.
    /// </summary>
    public static SO_ItemHead Copy(SO_ItemHead item, SO_ItemHead itemOut = null)
	{
		if (itemOut == null)
			itemOut = CreateInstance<SO_ItemHead>();

		itemOut = (SO_ItemHead)SO_ItemEquip.Copy(item, itemOut);

        itemOut.Armor = item.Armor;
        itemOut.FOW_main = item.FOW_main;
        itemOut.FOW_mod = item.FOW_mod;

        itemOut.defaultEffects = item.defaultEffects;
        itemOut.effects = item.effects;
        itemOut.allEffects = item.allEffects;
        itemOut.NormalizeEffects();
        return itemOut;
    }

    /// <summary>
    /// Copies only the scalar stats; effect lists keep itemOut's values.
    /// </summary>
    public static SO_ItemHead Copy(ItemHead item, SO_ItemHead itemOut)
	{
		if (itemOut == null)
			itemOut = CreateInstance<SO_ItemHead>();

		itemOut = (SO_ItemHead)SO_ItemEquip.Copy(item, itemOut);

		itemOut.Armor = item.Armor;
		itemOut.FOW_main = item.FOW_main;
		itemOut.FOW_mod = item.FOW_mod;

		return itemOut;
	}

    #endregion

    #region Quality Change

    /// <summary>
    /// Armor is truncated after scaling: 10 becomes 12 uncommon or 14 rare. With AddEffects false
    /// stats still scale but no effects are drawn or normalized.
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
            if(AddEffects)
                AddRandomEffect(this, 2);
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
	/// Draws up to 31 times per effect for one not already present. An empty pool or 31 duplicate
	/// draws instead multiplies Armor by 1 + count/5 and ends the whole method, keeping effects
	/// already added; e.g. count 2 turns Armor 14 into 19.
	/// </summary>
	public static void AddRandomEffect(SO_ItemHead item, int count)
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
					item.Armor = (int)System.Math.Round(item.Armor * (1f + count/5f), 1);
					return;
				}
				itemEffect = item.allEffects[Random.Range(0, item.allEffects.Count)];
				attempt++;
			}while (item.ItemContainsEffect(itemEffect));
			item.effects.Add(itemEffect);
		}
	}

	/// <summary>
	/// Two _addEffect entries match only when their buff types are equal; any other effect matches
	/// on the same effect value.
	/// </summary>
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
	/// For each entry, scans later entries from the end and removes matches by the rule above,
	/// keeping the first occurrence; going backwards keeps RemoveAt from shifting unvisited
	/// indices. effects must be non-null.
	/// </summary>
	public override void NormalizeEffects() 
    {
		if (effects.Count > 1)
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
