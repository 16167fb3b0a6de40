// What a creature stands on; Ground by default.
public enum FloorSurfaceTypes
{
    Ground,
    Water,
}
