// The Bolt lobby over the loopback, the PlayFab sign-in and cloud save, leaderboards, analytics, screenshots.
using System.IO;
using System.Linq;
using Bolt.Matchmaking;
using LapinerTools.Steam;
using LapinerTools.Steam.UI;
using PlayFab;
using PlayFab.ClientModels;
using UdpKit;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class OnlineTests
{
    /// <summary>The world map with its lobby and the PlayFab object (built here until the world scene holds them).</summary>
    static void OpenWorld(System.Action<string> beforeLoad = null)
    {
        BoltMatchmaking.ClearRemoteSessions();
        World.Start("world", beforeLoad);
        Wire();
    }

    /// <summary>An account this machine's Steam ticket signs in to, named "Tester".</summary>
    static void Account(string data)
    {
        byte[] ticket = new byte[1024];
        uint length;
        Steamworks.SteamUser.GetAuthSessionTicket(ticket, ticket.Length, out length);
        PlayFabClientAPI.LoginWithSteam(new LoginWithSteamRequest { CreateAccount = true, SteamTicket = string.Concat(ticket.Take((int)length).Select(b => b.ToString("X2"))) }, r => { }, null);
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = "Tester" }, r => { }, null);
    }

    static void Wire()
    {
        Host.Build(() =>
        {
            if (!Object.FindObjectOfType<PlayFabLogin>())
                OnlineKit.Login();
            if (!Object.FindObjectOfType<NetworkConnectManager>())
                OnlineKit.Lobby(GameObject.Find("Canvas").transform);
        });
        World.Frames(2);
    }

    static void Click(string name)
    {
        Assert.True(Commands.Click(name), name);
        World.Frames(30);
    }

    static void Type(string name, string text)
    {
        Assert.True(Commands.Type(name, text), name);
    }

    static string Text(string name)
    {
        return World.Find(name).GetComponent<Text>().text;
    }

    static UdpSession Room(string title, string version, int players = 1, string password = "")
    {
        return BoltMatchmaking.AddRemoteSession(title, new RoomProtocolToken { roomTitle = title, hostNickname = "Host", password = password, gameVersion = version, hostLvlBase = 3, hostLvlCharacter = 4 }, players);
    }

    /// <summary>Signed in (OpenWorld(Account)), the lobby opened as a client: the room list of this machine.</summary>
    static void OpenLobby()
    {
        Click("OnlineButton");
        World.Frames(120);
    }

    [Fact]
    public void LobbyListsRooms_OtherVersionCannotJoin_FullRoomHidesJoin()
    {
        OpenWorld(Account);
        Room("Knights", "1.28");
        Room("Old ones", "1.20");
        Room("Crowded", "1.28", 2);
        OpenLobby();

        RoomContainer[] rooms = Object.FindObjectsOfType<RoomContainer>();
        Assert.Equal(3, rooms.Length);
        RoomContainer knights = rooms.Single(r => r.title.text == "Knights");
        Assert.True(knights.join.interactable);
        Assert.Equal("JOIN", knights.join.GetComponentInChildren<Text>().text);
        Assert.Equal("1/2", knights.places.text);
        RoomContainer old = rooms.Single(r => r.title.text == "Old ones");
        Assert.False(old.join.interactable);
        Assert.Contains("Improper version (1.20)", old.join.GetComponentInChildren<Text>().text);
        Assert.False(rooms.Single(r => r.title.text == "Crowded").join.gameObject.activeSelf);
    }

    [Fact]
    public void HostRoom_ShortTitleRefused_AloneCannotStart_LeaveClosesRoom()
    {
        OpenWorld(Account);
        OpenLobby();
        Click("CreateRoomButton");
        Type("RoomTitleField", "abc");
        Assert.Equal("The room title is too short", Text("RoomTitleWarning"));
        Assert.False(World.Find("ConfirmCreateRoomButton").GetComponent<Button>().interactable);
        Type("RoomTitleField", "Dragons");
        Assert.True(World.Find("ConfirmCreateRoomButton").GetComponent<Button>().interactable);

        Click("ConfirmCreateRoomButton");
        World.Frames(120);
        Assert.Equal("Dragons", Text("RoomTitle"));
        Assert.Equal("Dragons", ((RoomProtocolToken)BoltMatchmaking.CurrentSession.GetProtocolToken()).roomTitle);
        Assert.False(World.Find("RoomStartButton").GetComponent<Button>().interactable);

        Click("LeaveRoomButton");
        Click("LobbyAskConfirm");
        World.Frames(180);
        Assert.True(World.Find("LobbyUI") != null);
        Assert.Empty(Object.FindObjectsOfType<RoomContainer>());
    }

    [Fact]
    public void JoinWithPassword_WrongOneRefused_KickedByTheHost()
    {
        OpenWorld(Account);
        UdpSession room = Room("Secret room", "1.28", 1, "letmein");
        OpenLobby();
        Commands.Click("JoinButton");
        Type("JoinPasswordField", "wrong");
        Click("JoinPasswordButton");
        Assert.Equal("Wrong password", Text("JoinPasswordWarning"));
        Assert.Null(BoltMatchmaking.CurrentSession);

        Type("JoinPasswordField", "letmein");
        Click("JoinPasswordButton");
        World.Frames(30);
        Assert.Same(room, BoltMatchmaking.CurrentSession);
        Assert.Equal(2, room.ConnectionsCurrent);
        Assert.Equal("Secret room", Text("RoomTitle"));
        LobbyPlayer me = NetworkConnectManager.Instance.MyEntity.GetComponent<LobbyPlayer>();
        Assert.Equal(1, me.state.Index);
        Assert.Equal("Tester", me.state.Nickname);

        Click("LobbyWarningConfirm"); // the welcome
        BoltNetwork.Receive(LobbyEvent_KickPlayer.Create(me.entity, Bolt.EntityTargets.OnlyOwner), BoltNetwork.Server);
        World.Frames(5);
        Assert.Equal("Хост отключил вас", Text("LobbyWarningText"));
        Assert.Null(BoltMatchmaking.CurrentSession);
    }

    [Fact]
    public void Nickname_TooShortRefused_NewOneSaved()
    {
        OpenWorld(Account);
        OpenLobby();
        Click("NicknameButton");
        Type("NickField", "ab");
        Assert.Equal("Name is too short", Text("NickWarning"));
        Assert.False(World.Find("NickConfirmButton").GetComponent<Button>().interactable);
        Type("NickField", "Wanderer");
        Click("NickConfirmButton");
        Assert.Equal("Wanderer", FileBasedPrefs.GetString("playerName", ""));
        Assert.Equal("Wanderer", World.Find("NicknameButton").GetComponentInChildren<Text>().text);
    }

    /// <summary>Signed in, a room "Dragons" hosted here.</summary>
    static void HostRoom()
    {
        OpenWorld(Account);
        OpenLobby();
        Click("CreateRoomButton");
        Type("RoomTitleField", "Dragons");
        Click("ConfirmCreateRoomButton");
        World.Frames(120);
    }

    [Fact]
    public void Host_RemoteClientReadyStarts_Kick_FloorStreamed_HitsSharesDoorDropAndStairsThroughEvents()
    {
        HostRoom();
        BoltConnection friend = BoltNetwork.AddRemoteClient();
        LobbyPlayer other = BoltNetwork.InstantiateRemote(NetworkConnectManager.Instance.PlayerInfoPrefab, friend).GetComponent<LobbyPlayer>();
        other.state.Index = 1;
        other.state.Nickname = "Friend";
        World.Frames(2);
        Button start = World.Find("RoomStartButton").GetComponent<Button>();
        Assert.False(start.interactable);
        other.state.Ready = true;
        World.Frames(2);
        Assert.True(start.interactable);

        Assert.True(other.PC.btn_kick.gameObject.activeSelf);
        other.PC.KickPlayer();
        Click("LobbyAskConfirm");
        Assert.False(((LobbyEvent_KickPlayer)BoltNetwork.SentToRemote.Last()).ServerDisconnect);

        Click("RoomStartButton");
        Click("LobbyAskConfirm");
        World.Frames(300);
        Assert.StartsWith("floor_", World.Scene);
        bool[,] map = GenerationManager.Instance.GEN.floor.GetBoolMap;
        Assert.Equal(map, friend.Streamed.Single().Deserialize<bool[,]>());

        Character me = GameManager.Instance.Player_Mine(true);
        Mob rat = Object.FindObjectsOfType<Mob>().First(m => m.alive);
        Assert.True(rat.GetComponent<BoltEntity>().IsOwner);
        float hp = rat.HP_cur;
        rat.SetDamage(2f, 0f, false, me.ctrl);
        Assert.IsType<Event_OnGetDamage>(BoltNetwork.SentToRemote.Last());
        Event_OnGetDamage hit = Event_OnGetDamage.Create(rat.GetComponent<BoltEntity>(), Bolt.EntityTargets.Everyone);
        hit.Damage = 3f;
        BoltNetwork.Receive(hit, friend);
        World.Frames(2);
        Assert.True(rat.HP_cur < hp - 2f, "hit here and by the friend");

        rat.SetDamage(rat.HP_cur + 100f, 0f, false, me.ctrl);
        World.Frames(5);
        Assert.Contains(BoltNetwork.SentToRemote, e => e is GlobalEvent_GetXP xp && xp.Value == rat.XP_price / 2);

        Container barrel = Object.FindObjectsOfType<Container>().First(b => b.GetComponent<BoltEntity>() && b.GetComponent<BoltEntity>().IsAttached);
        Event_ContainerDamage blow = Event_ContainerDamage.Create(barrel.GetComponent<BoltEntity>());
        blow.Damage = barrel.hp;
        BoltNetwork.Receive(blow, friend);
        World.Frames(5);
        Assert.True(barrel == null, "the friend broke the barrel here too");

        UO_Door door = UsableKit.Door(me.transform.position);
        World.Frames(3);
        Assert.True(door.GetComponent<BoltEntity>().IsOwner);
        Click("UseButton");
        Assert.Contains(BoltNetwork.SentToRemote, e => e is Event_OnUseUO);
        Assert.True(door.Opened.activeSelf);

        ItemDrop coins = CustomPhotonNetwork.Instantiate("_DropGold", me.transform.position + Vector3.up * 3f, Quaternion.identity).GetComponent<ItemDrop>();
        coins.Value = 7;
        Assert.True(coins.GetComponent<BoltEntity>().IsOwner);
        me.transform.position = coins.transform.position;
        World.Frames(5);
        Assert.True(coins == null, "picked up, and gone through Bolt for the friend too");
        Assert.Contains(BoltNetwork.SentToRemote, e => e is GlobalEvent_GetMoney m && m.ValueGold >= 7);

        int gold = FileBasedPrefs.GetInt("money", 0), sent = BoltNetwork.SentToRemote.Count;
        GlobalEvent_GetMoney share = GlobalEvent_GetMoney.Create(Bolt.GlobalTargets.Others);
        share.ValueGold = 25;
        BoltNetwork.Receive(share, friend);
        GlobalEvent_GetXP xpShare = GlobalEvent_GetXP.Create(Bolt.GlobalTargets.Others);
        xpShare.Value = 4;
        float xpNow = me.xp_cur;
        BoltNetwork.Receive(xpShare, friend);
        World.Frames(2);
        Assert.Equal(gold + 25, FileBasedPrefs.GetInt("money", 0));
        Assert.True(me.xp_cur > xpNow, "the friend's XP share");
        Assert.DoesNotContain(BoltNetwork.SentToRemote.Skip(sent), e => e is GlobalEvent_GetMoney || e is GlobalEvent_GetXP); // a share is not shared again; the floor's mobs may send their own events meanwhile

        Assert.Empty(Host.Exceptions);

        int deep = GameManager.Instance.curDungLvl;
        BoltNetwork.Receive(Event_OnUseUO.Create(Object.FindObjectOfType<UO_Stairs>().GetComponent<BoltEntity>()), friend);
        for (int i = 0; i < 20 && friend.Streamed.Count < 2; i++)
            World.Frames(60);
        Assert.Equal(deep + 1, DungeonNetworkManager.Instance.state.FloorDeep);
        if (World.Scene.StartsWith("floor_")) // not a shop, an ambush or a treasury, which the stairs may lead to at random
            Assert.Equal(2, friend.Streamed.Count);
    }

    [Fact]
    public void JoinedClient_BuildsTheFloorTheHostStreams()
    {
        OpenWorld(Account);
        Room("Knights", "1.28");
        OpenLobby();
        Click("JoinButton");
        BoltEntity dungeon = BoltNetwork.InstantiateRemote(NetworkConnectManager.Instance.DungeonNetworkManagerPrefab, BoltNetwork.Server);
        dungeon.GetComponent<DungeonNetworkManager>().state.FloorDeep = 2;
        LobbyPlayer me = NetworkConnectManager.Instance.MyEntity.GetComponent<LobbyPlayer>();
        Click("RoomStartButton");
        Assert.True(me.state.Ready);

        bool[,] map = new bool[40, 30];
        for (int x = 5; x < 30; x++)
            for (int y = 5; y < 12; y++)
                map[x, y] = true;
        BoltNetwork.LoadSceneFromServer("floor_catacombs");
        World.Frames(60);
        Assert.IsType<GlobalEvent_ForceDungRequest>(BoltNetwork.SentToRemote.Last());
        BoltNetwork.ReceiveStream(BoltNetwork.Server, GlobalEventListener_Dungeon.dungeon, map.SerializeToByteArray());
        World.Frames(60);
        Generation gen = GenerationManager.Instance.GEN;
        Assert.Equal(2, GameManager.Instance.curDungLvl);
        Assert.True(gen.tilemap_Floor.HasTile(new Vector3Int(10, 8, 0)));
        Assert.False(gen.tilemap_Floor.HasTile(new Vector3Int(35, 20, 0)));

        Container barrel = BoltNetwork.InstantiateRemote(Floors.Barrel, BoltNetwork.Server).GetComponent<Container>();
        World.Frames(2);
        Assert.Empty(barrel.droped); // the host's barrel: its loot is made by the host, not here
    }

    [Fact]
    public void SignIn_Register_Login_CloudSaveAndLoad()
    {
        OpenWorld();
        Click("OnlineButton");
        Assert.StartsWith("To play on the network", Text("LobbyAskText"));
        Click("LobbyAskConfirm");
        Click("LoginButton");
        Assert.Equal("Email field cannot be empty", Text("LoginError"));
        Type("LoginEmail", "hero@pr.test");
        Type("LoginPassword", "12345");
        Click("LoginButton");
        Assert.StartsWith("Password must be at least 6", Text("LoginError"));

        Type("LoginPassword", "123456");
        Click("LoginButton");
        Assert.StartsWith("User is not found", Text("PlayFabWarningText"));
        Type("RegisterName", "Hero");
        Click("PlayFabWarningConfirm");
        World.Frames(30);
        Assert.Equal("world", World.Scene);
        Wire();
        Click("OnlineButton");
        Click("LobbyAskConfirm");
        World.Frames(60);
        Type("LoginPassword", "123456");
        Click("LoginButton");
        World.Frames(30);
        Assert.True(PlayFabLogin.Instance.login_success);
        Assert.Equal("Hero", FileBasedPrefs.GetString("playerName", ""));
        Wire();

        PlayFabLogin.Instance.GetSavingData(false);
        Assert.Equal("Loading error!\n\nSaving not found", Text("PlayFabWarningText"));
        SavingData save = (SavingData)Resources.Load("Save");
        FileBasedPrefs.SetInt("money", 123);
        save.SaveDataCloud();
        World.Frames(30);
        Assert.Equal("Saving successfully completed!", Text("PlayFabWarningText"));
        save.SaveDataCloud();
        World.Frames(30);
        Assert.EndsWith("Overwrite save?", Text("PlayFabWarningText"));

        FileBasedPrefs.SetInt("money", 0);
        PlayFabLogin.Instance.GetSavingData(false);
        Assert.EndsWith("Continue loading?", Text("PlayFabWarningText"));
        Click("PlayFabWarningConfirm");
        Assert.Equal(123, FileBasedPrefs.GetInt("money", 0));
        Assert.Equal("world", World.Scene);
    }

    [Fact]
    public void Leaderboard_ShowsScoresAroundUserAndRank_UnmappedIdDoesNothing()
    {
        World.Start("world");
        Host.Build(() => OnlineKit.Leaderboards(null));
        World.Frames(2);
        SteamLeaderboardsMain.Instance.UploadScore("loc_catacombs", 40);
        SteamLeaderboards.UpdateScore(3);
        World.Frames(2);
        Assert.Null(Object.FindObjectOfType<SteamLeaderboardsPopup>());

        SteamLeaderboards.UpdateScore(2);
        World.Frames(2);
        SteamLeaderboardsPopup popup = Object.FindObjectOfType<SteamLeaderboardsPopup>();
        Assert.Equal("loc_catacombs", popup.LeaderboardUI.LeaderboardName);
        Assert.Equal(40, popup.LeaderboardUI.Entries.Single().Score);
        Assert.Equal("1", popup.userData.RankText.text);
        Assert.Equal(1, SteamLeaderboards.playerNumber);
    }

    [Fact]
    public void AnalyticsEvents_ScreenshotOnF2()
    {
        World.Start("world");
        GameObject services = null;
        Host.Build(() => services = OnlineKit.Services(null));
        World.Frames(2);
        Analytics.Events.Clear();
        services.GetComponent<AnalyticsManager>().SendOnApplicationQuit();
        services.GetComponent<AnalyticsManager>().OnGameOver("warrior", 3, 2, "catacombs", 5, 100, 1);
        Assert.Equal(new[] { "OnApplicationQuit", "gameOver" }, Analytics.Events.Select(e => e.Key));
        Assert.Equal(1, FileBasedPrefs.GetInt("SessionNumber", 0));
        Assert.Equal(3, Analytics.Events[1].Value["floors"]);

        string shot = "PocketRoguesScreenshot_1.png";
        File.Delete(shot);
        Commands.Key("F2", 1);
        Assert.True(File.Exists(shot));
        Assert.Equal(2, PlayerPrefs.GetInt("screenName"));
        File.Delete(shot);
    }
}
