using System.Collections.Generic;

namespace JalleTro
{
    // Weighted picks for the generation tables.
    public static class WeightedRandom
    {
        // the index of one positive weight, drawn by weight; -1 when none is positive
        public static int PickIndex(IList<float> weights)
        {
            float total = 0f;
            for (int i = 0; i < weights.Count; i++)
            {
                if (weights[i] > 0f)
                    total += weights[i];
            }
            if (total <= 0f)
                return -1;

            float roll = UnityEngine.Random.value * total;
            int last = -1;
            for (int i = 0; i < weights.Count; i++)
            {
                if (weights[i] <= 0f)
                    continue;
                last = i;
                if (roll < weights[i])
                    return i;
                roll -= weights[i];
            }
            return last;
        }
    }
}
