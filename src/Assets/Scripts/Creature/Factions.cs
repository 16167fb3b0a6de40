// Sides a creature fights for; saved and sent over the network as int.
namespace c
{
    public enum Factions
    {
        Player,
        Human,
        Monster,
        Demons,
        _NoFaction,
        HumanNoFriendly,
        Pet,
        player = Player,
        PLAYER = Player,
    }
}
