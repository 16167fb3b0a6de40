// Floor.TileTypes: what a map cell holds (empty is the default of a new map).
public partial class Floor
{
    public enum TileTypes
    {
        empty,
        floor,
        wall,
        destr,
    }
}
