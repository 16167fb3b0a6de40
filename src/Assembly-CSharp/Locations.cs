// Places a run can be in, in progression order; saved as int, scene names are "floor_" + name; Mayhem and after get the magic-find bonus.
public enum Locations
{
    tutorial,
    catacombs,
    catacombsBoss,
    crypt,
    prison,
    prisonBoss,
    tomb,
    waterDung,
    waterDungBoss,
    ruins,
    dirtDung,
    miniBossArena,
    Mayhem,
    _shop,
    _ambush,
    _treasury,
    CUSTOM_MAP,
}
