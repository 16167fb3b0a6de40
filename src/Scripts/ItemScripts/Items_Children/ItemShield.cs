/*
 * Shield equipment with float armor, a damage defence value, a buff for pets, and one or a list of
 * character classes. Init builds a shield from an ItemWeapon by copying its identity and visuals
 * and deriving Armor from the weapon's damage range. ChangeQuality lets the base scale Price, then
 * multiplies Armor by the same tier ranges.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemShield : ItemEquip {

    public Buff newPetsBuff;

    [SerializeField]
    private float _armor;
    [SerializeField]
    private float _damageDefence;
    public CharacterClasses characterClass;
    public List<CharacterClasses> characterClasses;
    public float Armor
    {
        get {
            return _armor;
        }

        set {
            _armor = value;
        }
    }
    public float DamageDefence
    {
        get
        {
            return _damageDefence;
        }

        set
        {
            _damageDefence = value;
        }
    }

    /// <summary>
    /// Takes name, price, icon, quality, class, drop prefab and worn sprite from the weapon. Init
    /// does not call ChangeQuality, so the copied Quality does not rescale Armor or Price here.
    /// </summary>
    public void Init(ItemWeapon item)
    {
        Name = item.Name;
        Price = item.Price;
        Icon = item.Icon;
        Quality = item.Quality;
        characterClass = item.characterClass;
        // Half the average damage, clamped to 1..100 and then truncated. For example, damage 10–14
        // gives (10 + 14) / 4 = 6.
        Armor = (int)Mathf.Clamp((item._damageMin + item._damageMax)/4f, 1f, 100f);
        dropObj = item.dropObj;
        EquipSprite = item.EquipSprite;
        itemClass = ItemsClasses.Arrow;
    }

    /// <summary>
    /// Armor is a float, but each tier's result is cast to int, so any fraction is dropped. Armor
    /// 5.5 at UNCOMMON2 with factor 1.2 gives 6.6, which becomes 6.
    /// </summary>
    public override void ChangeQuality(Qualities Quality)
    {
        base.ChangeQuality(Quality);
        switch (Quality)
        {
            case Qualities.COMMON1:
                break;
            case Qualities.UNCOMMON2:
                Armor = (int)(Armor * (1+Random.Range(0.2f,0.4f)));
                break;
            case Qualities.RARE3:
                Armor = (int)(Armor * (1 + Random.Range(0.6f, 0.8f)));
                break;
            case Qualities.EPIC4:
                Armor = (int)(Armor * (1 + Random.Range(1f, 1.5f)));
                break;
            case Qualities.LEGENDARY5:
                Armor = (int)(Armor * (1 + Random.Range(2f,3f)));
                break;
        }
    }
}
