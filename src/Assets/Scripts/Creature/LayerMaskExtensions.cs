using UnityEngine;

public static class LayerMaskExtensions
{
    //Есть ли слой в маске
    public static bool ContainsLayer(this LayerMask mask, int layer)
    {
        return (mask.value & (1 << layer)) != 0;
    }
}
