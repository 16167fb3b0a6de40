// What kind of item an item is; the _ names are the shop's special usables.
public enum ItemsClasses
{
    Melee,
    Distance,
    Shield,
    Alternative,
    Arrow,
    Book,
    Armor,
    Helmet,
    Usable,
    Trash,
    _OBLIVION,
    _OBLIVIONGREAT,
    _ADD_XP,
    _ADD_XP_GREAT,
}
