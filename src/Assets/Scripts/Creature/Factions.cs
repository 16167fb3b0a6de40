// Sides a creature fights for; saved and sent over the network as int. The heroes' side goes by the names the code
// gives it (Player, player, PLAYER, and Human for their companions, traders and mercenaries).
namespace c
{
    public enum Factions
    {
        Player,
        Monster,
        Demons,
        _NoFaction,
        HumanNoFriendly,
        Pet,
        Human = Player,
        player = Player,
        PLAYER = Player,
    }
}
