using UnityEngine;

// The legacy body armour record: armour and movement speed on top of ItemEquip.
[System.Serializable]
public class ItemBody : ItemEquip
{
    public int Armor;
    [Range(-30, 30)]
    public float Speed;
}
