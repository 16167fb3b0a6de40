// Stand-in for the TMPro namespace (TextMesh Pro package): the scripts only import it, so it holds no members.
namespace TMPro
{
    internal static class NamespaceMarker
    {
    }
}
