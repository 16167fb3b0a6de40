/*
 * Ring equipment with no members beyond those inherited from ItemEquip.
 */
using UnityEngine;

public class ItemRing : ItemEquip {
}
