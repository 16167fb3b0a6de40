// Stand-in for the HedgehogTeam.EasyTouch namespace (EasyTouch package): the scripts only import it, so it holds no members.
namespace HedgehogTeam.EasyTouch
{
    internal static class NamespaceMarker
    {
    }
}
