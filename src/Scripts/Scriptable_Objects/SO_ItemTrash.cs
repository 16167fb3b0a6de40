/*
 * Non-equippable item with a quality, an artifact flag and artifact effects, whose price text
 * shows the full Price.
 */
using System;
using SmartLocalization;
using UnityEngine;

public class SO_ItemTrash : SO_Item 
{
    public Qualities Quality = Qualities.UNCOMMON2;
    [Space]
    public bool Artifact;
    public ItemEffectArtifact[] ArtEffects;

    public string ItemPrice { get { return (LanguageManager.Instance.GetTextValue("ui_price") + ": " + Price.ToString() + " " + LanguageManager.Instance.GetTextValue("ui_coins")); } }

    #region Copy

    /// <summary>
    /// ArtEffects is copied into a new array of the same length, so it must be non-null; the
    /// elements themselves are assigned, not cloned.
    /// </summary>
    public static SO_ItemTrash Copy(SO_ItemTrash item, SO_ItemTrash itemOut = null)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemTrash>();

        itemOut = (SO_ItemTrash)SO_Item.Copy(item, itemOut);

        itemOut.Quality = item.Quality;
        itemOut.Artifact = item.Artifact;
        itemOut.ArtEffects = new ItemEffectArtifact[item.ArtEffects.Length];
        item.ArtEffects.CopyTo(itemOut.ArtEffects, 0);
        return itemOut;
    }

    /// <summary>
    /// Copies only SO_Item fields; a newly created item keeps Quality UNCOMMON2 from its
    /// initializer.
    /// </summary>
    public static SO_ItemTrash Copy(ItemTrash item, SO_ItemTrash itemOut)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemTrash>();

        itemOut = (SO_ItemTrash)SO_Item.Copy(item, itemOut);

        return itemOut;
    }

    #endregion
}
