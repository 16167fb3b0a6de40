/*
 * Equipment items that carry a quality tier, an equip slot, a stats string, a worn sprite and a
 * durability cap, and whose price grows with quality. UpChance turns a roll into a tier and hands
 * it to ChangeQuality. ChangeQuality multiplies Price by a random factor for that tier and then
 * stores the tier. Subclasses override ChangeQuality, call the base first and then scale their own
 * stats.
 */
using SmartLocalization;
using UnityEngine;

public class ItemEquip : Item {

    [SerializeField]
    private Qualities _quality;
    [SerializeField]
    private EquipmentSlots _equipSlot;
    protected string _stats;
    public Sprite EquipSprite; // спрайт в одежде
    [Range(1, 99)]
    public int maxDurability;

    public Qualities Quality
    {
        get {
            return _quality;
        }

        set {
            _quality = value;
        }
    }
    public EquipmentSlots EquipSlot
    {
        get
        {
            return _equipSlot;
        }

        set
        {
            _equipSlot = value;
        }
    }
    public string Stats
    {
        get
        {
            return _stats;
        }

        set {
            _stats = value;
        }
    }
    /// <summary>
    /// Shows a fifth of Price using integer division, so a Price of 123 displays 24, between the
    /// localized "ui_price" and "ui_coins" texts.
    /// </summary>
    public string ItemPrice { get { return LanguageManager.Instance.GetTextValue("ui_price") + ": " + Price / 5 + " " + LanguageManager.Instance.GetTextValue("ui_coins"); } }

    /// <summary>
    /// Each tier above COMMON1 multiplies Price by 1 plus a random fraction and truncates to int.
    /// For example, Price 100 at RARE3 with a roll of 0.7 becomes 170. Each call scales the current
    /// Price, so calling it twice compounds the increase.
    /// </summary>
    public virtual void ChangeQuality(Qualities Quality)
    {
        switch (Quality)
        {
            case Qualities.COMMON1:
                break;
            case Qualities.UNCOMMON2:
                Price = (int)(Price * (1 + Random.Range(0.2f, 0.4f)));
                break;
            case Qualities.RARE3:
                Price = (int)(Price * (1 + Random.Range(0.6f, 0.8f)));
                break;
            case Qualities.EPIC4:
                Price = (int)(Price * (1 + Random.Range(1f,1.5f)));
                break;
            case Qualities.LEGENDARY5:
                Price = (int)(Price * (1 + Random.Range(2f, 3f)));
                break;
        }
        this.Quality = Quality;
    }

    /// <summary>
    /// Expects chance on a 0–100 scale. Below 65 gives COMMON1, 65 up to 94 gives UNCOMMON2, 94 up
    /// to 97 gives RARE3, 97 up to 99 gives EPIC4, and 99 or more gives LEGENDARY5.
    /// </summary>
    public void UpChance(float chance)
    {
        if (chance < 65f)
        {
            ChangeQuality(Qualities.COMMON1);
        }
        else if (chance < 94f)
        {
            ChangeQuality(Qualities.UNCOMMON2);
        }
        else if (chance < 97f)
        {
            ChangeQuality(Qualities.RARE3);
        }
        else if (chance < 99f)
        {
            ChangeQuality(Qualities.EPIC4);
        }
        else
        {
            ChangeQuality(Qualities.LEGENDARY5);
        }
    }
}
