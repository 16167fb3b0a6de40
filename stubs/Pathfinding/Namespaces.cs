// Stand-in for the Pathfinding.RVO and Pathfinding.Util namespaces (A* Pathfinding Project): the scripts only import them.
namespace Pathfinding.RVO
{
    internal static class NamespaceMarker
    {
    }
}

namespace Pathfinding.Util
{
    internal static class NamespaceMarker
    {
    }
}
