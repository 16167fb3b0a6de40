// Bolt-generated state class (plain C#) behind IPlayerInfo: setting a property to a new value runs the callbacks added for it.
using Bolt;

/// <summary>
/// Every setter returns early when the new value equals the stored one, so Changed runs once per
/// actual change and repeated assignments of the same value fire nothing.
/// </summary>
public class PlayerInfoState : NetworkState, IPlayerInfo
{
    /// <summary>
    /// Until first set, the fields hold C# defaults: a null Nickname, zero for the int fields and
    /// false for Ready and IsHost.
    /// </summary>
    string _Nickname;
    public string Nickname
    {
        get { return _Nickname; }
        set
        {
            // String == compares contents, so a different string with the same text is no change,
            // but null and the empty string differ and do call Changed.
            if (_Nickname == value) return;
            _Nickname = value;
            Changed("Nickname");
        }
    }

    int _ColorIndex;
    public int ColorIndex
    {
        get { return _ColorIndex; }
        set
        {
            if (_ColorIndex == value) return;
            _ColorIndex = value;
            Changed("ColorIndex");
        }
    }

    int _ClassIndex;
    public int ClassIndex
    {
        get { return _ClassIndex; }
        set
        {
            if (_ClassIndex == value) return;
            _ClassIndex = value;
            Changed("ClassIndex");
        }
    }

    int _BaseLvl;
    public int BaseLvl
    {
        get { return _BaseLvl; }
        set
        {
            if (_BaseLvl == value) return;
            _BaseLvl = value;
            Changed("BaseLvl");
        }
    }

    int _CharacterLvl;
    public int CharacterLvl
    {
        get { return _CharacterLvl; }
        set
        {
            if (_CharacterLvl == value) return;
            _CharacterLvl = value;
            Changed("CharacterLvl");
        }
    }

    int _Index;
    public int Index
    {
        get { return _Index; }
        set
        {
            if (_Index == value) return;
            _Index = value;
            Changed("Index");
        }
    }

    bool _Ready;
    public bool Ready
    {
        get { return _Ready; }
        set
        {
            // Setting Ready to true twice calls Changed only on the first assignment.
            if (_Ready == value) return;
            _Ready = value;
            Changed("Ready");
        }
    }

    bool _IsHost;
    public bool IsHost
    {
        get { return _IsHost; }
        set
        {
            if (_IsHost == value) return;
            _IsHost = value;
            Changed("IsHost");
        }
    }
}
