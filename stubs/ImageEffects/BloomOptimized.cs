// Stand-in for UnityStandardAssets.ImageEffects.BloomOptimized (Unity standard assets): a camera bloom that keeps its intensity, not drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
        public float intensity = 0.75f;
    }
}
