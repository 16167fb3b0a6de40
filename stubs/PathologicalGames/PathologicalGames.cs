// Stand-in for the PathologicalGames namespace (PoolManager package): the scripts only import it, so it holds no members.
namespace PathologicalGames
{
    internal static class NamespaceMarker
    {
    }
}
