// Constants of the map editor: the map sizes a new map can have (value = cells per side).
public static class MapConstants
{
    public enum MapSizes
    {
        Tiny = 16,
        Small = 32,
        Medium = 48,
        Large = 64,
        Huge = 96,
        Giant = 128,
    }
}
