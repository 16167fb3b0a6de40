// Stand-in for UnityStandardAssets.ImageEffects.ContrastStretch (Unity standard assets): a camera effect toggled by enabled, not drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ContrastStretch : MonoBehaviour
    {
    }
}
