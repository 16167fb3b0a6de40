/*
 * Each Change method keeps a local copy of its value and writes it to the networked state only
 * while Online. Online means a connected, attached entity that this machine owns. The stats and
 * equipment pushes do nothing offline. PlayerInfo finds its LobbyPlayer lazily, by scanning for
 * the one whose NetCharacter is this controller, and caches it.
 */
using Bolt;
using UnityEngine;

// Network face of a player character on top of its creature state: game state (play, sleeping, menus), death,
// colours, equipment and stats. Offline (no Bolt session) it keeps the values locally and sends nothing.
public class CharacterPhotonController : CreaturePhotonController
{
    public interface ICharacterState : ICreatureState
    {
        int GameState { get; set; }
        bool Died { get; set; }
        int RollCount { get; set; }
        string Equipment { get; set; }
    }

    /// <summary>
    /// Re-types the base state. The cast throws if the entity's state doesn't implement
    /// ICharacterState.
    /// </summary>
    public new ICharacterState state
    {
        get { return (ICharacterState)base.state; }
    }

    public Color[] playerColors = { Color.white, Color.red, Color.green, Color.blue, Color.yellow, Color.cyan };
    public Color networkPlayerColor = Color.white;
    public Color networkPlayerColorDark = new Color(0.6f, 0.6f, 0.6f, 1f);
    public int gameState;
    public bool died;

    LobbyPlayer playerInfo;
    public LobbyPlayer PlayerInfo
    {
        get
        {
            // A failed scan leaves the cache null, so the scan repeats on every get until a
            // matching LobbyPlayer exists.
            if (playerInfo == null)
            {
                foreach (LobbyPlayer lp in FindObjectsOfType<LobbyPlayer>())
                {
                    if (lp.NetCharacter == this)
                    {
                        playerInfo = lp;
                    }
                }
            }
            return playerInfo;
        }
        set { playerInfo = value; }
    }

    bool Online
    {
        get { return BoltNetwork.IsConnected && entity && entity.IsAttached && entity.IsOwner; }
    }

    public void ChangeGameState(int value)
    {
        gameState = value;
        if (Online)
        {
            state.GameState = value;
        }
    }

    public void ChangeDiedState(bool value)
    {
        died = value;
        if (Online)
        {
            state.Died = value;
        }
    }

    public void SendRollEvent()
    {
        if (Online)
        {
            state.RollCount++;
        }
    }

    public void LoadColors()
    {
        int index = PlayerInfo ? PlayerInfo.playerColor : 0;
        // Abs and modulo wrap any index into the palette: 7 with the six default colours picks
        // index 1, red. The dark tone is 60% of each channel with full alpha.
        networkPlayerColor = playerColors.Length > 0 ? playerColors[Mathf.Abs(index) % playerColors.Length] : Color.white;
        networkPlayerColorDark = new Color(networkPlayerColor.r * 0.6f, networkPlayerColor.g * 0.6f, networkPlayerColor.b * 0.6f, 1f);
    }

    public void ChangeEquip()
    {
        if (!Online)
        {
            return;
        }
        Character ch = GetComponent<Character>();
        // Packs the slots as weapon;shield;head;body by object name, with an empty field for an
        // empty slot, so a weapon alone gives "name;;;".
        state.Equipment = (ch.Weapon ? ch.Weapon.name : "") + ";" + (ch.Shield ? ch.Shield.name : "") + ";" + (ch.Head ? ch.Head.name : "") + ";" + (ch.Body ? ch.Body.name : "");
    }

    public void UpdateCharacterStats()
    {
        if (!Online)
        {
            return;
        }
        Character ch = GetComponent<Character>();
        // Only HP and ST are sent; the other stats stay local.
        state.Attributes.HP_max = ch.HP_max;
        state.Attributes.HP_cur = ch.HP_cur;
        state.Attributes.ST_max = ch.ST_max;
        state.Attributes.ST_cur = ch.ST_cur;
    }
}
