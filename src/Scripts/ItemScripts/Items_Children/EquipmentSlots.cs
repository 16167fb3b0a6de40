// Where an equipment item is worn.
public enum EquipmentSlots
{
    /// <summary>
    /// Members take implicit values from zero, so reordering or inserting shifts them.
    /// </summary>
    Head,
    Body,
    Weapon,
    Shield,
    Bow,
    Staff,
    Arrows,
    Book,
    Ring1,
    Amulet,
}
