/*
 * Weapon item with a damage range, critical chance, attack speed, class and weapon type, plus
 * default, current and possible effect lists. ChangeQuality resets effects to the defaults,
 * multiplies both damage bounds and rounds them to one decimal, draws one to four effects from
 * allPossibleEffects, then lets the base set colour and price and removes duplicate effects.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;

public class SO_ItemWeapon : SO_ItemEquip
{
    #region Vars

    private float _damage;
    [SerializeField]
    public float _damageMin;
    [SerializeField]
    public float _damageMax;
    [SerializeField, Range(0,20)]
    public int CriticalChance;
    [SerializeField, Range(-5f,5f)]
    private float _speedAttack;

    /// <summary>
    /// The setter clamps to the inspector's 0..20 range; writing CriticalChance directly does not.
    /// </summary>
    public int _CriticalChanceReal {
        get {
            return CriticalChance;
        }
        set {
            CriticalChance = Mathf.Clamp(value, 0, 20);
        }
    }

    public float _SpeedAttackReal
    {
        get {
            return _speedAttack;
        }
        set {
            _speedAttack = Mathf.Clamp(value, -5f, 5f);
        }
    }

    /// <summary>
    /// Each read returns a new random value between _damageMin and _damageMax; the setter only
    /// stores a truncated value in _damage.
    /// </summary>
    public float Damage
    {
        get {
            return Random.Range(_damageMin, _damageMax);
        }

        set {
            _damage = (int)value;
        }
    }

    /// <summary>
    /// e.g. a 4 to 8 range gives 6.
    /// </summary>
    public float MiddleDamage { get { return (_damageMin + _damageMax) / 2f; } }

    /// <summary>
    /// Scales the -5..5 stored value to -1..1, e.g. 2.5 reads as 0.5; the setter multiplies by 5
    /// without clamping.
    /// </summary>
    public float SpeedAttack
    {
        get{ return _speedAttack / 5;}
        set{ _speedAttack = value * 5;}
    }

    public CharacterClasses characterClass;

    public WeaponTypes weaponType;

    public List<ItemEffectWeapon> defaultEffects;

    public List<ItemEffectWeapon> effects;

    public List<ItemEffectWeapon> allPossibleEffects;

    #endregion

    #region Copy

    /// <summary>
    /// Lists are shared with the source, so the NormalizeEffects call here also trims the source's
    /// effects.
    /// </summary>
    public static SO_ItemWeapon Copy(SO_ItemWeapon item, SO_ItemWeapon itemOut = null)
	{
		if (itemOut == null)
			itemOut = CreateInstance<SO_ItemWeapon>();

		itemOut = (SO_ItemWeapon)SO_ItemEquip.Copy(item, itemOut);

        itemOut._damage = item._damage;
        itemOut._damageMin = item._damageMin;
        itemOut._damageMax = item._damageMax;
        itemOut.CriticalChance = item.CriticalChance;
        itemOut._speedAttack = item._speedAttack;
        itemOut.characterClass = item.characterClass;
        itemOut.weaponType = item.weaponType;
        itemOut.defaultEffects = item.defaultEffects;
        itemOut.effects = item.effects;
        itemOut.allPossibleEffects = item.allPossibleEffects;
        itemOut.NormalizeEffects();
        return itemOut;
    }

    /// <summary>
    /// Takes critical chance from _criticalChance and copies no effect lists.
    /// </summary>
    public static SO_ItemWeapon Copy(ItemWeapon item, SO_ItemWeapon itemOut)
	{
		if (itemOut == null)
			itemOut = CreateInstance<SO_ItemWeapon>();
        
		itemOut = (SO_ItemWeapon)SO_ItemEquip.Copy(item, itemOut);

		itemOut._damage = item._damage;
		itemOut._damageMin = item._damageMin;
		itemOut._damageMax = item._damageMax;
        itemOut.CriticalChance = item._criticalChance;
        itemOut._speedAttack = item._speedAttack;
        itemOut.characterClass = item.characterClass;
		itemOut.weaponType = item.weaponType;
		return itemOut;
	}

    #endregion

    #region Quality Change

    /// <summary>
    /// Damage bounds are rounded to one decimal: a minimum of 3.3 at uncommon becomes 4.1. With
    /// AddEffects false no effects are drawn or normalized.
    /// </summary>
    public override void ChangeQuality(Qualities quality, bool AddEffects = true)
	{
		if (initialized) return;

		effects = new List<ItemEffectWeapon>();
		effects.Clear();
		if (defaultEffects != null && defaultEffects.Count > 0)
			effects.AddRange(defaultEffects);

		switch (quality) {
		case Qualities.UNCOMMON2:
			_damageMin = (float)System.Math.Round(_damageMin * 1.25f, 1);
			_damageMax = (float)System.Math.Round(_damageMax * 1.25f, 1);
            if (AddEffects) AddRandomEffect(this, 1);
			break;
		case Qualities.RARE3:
			_damageMin = (float)System.Math.Round(_damageMin * 1.4f, 1);
			_damageMax = (float)System.Math.Round(_damageMax * 1.4f, 1);
            if (AddEffects) AddRandomEffect(this, 2);
			break;
		case Qualities.EPIC4:
			_damageMin = (float)System.Math.Round(_damageMin * 1.75f, 1);
			_damageMax = (float)System.Math.Round(_damageMax * 1.75f, 1);
            if (AddEffects) AddRandomEffect(this, 3);
			break;
		case Qualities.LEGENDARY5:
			_damageMin = (float)System.Math.Round(_damageMin * 2.25f, 1);
			_damageMax = (float)System.Math.Round(_damageMax * 2.25f, 1);
            if (AddEffects) AddRandomEffect(this, 4);
			break;
		}
		base.ChangeQuality(quality, true);

        if (AddEffects)
            NormalizeEffects();
    }

	/// <summary>
	/// Draws up to 31 times per effect from allPossibleEffects; an empty pool or repeated
	/// duplicates instead multiply both bounds by 1 + count/10, e.g. 1.4 at legendary, and end the
	/// whole method.
	/// </summary>
	public static void AddRandomEffect(SO_ItemWeapon item, int count)
	{
		for (int i = 0; i < count; i++)
        {
			ItemEffectWeapon itemEffect;
			int attempt = 0;
			if (item.allPossibleEffects == null || item.allPossibleEffects.Count == 0)
				attempt = 31;
			do
            {
				if (attempt > 30)
                {
					item._damageMin = (float)System.Math.Round(item._damageMin * (1f + count/10f), 1);
					item._damageMax = (float)System.Math.Round(item._damageMax * (1f + count/10f), 1);
					return;
				}
				itemEffect = item.allPossibleEffects[Random.Range(0, item.allPossibleEffects.Count)];
				attempt++;
			}while (item.ItemContainsEffect(itemEffect));
			item.effects.Add(itemEffect);
		}
	}

	/// <summary>
	/// Two _addEffect entries clash only with equal buff types; other effects clash on the same
	/// effect value.
	/// </summary>
	public bool ItemContainsEffect(ItemEffectWeapon effect)
    {
		foreach (var item in effects)
        {
			if (effect.effect == WeaponEffects._addEffect && item.effect == WeaponEffects._addEffect)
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
	/// Keeps the first of each duplicate, scanning later entries backwards so removals don't shift
	/// unvisited indices; effects must be non-null.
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
						if(effects[j].effect != WeaponEffects._addEffect || effects[i].effect != WeaponEffects._addEffect || effects[j].effectBuff.buffType == effects[i].effectBuff.buffType)
							effects.RemoveAt(j);
					}
				}
			}
		}
        base.NormalizeEffects();
    }

    #endregion
}
