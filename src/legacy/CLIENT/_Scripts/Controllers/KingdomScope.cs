namespace Kingdom
{
    // PlayerInputManager imports this namespace but uses nothing from it; this keeps the using bound.
    internal static class KingdomScope
    {
    }
}
