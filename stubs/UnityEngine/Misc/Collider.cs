// Stand-in for UnityEngine.Collider (Unity 3D physics): a holder only; the 2D game never simulates 3D shapes.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }
}
