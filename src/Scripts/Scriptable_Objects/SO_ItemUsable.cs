/*
 * Consumable item holding a buff, a passive flag, a destroy-on-passive-use flag, a use count
 * defaulting to 1 and a sound.
 */
using SmartLocalization;
using UnityEngine;

public class SO_ItemUsable : SO_Item 
{
    public Buff effect;
    public bool passive;
    public bool destroyOnUsePassive;
    public int count = 1;
    public AudioClip useSound;

    /// <summary>
    /// Creates a new instance only when itemOut is null, then copies the five usable fields over
    /// SO_Item.Copy.
    /// </summary>
    public static SO_ItemUsable Copy(SO_ItemUsable item, SO_ItemUsable itemOut = null)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemUsable>();

        itemOut = (SO_ItemUsable)SO_Item.Copy(item, itemOut);

        itemOut.effect = item.effect;
        itemOut.passive = item.passive;
        itemOut.destroyOnUsePassive = item.destroyOnUsePassive;
        itemOut.count = item.count;
        itemOut.useSound = item.useSound;
        return itemOut;
    }

    /// <summary>
    /// Same fields as the overload above, read from an ItemUsable.
    /// </summary>
    public static SO_ItemUsable Copy(ItemUsable item, SO_ItemUsable itemOut)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemUsable>();

        itemOut = (SO_ItemUsable)SO_Item.Copy(item, itemOut);

        itemOut.effect = item.effect;
        itemOut.passive = item.passive;
        itemOut.destroyOnUsePassive = item.destroyOnUsePassive;
        itemOut.count = item.count;
        itemOut.useSound = item.useSound;
        return itemOut;
    }
}
