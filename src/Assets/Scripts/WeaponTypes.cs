// Weapon kinds, in class order: warrior swords, archer bows, wizard staffs.
public enum WeaponTypes
{
    swords,
    bows,
    stuffs,
}
