// Stand-in for UnityStandardAssets.ImageEffects.BlurOptimized (Unity standard assets): a camera blur toggled by enabled, not drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
