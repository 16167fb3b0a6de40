// Bolt-generated state interface (plain C#): a lobby player's info entity (LobbyPlayer).
using Bolt;

public interface IPlayerInfo : IState
{
    string Nickname { get; set; }
    int ColorIndex { get; set; }
    int ClassIndex { get; set; }
    int BaseLvl { get; set; }
    int CharacterLvl { get; set; }
    int Index { get; set; }
    bool Ready { get; set; }
    bool IsHost { get; set; }
}
