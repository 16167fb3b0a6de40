namespace BRAROTIA.CR.Helpers
{
    // UO_RandomTeleport imports this namespace but uses nothing from it; this keeps the using bound.
    internal static class HelpersScope
    {
    }
}
