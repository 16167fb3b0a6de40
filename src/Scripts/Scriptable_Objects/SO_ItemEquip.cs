/*
 * Base type for equippable items and the rules that raise their quality. RandomQuality resets a
 * head, body, shield or weapon item's effects to its defaults, rolls a tier from the dungeon
 * state, and calls the virtual ChangeQuality; subclass overrides scale stats and add random
 * effects, then call this class's version for colour and price. The item is then marked
 * initialized, so later rolls and the subclass overrides return early. Each Copy method creates
 * the derived instance before calling the base Copy, so the downcasts of the returned object hold.
 */
using SmartLocalization;
using UnityEngine;

public class SO_ItemEquip : SO_Item 
{
	#region Vars

		[Header("Item Equip")]
		public Qualities Quality;
		public EquipmentSlots EquipSlot;
		public string Stats;
		public Sprite EquipSprite;
		[Range(1,99)]
		public int maxDurability;
		public bool canBeRare = true;
		public bool useRandomQuality = true;

		public enum Genders
		{
			He,
			She,
			It,
		}
		public Genders gender;

		protected bool initialized;

	#endregion

	/// <summary>
	/// Shows one fifth of Price, e.g. a Price of 120 shows 24, between the localized price and coin
	/// words.
	/// </summary>
	public string ItemPrice { get { return (LanguageManager.Instance.GetTextValue("ui_price") + ": " + (Price/5).ToString() + " " + LanguageManager.Instance.GetTextValue("ui_coins")); } }

	#region Copy

	/// <summary>
	/// Creates a plain SO_ItemEquip only when itemOut is null, so derived Copy methods pass in
	/// their own instance.
	/// </summary>
	public static SO_ItemEquip Copy(SO_ItemEquip item, SO_ItemEquip itemOut)
	{
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemEquip>();
        itemOut = (SO_ItemEquip)SO_Item.Copy(item, itemOut);

        itemOut.Quality = item.Quality;
		itemOut.EquipSlot = item.EquipSlot;
		itemOut.Stats = item.Stats;
		itemOut.EquipSprite = item.EquipSprite;
		itemOut.maxDurability = item.maxDurability;
		itemOut.gender = item.gender;
        itemOut.canBeRare = item.canBeRare;
        itemOut.CanBeRecipe = item.CanBeRecipe;
        itemOut.useRandomQuality = item.useRandomQuality;
        
        return itemOut;
	}

	/// <summary>
	/// Unlike the overload above, this leaves gender, canBeRare, CanBeRecipe and useRandomQuality
	/// at itemOut's current values.
	/// </summary>
	public static SO_ItemEquip Copy(ItemEquip item, SO_ItemEquip itemOut)
	{
		if (itemOut == null)
			itemOut = CreateInstance<SO_ItemEquip>();

		itemOut = (SO_ItemEquip)SO_Item.Copy(item, itemOut);

		itemOut.Quality = item.Quality;
		itemOut.EquipSlot = item.EquipSlot;
		itemOut.Stats = item.Stats;
		itemOut.EquipSprite = item.EquipSprite;
		itemOut.maxDurability = item.maxDurability;
		return itemOut;
	}

    #endregion

    #region Quality Change

    /// <summary>
    /// Rolls a tier at most once per item and does nothing for items that can't be rare.
    /// </summary>
    public static void RandomQuality(SO_ItemEquip item)
    {
        if (!item.canBeRare || item.initialized) return;

        // Effects go back to a fresh list of the defaults even when no higher tier is rolled
        // below.
        if (item is SO_ItemHead)
		{
			(item as SO_ItemHead).effects = new System.Collections.Generic.List<ItemEffectArmor>();
			(item as SO_ItemHead).effects.Clear();
			if ((item as SO_ItemHead).defaultEffects != null && (item as SO_ItemHead).defaultEffects.Count > 0)
				(item as SO_ItemHead).effects.AddRange((item as SO_ItemHead).defaultEffects);
		}
		else if (item is SO_ItemBody)
		{
			(item as SO_ItemBody).effects = new System.Collections.Generic.List<ItemEffectArmor>();
			(item as SO_ItemBody).effects.Clear();
			if ((item as SO_ItemBody).defaultEffects != null && (item as SO_ItemBody).defaultEffects.Count > 0)
				(item as SO_ItemBody).effects.AddRange((item as SO_ItemBody).defaultEffects);
		}
		else if (item is SO_ItemShield)
        {
            (item as SO_ItemShield).effects = new System.Collections.Generic.List<ItemEffectArmor>();
            (item as SO_ItemShield).effects.Clear();
            if ((item as SO_ItemShield).defaultEffects != null && (item as SO_ItemShield).defaultEffects.Count > 0)
                (item as SO_ItemShield).effects.AddRange((item as SO_ItemShield).defaultEffects);
        }
        else if (item is SO_ItemWeapon)
		{
			(item as SO_ItemWeapon).effects = new System.Collections.Generic.List<ItemEffectWeapon>();
			(item as SO_ItemWeapon).effects.Clear();
			if ((item as SO_ItemWeapon).defaultEffects != null && (item as SO_ItemWeapon).defaultEffects.Count > 0)
				(item as SO_ItemWeapon).effects.AddRange((item as SO_ItemWeapon).defaultEffects);
		}

        // Roll bonus: 0.00045 per dungeon level plus 0.005 in a boss arena, clamped to 0.077; e.g.
        // level 20 in a boss arena gives 0.014.
        float magicFind = 0f;
        magicFind += GameManager.Instance.curDungLvl * 0.00045f;
        magicFind += GameManager.Instance.BossArena ? 0.005f : 0f;
        magicFind = Mathf.Clamp(magicFind, 0f, 0.077f);

        // Added after the clamp, so the bonus can reach 0.092.
        if (GameManager.Instance.location >= Locations.Mayhem)
            magicFind += 0.015f;

        float rand = Random.value + magicFind;

		// Tiers are tried best first, so a roll that fails a legendary check can still become
		// epic, rare or uncommon. Legendary also needs over ten minutes of Time.time since the
		// last one stored in PlayerPrefs and a second roll under 0.1.
		if (Time.time - PlayerPrefs.GetFloat("leg_time") > 10*60f && rand > 0.9985f && Random.value < 0.1f)
        {
			item.ChangeQuality(Qualities.LEGENDARY5);
			PlayerPrefs.SetFloat("leg_time", Time.time);
		}
		else if (Time.time - PlayerPrefs.GetFloat("ep_time") > 350f && rand > 0.9945f && Random.value < 0.3f)
        {
			// Epic needs 350 seconds since the last epic, rand above 0.9945 and a second roll
			// under 0.3.
			item.ChangeQuality(Qualities.EPIC4);
			PlayerPrefs.SetFloat("ep_time", Time.time);
		} 
		else if (rand > 0.9665f && Random.value < 0.4f)
        {
			item.ChangeQuality(Qualities.RARE3);
        }
        else if (rand > 0.8255f)
        {
            // Rolls of 0.8255 or less keep the current quality.
            item.ChangeQuality(Qualities.UNCOMMON2);
        }

        // Set after ChangeQuality, because the subclass overrides return early once this is true.
        item.initialized = true;
	}

