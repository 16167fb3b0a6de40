/*
 * Amulet equipment asset with no members beyond those inherited from SO_ItemEquip.
 */
using UnityEngine;

public class SO_ItemAmulet : SO_ItemEquip {
}
