// Kinds of generated map; saved as int in the dungeon save (locationGen).
namespace c
{
    public enum MapTypes
    {
        CATACOMBS,
        CRYPT,
        PRISON,
        TOMB,
        WATERDUNG,
        DIRT_DUNG,
        RUINs,
        PALACE,
        BOSS,
        TOWN,
        TUTORIAL,
        _SHOP,
        _AMBUSH,
    }
}
