/*
 * Weapon equipment with a min–max damage range, a critical chance and an attack speed, tied to a
 * character class and a weapon type. Damage reads as a random roll inside the range and writes by
 * moving the whole range. ChangeQuality uses both to scale damage by tier and adds critical chance
 * from RARE3 upward.
 */
using SmartLocalization;
using UnityEngine;

public class ItemWeapon : ItemEquip {
    [SerializeField]
    public int _damage;
    [SerializeField]
    public float _damageMin;
    [SerializeField]
    public float _damageMax;
    [SerializeField]
    [Range(0f, 20)]
    public int _criticalChance;
    [SerializeField]
    [Range(-5f, 5f)]
    public float _speedAttack;
    public CharacterClasses characterClass;
    public WeaponTypes weaponType;

    /// <summary>
    /// Each read rolls again within [_damageMin, _damageMax], so two reads usually differ.
    /// </summary>
    public float Damage
    {
        get
        {
            return Random.Range(_damageMin, _damageMax);
        }

        // Moves the range so its midpoint equals value and keeps its width. For example, 10–14 set
        // to 20 shifts by +8 to 18–22. _damage keeps only the truncated value.
        set
        {
            _damage = (int)value;
            float shift = value - (_damageMin + _damageMax) / 2f;
            _damageMin += shift;
            _damageMax += shift;
        }
    }
    public int CriticalChance
    {
        get
        {
            return _criticalChance;
        }

        set
        {
            _criticalChance = value;
        }
    }
    /// <summary>
    /// Stored as five times the exposed value, so _speedAttack 2.5 reads as 0.5, and setting 0.4
    /// stores 2.
    /// </summary>
    public float SpeedAttack
    {
        get
        {
            return _speedAttack/5;
        }

        set
        {
            _speedAttack = value*5;
        }
    }

    /// <summary>
    /// Scaling starts from one random roll of the current range, not its midpoint. For example,
    /// 10–14 rolling 12 at UNCOMMON2 with factor 1.3 gives 15, so the range becomes 13–17. Critical
    /// chance rises by 1, 2 or 3 for RARE3, EPIC4 and LEGENDARY5.
    /// </summary>
    public override void ChangeQuality(Qualities Quality)
    {
        base.ChangeQuality(Quality);
        switch (Quality)
        {
            case Qualities.COMMON1:
                break;
            case Qualities.UNCOMMON2:
                Damage = (int)(Damage * (1 + Random.Range(0.2f, 0.4f)));
                break;
            case Qualities.RARE3:
                Damage = (int)(Damage * (1 + Random.Range(0.6f, 0.8f)));
                CriticalChance++;
                break;
            case Qualities.EPIC4:
                Damage = (int)(Damage * (1 + Random.Range(1f, 1.5f)));
                CriticalChance = CriticalChance + 2;
                break;
            case Qualities.LEGENDARY5:
                Damage = (int)(Damage * (1 + Random.Range(2f, 3f)));
                CriticalChance = CriticalChance + 3;
                break;
        }
    }
}
