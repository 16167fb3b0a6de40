/*
 * GetRandomItem weighs each entry by its value, with a null entry weighing 0, and draws through
 * WeightedRandom.PickIndex. When no weight is positive it falls back to an even draw over all
 * entries, so a non-empty array always yields an entry. weightOfChilds is not read here.
 */
using System;
using JalleTro;
using UnityEngine;

// A GameObject with a weight (a percent chance when used alone).
[Serializable]
public class WeightedRandom_GameObject
{
    public GameObject item;
    public float value = 100f;
    [Tooltip("Apply the chance to each child instead of the object itself")]
    public bool weightOfChilds;

    public static WeightedRandom_GameObject GetRandomItem(WeightedRandom_GameObject[] items)
    {
        if (items == null || items.Length == 0)
            return null;

        float[] weights = new float[items.Length];
        for (int i = 0; i < items.Length; i++)
            weights[i] = items[i] != null ? items[i].value : 0f;

        int index = WeightedRandom.PickIndex(weights);
        // With values 0 and 0, each of the two entries comes back half the time.
        return items[index >= 0 ? index : UnityEngine.Random.Range(0, items.Length)];
    }
}
