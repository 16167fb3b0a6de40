// Inventory size of a hero: the value is the number of slots (shown in rows of 4), grown by the boat building level.
public enum InventorySize
{
    small = 12,
    middle = 16,
    large = 20,
    veryLarge = 24,
    giant = 28,
}
