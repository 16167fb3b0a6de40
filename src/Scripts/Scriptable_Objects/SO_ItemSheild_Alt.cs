/*
 * Shield variant that can be created from Unity's Assets > Create menu under Items/Alternative
 * Equip - Shield.
 */
using SmartLocalization;
using UnityEngine;

[CreateAssetMenu(fileName = "New Alternative Shield", menuName = "Items/Alternative Equip - Shield")]
public class SO_ItemShield_Alt : SO_ItemShield 
{
    /// <summary>
    /// Creates the Alt instance first so the shield Copy fills it and the cast back succeeds.
    /// </summary>
    public static SO_ItemShield_Alt Copy(SO_ItemShield_Alt item, SO_ItemShield_Alt itemOut)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemShield_Alt>();

        itemOut = (SO_ItemShield_Alt)SO_ItemShield.Copy(item, itemOut);

        itemOut.type = item.type;
        return itemOut;
    }
}
