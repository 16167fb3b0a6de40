/*
 * Head equipment that adds an integer armor value and two float fields, FOW_main and FOW_mod. Its
 * ChangeQuality override first lets the base scale Price. It then multiplies Armor using the same
 * tier ranges, so the two grow together.
 */
using UnityEngine;

public class ItemHead : ItemEquip {
    [SerializeField]
    private int _armor;
    [SerializeField]
    private float _fow_main;
    [SerializeField]
    private float _fow_mod;

    public int Armor
    {
        get {
            return _armor;
        }

        set {
            _armor = value;
        }
    }

    /// <summary>
    /// Armor draws its own random factor, separate from the one the base used for Price. The result
    /// is truncated, so Armor 3 at UNCOMMON2 with factor 1.3 gives 3.9 and stays 3.
    /// </summary>
    public override void ChangeQuality(Qualities Quality)
    {
        base.ChangeQuality(Quality);
        switch (Quality)
        {
            case Qualities.COMMON1:
                break;
            case Qualities.UNCOMMON2:
                Armor = (int)(Armor * (1 + Random.Range(0.2f, 0.4f)));
                break;
            case Qualities.RARE3:
                Armor = (int)(Armor * (1 + Random.Range(0.6f, 0.8f)));
                break;
            case Qualities.EPIC4:
                Armor = (int)(Armor * (1 + Random.Range(1f, 1.5f)));
                break;
            case Qualities.LEGENDARY5:
                Armor = (int)(Armor * (1 + Random.Range(2f, 3f)));
                break;
        }
    }

    public float FOW_main
    {
        get
        {
            return _fow_main;
        }

        set
        {
            _fow_main = value;
        }
    }

    public float FOW_mod
    {
        get
        {
            return _fow_mod;
        }

        set
        {
            _fow_mod = value;
        }
    }

    /// <summary>
    /// Hides the inherited Stats but reads and writes the same _stats field, so both views always
    /// hold the same string.
    /// </summary>
    public new string Stats
    {
        get {
            return _stats;
        }

        set {
            _stats = value;
        }
    }
}
