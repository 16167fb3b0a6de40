// The inventory screen of the gameplay scenes: InventoryManager with its slots, tabs and buttons.
using UnityEngine;

public static class InventoryScreen
{
    public static InventoryManager Build(Transform parent)
    {
        return Make.Go<InventoryManager>("Inventory", parent, false);
    }
}
