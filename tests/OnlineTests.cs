// Jobs N and O: the Bolt lobby over the loopback, the PlayFab sign-in and cloud save, leaderboards, analytics, screenshots.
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
    public void N1_LobbyListsRooms_OtherVersionCannotJoin_FullRoomHidesJoin()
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
    public void N2_HostRoom_ShortTitleRefused_AloneCannotStart_LeaveClosesRoom()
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
        Assert.True(BoltNetwork.IsServer);
        Assert.Equal("Dragons", Text("RoomTitle"));
        Assert.Equal("Dragons", ((RoomProtocolToken)BoltMatchmaking.CurrentSession.GetProtocolToken()).roomTitle);
        Assert.False(World.Find("RoomStartButton").GetComponent<Button>().interactable);

        Click("LeaveRoomButton");
        Click("LobbyAskConfirm");
        World.Frames(180);
        Assert.True(BoltNetwork.IsClient);
        Assert.True(World.Find("LobbyUI") != null);
        Assert.Empty(Object.FindObjectsOfType<RoomContainer>());
    }

    [Fact]
    public void N2_JoinWithPassword_WrongOneRefused()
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
    }

    [Fact]
    public void N2_Nickname_TooShortRefused_NewOneSaved()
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

    [Fact]
    public void O1_SignIn_Register_Login_CloudSaveAndLoad()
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
        PlayFabLogin.Instance.ShowSignInScreen();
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
    public void O2_Leaderboard_ShowsScoresAroundUserAndRank_UnmappedIdDoesNothing()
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
    public void O3_AnalyticsEvents_ScreenshotOnF2()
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
