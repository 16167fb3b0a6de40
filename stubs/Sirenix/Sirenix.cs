// Stand-in for the Sirenix.OdinInspector and Sirenix.Serialization namespaces (Odin Inspector package): the scripts only import them.
namespace Sirenix.OdinInspector
{
    internal static class NamespaceMarker
    {
    }
}

namespace Sirenix.Serialization
{
    internal static class NamespaceMarker
    {
    }
}
