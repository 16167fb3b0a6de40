/*
 * Equippable ring with no fields or behaviour beyond SO_ItemEquip.
 */
using SmartLocalization;
using UnityEngine;

public class SO_ItemRing : SO_ItemEquip 
{

}
