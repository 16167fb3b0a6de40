// Stand-in for UnityEngine.Experimental.Rendering.Universal (URP 2D): Light2D values kept; and the UnityEngine.Rendering namespace.
namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float pointLightOuterRadius = 1f;
        public float pointLightInnerRadius;
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }
}
