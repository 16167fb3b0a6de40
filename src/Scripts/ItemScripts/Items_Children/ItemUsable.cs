/*
 * Consumable item with a buff effect, a stack count, passive flags and a use sound. Copy fills a
 * target by running Item.Copy for the shared fields and then copying these fields on top.
 */
using UnityEngine;

[System.Serializable]
[SerializeField]
[DisallowMultipleComponent]
public class ItemUsable : Item {
    [SerializeField]
    public Buff effect;
    public int count = 1;
    public bool passive = false;
    public bool destroyOnUsePassive = false;
    public AudioClip useSound;

    /// <summary>
    /// Reads only from item, not from the instance it is called on. When itemOut is null it creates
    /// a new ItemUsable first. The result of Item.Copy is cast back to ItemUsable before the fields
    /// of this class are set on it.
    /// </summary>
    public ItemUsable Copy(ItemUsable item, ItemUsable itemOut)
    {
        if (itemOut == null) itemOut = new ItemUsable();
        itemOut = (ItemUsable)Item.Copy(item, itemOut);
        itemOut.effect = item.effect;
        itemOut.passive = item.passive;
        itemOut.destroyOnUsePassive = item.destroyOnUsePassive;
        itemOut.count = item.count;
        itemOut.useSound = item.useSound;
        return itemOut;
    }
}