	/// <summary>
	/// PriceNormal is scaled, truncated and offset: 100 becomes 230 uncommon, 440 rare, 650 epic or
	/// 860 legendary. This version has no initialized guard and ignores AddEffects.
	/// </summary>
	public virtual void ChangeQuality(Qualities quality, bool AddEffects = true)
    {
		Quality = quality;
		switch (quality) {
		case Qualities.UNCOMMON2:
			itemColor = rare1_color;
			PriceNormal = (int)(PriceNormal * 1.5f);
			PriceNormal += 80;
			break;
		case Qualities.RARE3:
			itemColor = rare2_color;
			PriceNormal = (int)(PriceNormal * 2.4f);
			PriceNormal += 200;
			break;
		case Qualities.EPIC4:
			itemColor = rare3_color;
			PriceNormal = (int)(PriceNormal * 3.3f);
			PriceNormal += 320;
			break;
		case Qualities.LEGENDARY5:
			itemColor = rare4_color;
			PriceNormal = (int)(PriceNormal * 4.1f);
			PriceNormal += 450;
			break;
		default:
			break;
		}
	}

    #endregion

    #region Effects

    /// <summary>
    /// Needs the subclass's effects list to be non-null; other types, such as SO_ItemRing, give 0.
    /// </summary>
    public int EffectsCount
    {
        get {
            if (this is SO_ItemWeapon) return (this as SO_ItemWeapon).effects.Count;
            else if (this is SO_ItemBody) return (this as SO_ItemBody).effects.Count;
            else if (this is SO_ItemShield) return (this as SO_ItemShield).effects.Count;
            else if (this is SO_ItemHead) return (this as SO_ItemHead).effects.Count;
            else return 0;
        }
    }

    /// <summary>
    /// Used by ChangeQuality: rare1 for uncommon, rare2 rare, rare3 epic, rare4 legendary.
    /// </summary>
    public static Color rare1_color = new Color(0.9f, 0.6f, 0, 1f);
    public static Color rare2_color = new Color(1, 0.15f, 0, 1f);
    public static Color rare3_color = new Color(0.9f, 0, 0.75f, 1f);
    public static Color rare4_color = new Color(0, 0.9f, 1, 1f);

    /// <summary>
    /// Overridden to drop duplicate effects; overrides call this last.
    /// </summary>
    public virtual void NormalizeEffects() {}

    #endregion
}

public static class SO_ItemEquipExtensions 
{
    /// <summary>
    /// Appends effectsItem's effects without removing duplicates. A type mismatch logs a warning
    /// and changes nothing; types other than the four shown are ignored.
    /// </summary>
    public static void CopyEffects(this SO_ItemEquip item, SO_ItemEquip effectsItem)//can only work with same items type
    {
        if (item is SO_ItemWeapon)
        {
            if (!(effectsItem is SO_ItemWeapon)) { Debug.LogWarning("On 'Copy Effects': item and effectsItem type is not equals"); return; }

            (item as SO_ItemWeapon).effects.AddRange((effectsItem as SO_ItemWeapon).effects);
        }
        else if (item is SO_ItemBody)
        {
            if (!(effectsItem is SO_ItemBody)) { Debug.LogWarning("On 'Copy Effects': item and effectsItem type is not equals"); return; }

            (item as SO_ItemBody).effects.AddRange((effectsItem as SO_ItemBody).effects);
        }
        else if (item is SO_ItemShield)
        {
            if (!(effectsItem is SO_ItemShield)) { Debug.LogWarning("On 'Copy Effects': item and effectsItem type is not equals"); return; }

            (item as SO_ItemShield).effects.AddRange((effectsItem as SO_ItemShield).effects);
        }
        else if (item is SO_ItemHead)
        {
            if (!(effectsItem is SO_ItemHead)) { Debug.LogWarning("On 'Copy Effects': item and effectsItem type is not equals"); return; }

            (item as SO_ItemHead).effects.AddRange((effectsItem as SO_ItemHead).effects);
        }
    }
}
