/*
 * Price adds a 5% markup for each level of the "bld_shop" building and rounds down; ItemUsable
 * items skip the markup. The setter writes the base price. Copy fills a target field by field,
 * creating a plain Item when none is given. If the source has no drop object, Copy uses the
 * "_DropItem" prefab from Resources.
 */
using UnityEngine;

// The legacy item record (before the SO_Item assets): plain data, copied into SO_Item by SO_Item.Copy(Item, ...).
[System.Serializable]
public class Item
{
    public int id;

    public string TitleRU;
    public string TitleEN;

    public string Name;

    public Sprite Icon;

    public int PriceNormal = 0;
    public int Price
    {
        get
        {
            // PriceNormal 30 with bld_shop at level 1 gives floor(31.5) = 31; at level 0 the price
            // equals PriceNormal.
            return this is ItemUsable ? PriceNormal : Mathf.FloorToInt(PriceNormal * (1f + (0.05f * FileBasedPrefs.GetInt("bld_shop", 0))));
        }
        set
        {
            // Sets the base price, and reading Price afterwards applies the markup on top of it.
            PriceNormal = value;
        }
    }

    public ItemsClasses itemClass;

    public GameObject dropObj;
    public bool unique;

    [TextArea]
    public string DescriptionRU;
    [TextArea]
    public string DescriptionEN;

    public string DescriptionRU_short;
    public string DescriptionEN_short;

    public static Item Copy(Item item, Item itemOut)
    {
        // A newly created target is always a plain Item, and only the fields listed here are
        // copied, so data held by a subclass of the source doesn't carry over.
        if (itemOut == null) itemOut = new Item();
        itemOut.id = item.id;
        itemOut.TitleRU = item.TitleRU;
        itemOut.TitleEN = item.TitleEN;
        itemOut.Name = item.Name;
        itemOut.Icon = item.Icon;
        itemOut.PriceNormal = item.PriceNormal;
        itemOut.itemClass = item.itemClass;
        itemOut.unique = item.unique;
        itemOut.DescriptionRU = item.DescriptionRU;
        itemOut.DescriptionEN = item.DescriptionEN;
        itemOut.DescriptionRU_short = item.DescriptionRU_short;
        itemOut.DescriptionEN_short = item.DescriptionEN_short;
        itemOut.dropObj = item.dropObj != null ? item.dropObj : Resources.Load("_DropItem") as GameObject;
        return itemOut;
    }
}
