/*
 * Picks one room prefab by weight through WeightedRandom.PickIndex. Null entries and entries
 * without a room weigh 0, and when no weight is positive the result is null. With values 1 and 3,
 * the rooms come up a quarter and three quarters of the time.
 */
using System;
using JalleTro;

// A hand-made room prefab with its weight among the others.
[Serializable]
public class ManualRoomChances
{
    public PalaceRoom room;
    public float value = 1f;

    public static PalaceRoom GetRandomItem(ManualRoomChances[] items)
    {
        if (items == null || items.Length == 0)
            return null;

        float[] weights = new float[items.Length];
        for (int i = 0; i < items.Length; i++)
            weights[i] = items[i] != null && items[i].room != null ? items[i].value : 0f;

        int index = WeightedRandom.PickIndex(weights);
        return index >= 0 ? items[index].room : null;
    }
}
