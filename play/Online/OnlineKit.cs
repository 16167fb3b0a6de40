// Builder methods for the online pieces of the scenes: the Bolt lobby (world), the PlayFab sign-in, leaderboards and services.
using System;
using System.Reflection;
using Bolt;
using LapinerTools.Steam.UI;
using LapinerTools.uMyGUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Static builders that assemble the networking, account, leaderboard and service objects in code.
/// Each button, field or toggle is wired to a method of the component that owns it. The private
/// helpers at the end build the repeated shapes: animated panels, input fields, toggles, room and
/// player rows, and reflected private fields.
/// </summary>
public static class OnlineKit
{
    /// <summary>The lobby of the world map: NetworkConnectManager with its lobby, room, ask and warning windows, the "OnlineButton" that opens it, and LobbyManager.</summary>
    public static NetworkConnectManager Lobby(Transform parent)
    {
        // LobbyManager gets no parent, unlike the Network root made below under parent.
        LobbyManager lobbyManager = Make.Go<LobbyManager>("LobbyManager");
        // Twelve player colours fade from green toward red while blue stays at 128. For example, i
        // = 0 gives (0, 240, 128) and i = 11 gives (220, 20, 128). Both channels stay within
        // 0..240, so the byte casts never wrap.
        for (int i = 0; i < 12; i++)
        {
            lobbyManager.colors.Add(new Color32((byte)(i * 20), (byte)(240 - i * 20), 128, 255));
        }

        GameObject root = Make.Go("Network", parent);
        NetworkConnectManager m = root.AddComponent<NetworkConnectManager>();
        // Eight class icons, loaded by name from classIcon_0 to classIcon_7.
        m.charIcons = new Sprite[8];
        for (int i = 0; i < m.charIcons.Length; i++)
        {
            m.charIcons[i] = Make.Sprite("classIcon_" + i);
        }
        m.iconReady = Make.Sprite("iconReady");
        m.iconNotReady = Make.Sprite("iconNotReady");
        // The regions list starts empty.
        m.regions = new string[0];
        // The ONLINE button is placed under parent, beside the Network root rather than inside it.
        Make.Button("OnlineButton", parent, m.Btn_ShowLobby, "ONLINE");

        // Lobby, Room, ChangeNick and the two warning windows are made with Panel, so each one
        // carries the Animator and PRUI_Controller that hide it.
        m.LobbyContainer = Panel("Lobby", root.transform);
        Transform lobby = m.LobbyContainer.transform;
        m.LobbyUI = Make.Go("LobbyUI", lobby);
        Transform ui = m.LobbyUI.transform;
        m.rootOfRooms = Make.Go("Rooms", ui).transform;
        m.GameVersion = Make.Text("GameVersion", ui);
        m.text_locationTitleLobby = Make.Text("LobbyLocation", ui);
        m.regionsDD = Make.Go<Dropdown>("Regions", ui);
        // The nickname button starts with an empty label; the Button itself is kept in
        // playerNickname.
        m.playerNickname = Make.Button("NicknameButton", ui, m.Btn_ChangeNicknameStart, "");
        Make.Button("CreateRoomButton", ui, m.Btn_ShowCreateNewRoom, "CREATE");
        Make.Button("RefreshRoomsButton", ui, m.Btn_UpdateRoomsList, "REFRESH");
        Make.Button("CloseLobbyButton", ui, m.Btn_CloseNetwork, "CLOSE");

        m.CreateRoomGo = Make.Go("CreateRoom", lobby);
        Transform create = m.CreateRoomGo.transform;
        // These lambdas drop the new text string because the handlers they call take no argument.
        m.newRoomTitle = Field("RoomTitleField", create, _ => m.CheckCanCreateRoom());
        m.newRoomTitleWarning = Make.Text("RoomTitleWarning", create);
        m.newRoomPassword = Field("RoomPasswordField", create, _ => m.OnChangePasswordProgress());
        m.newRoomPasswordWarning = Make.Text("RoomPasswordWarning", create);
        m.newRoomUsePassword = Toggle("UsePasswordToggle", create, m.OnChangeUsePasswordToggle);
        m.newRoomShowPassword = Toggle("ShowPasswordToggle", create, m.OnChangeShowPasswordToggle);
        m.newRoomPlayersMaxArray = new Image[3];
        // The local index copy matters: if the lambda captured i, every button would call with 3
        // after the loop ends. For example, i = 1 makes the button "MaxPlayers_3", which calls
        // Btn_NewRoomSelectMaxPlayers(1); the name is offset by two from the index.
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            m.newRoomPlayersMaxArray[i] = Make.Button("MaxPlayers_" + (i + 2), create, () => m.Btn_NewRoomSelectMaxPlayers(index)).image;
            m.newRoomPlayersMaxArray[i].gameObject.AddComponent<RectTransform>();
        }
        m.newRoomCreateBtn = Make.Button("ConfirmCreateRoomButton", create, m.Btn_ConfirmCreateNewRoom, "CREATE");

        m.SetPasswordGo = Make.Go("JoinPassword", lobby);
        Transform join = m.SetPasswordGo.transform;
        m.setPasswordWindow_roomTitle = Make.Text("JoinPasswordRoom", join);
        m.setPasswordWindow_password = Field("JoinPasswordField", join, _ => m.PasswordWindow_OnUpdatePassword());
        m.setPasswordWindow_warning = Make.Text("JoinPasswordWarning", join);
        m.setPasswordWindow_joinBtn = Make.Button("JoinPasswordButton", join, m.PasswordWindow_TryJoinBtn, "JOIN");
        m.setPasswordWindow_showToggle = Toggle("JoinShowPasswordToggle", join, m.PasswordWindow_toggleShow);

        // The nickname window starts inactive, unlike the other lobby panels.
        m.playerChangeNick_Window = Panel("ChangeNick", lobby, false);
        Transform nick = m.playerChangeNick_Window.transform;
        m.playerChangeNick_Field = Field("NickField", nick, _ => m.ChangeNickname_CheckNick());
        m.playerChangeNick_BWF = Make.Text("NickBadWords", nick);
        m.playerChangeNick_Warning = Make.Text("NickWarning", nick);
        m.playerChangeNick_Btn = Make.Button("NickConfirmButton", nick, m.Btn_ChangeNicknameConfirm, "OK");

        m.RoomContainer = Panel("Room", lobby);
        Transform room = m.RoomContainer.transform;
        m.inRoomTitleText = Make.Text("RoomTitle", room);
        m.text_locationTitleRoom = Make.Text("RoomLocation", room);
        m.rootOfPlayersInRoom = Make.Go("Players", room).transform;
        m.rootOfDummiesInRoom = Make.Go("PlayerDummies", room).transform;
        // Four placeholder slots, Dummy_0 to Dummy_3, under rootOfDummiesInRoom.
        for (int i = 0; i < 4; i++)
        {
            Make.Go("Dummy_" + i, m.rootOfDummiesInRoom);
        }
        m.startFloorList = new Button[5];
        // Five start-floor buttons, each with a Lock image child. They capture their own index for
        // Btn_SelectStartFloor, as the max-player buttons do.
        for (int i = 0; i < 5; i++)
        {
            int index = i;
            m.startFloorList[i] = Make.Button("StartFloor_" + i, room, () => m.Btn_SelectStartFloor(index), "FLOOR");
            Make.Image("Lock", m.startFloorList[i].transform);
        }
        // The start button has no label of its own. Its three children (ready icon, START text and
        // an empty ready text) are kept separately in the manager.
        Button start = Make.Button("RoomStartButton", room, m.Btn_StartGame);
        m.startButton_icon = Make.Image("ReadyIcon", start.transform);
        m.startButton_hostText = Make.Text("StartText", start.transform, "START");
        m.startButton_clientText = Make.Text("ReadyText", start.transform);
        // The lock button holds two children, Locked and Unlocked, whose GameObjects are stored in
        // the manager.
        Button lockButton = Make.Button("RoomLockButton", room, m.InRoomBtn_ChangePasswordState);
        m.inRoomLockBG_locked = Make.Go("Locked", lockButton.transform);
        m.inRoomLockGB_unlocked = Make.Go("Unlocked", lockButton.transform);
        Make.Button("LeaveRoomButton", room, m.Btn_RoomLeft, "LEAVE");
        // The host's password window starts inactive inside the room panel.
        m.HostSetPasswordGo = Make.Go("HostPassword", room, false);
        Transform host = m.HostSetPasswordGo.transform;
        m.hostPasswordWindow_roomTitle = Make.Text("HostPasswordRoom", host);
        m.hostPasswordWindow_warning = Make.Text("HostPasswordWarning", host);
        m.hostPasswordWindow_password = Field("HostPasswordField", host, _ => m.InRoomPasswordWindow_OnUpdatePassword());
        m.hostPasswordWindow_ConfirmBtn = Make.Button("HostPasswordConfirm", host, m.InRoomBtn_ConfirmTokenChanges, "OK");
        m.hostPasswordWindow_showToggle = Toggle("HostShowPasswordToggle", host, m.InRoomPasswordWindow_toggleShow);

        GameObject warning = Panel("LobbyWarning", root.transform);
        // These fields are not public, so they are filled by reflection through Set. Each string
        // must match a field declared on NetworkConnectManager itself.
        Set(m, "warningGo", warning);
        Set(m, "warn_text", Make.Text("LobbyWarningText", warning.transform));
        // The confirm button is made with an empty label, and only the Text found under it is
        // stored.
        Set(m, "warn_closeText", Make.Button("LobbyWarningConfirm", warning.transform, m.WarningConfirm, "").GetComponentInChildren<Text>());
        Set(m, "warningGoCloseButton", Make.Button("LobbyWarningExit", warning.transform, m.Btn_CloseNetwork, "EXIT").gameObject);
        m.askWarnGo = Panel("LobbyAsk", root.transform);
        m.askWarn_txt = Make.Text("LobbyAskText", m.askWarnGo.transform);
        // As with the warning window, only the child Text of the ask window's two buttons is
        // stored, not the buttons.
        m.askWarn_txtConfirm = Make.Button("LobbyAskConfirm", m.askWarnGo.transform, m.AskWindow_OnConfirm, "").GetComponentInChildren<Text>();
        m.askWarn_txtCancel = Make.Button("LobbyAskCancel", m.askWarnGo.transform, m.AskWindow_OnCancel, "").GetComponentInChildren<Text>();
        GameObject progress = Make.Go("LobbyProgress", root.transform);
        Set(m, "text_progress", Make.Text("LobbyProgressText", progress.transform));
        // DISCONNECT passes true to Btn_CloseNetwork, while CLOSE and EXIT bind the method with no
        // argument.
        Set(m, "progressDisconnectBtn", Make.Button("LobbyDisconnect", progress.transform, () => m.Btn_CloseNetwork(true), "DISCONNECT"));
        // The debug box starts inactive; its three buttons are made without labels.
        m.debugScrollGo = Make.Go("NetworkDebug", root.transform, false);
        m.networkStateTxt = Make.Text("NetworkState", m.debugScrollGo.transform);
        m.networkStateLogs = Make.Text("NetworkLogs", m.debugScrollGo.transform);
        m.debugBtn_deleteCB = Make.Button("DebugDeleteCB", m.debugScrollGo.transform, m.DebugBtn_DeleteCB).gameObject;
        m.debugBtn_deleteBP = Make.Button("DebugDeleteBP", m.debugScrollGo.transform, m.DebugBtn_DeleteBP).gameObject;
        m.debugBtn_shutdown = Make.Button("DebugShutdown", m.debugScrollGo.transform, m.DebugBtn_Shutdown).gameObject;

        // The room and player rows are built by RoomLine and PlayerLine below, and the
        // other-locations row by a lambda holding one text.
        m.lobbyRoom_Prefab = Make.Prefab("RoomLine", RoomLine);
        m.dummyRoom_Prefab = Make.Prefab("OtherLocationsLine", go => Make.Text("Text", go.transform, "OTHER LOCATIONS"));
        m.inRoomPlayer_Prefab = Make.Prefab("PlayerLine", PlayerLine);
        // The BoltEntity is added before LobbyPlayer and DungeonNetworkManager on the same object;
        // the .gameObject hop only chains the two AddComponent calls.
        m.PlayerInfoPrefab = Make.Prefab("PlayerInfo", go => go.AddComponent<BoltEntity>().gameObject.AddComponent<LobbyPlayer>());
        m.DungeonNetworkManagerPrefab = Make.Prefab("DungeonNetworkManager", go => go.AddComponent<BoltEntity>().gameObject.AddComponent<DungeonNetworkManager>());
        return m;
    }

    /// <summary>The PlayFab account object, a root of its own (it keeps itself across scenes): sign-in window, warning window and progress box.</summary>
    public static PlayFabLogin Login()
    {
        // The account object gets no parent, so it is a scene root.
        GameObject root = Make.Go("PlayFab");
        PlayFabLogin login = root.AddComponent<PlayFabLogin>();
        login.SignInGO = Panel("SignIn", root.transform);
        Transform signIn = login.SignInGO.transform;
        login.login_fieldEmail = Field("LoginEmail", signIn);
        login.login_fieldPassword = Field("LoginPassword", signIn);
        // Masks the typed password; the email field keeps the default content type.
        login.login_fieldPassword.contentType = InputField.ContentType.Password;
        login.ErrorMessage = Make.Text("LoginError", signIn);
        Make.Button("LoginButton", signIn, login.ButtonLoginWithEmail, "LOG IN");
        login.goGoogle = Make.Button("LoginGoogle", signIn, login.LoginWithGoogle, "GOOGLE").gameObject;
        // The close button looks up PRUI_Controller at click time; Panel added that component to
        // SignIn.
        Make.Button("CloseSignIn", signIn, () => login.SignInGO.GetComponent<PRUI_Controller>().Hide(), "X");
        login.WarningGo = Panel("PlayFabWarning", root.transform);
        Transform warning = login.WarningGo.transform;
        login.WarningMessage = Make.Text("PlayFabWarningText", warning);
        // The player-name field sits in the warning window, not in the sign-in window, and reports
        // each change to InputField_OnChangeNickname_BeforeRegistr.
        login.login_fieldPlayerName = Field("RegisterName", warning, _ => login.InputField_OnChangeNickname_BeforeRegistr());
        login.WarningConfirmBtn = Make.Button("PlayFabWarningConfirm", warning, login.WarningConfirm, "");
        login.WarningButtonText = login.WarningConfirmBtn.GetComponentInChildren<Text>();
        Make.Button("PlayFabWarningClose", warning, () => login.WarningGo.GetComponent<PRUI_Controller>().Hide(), "X");
        login.DebugWindow = Make.Go("PlayFabProgress", root.transform);
        Make.Text("PlayFabProgressText", login.DebugWindow.transform);
        // Closing the progress box calls ShowDebug with an empty string instead of deactivating
        // the box directly.
        login.DebugCloseButton = Make.Button("PlayFabProgressClose", login.DebugWindow.transform, () => login.ShowDebug("")).gameObject;
        return login;
    }

    /// <summary>The leaderboard holder (SteamLeaderboards) and the popup manager whose "steam_leaderboard" popup it fills.</summary>
    public static SteamLeaderboards Leaderboards(Transform parent)
    {
        SteamLeaderboards boards = Make.Go<SteamLeaderboards>("Leaderboards", parent);
        // The leaderboard gets a single hero icon.
        boards.heroIcons = new Sprite[] { Make.Sprite("heroIcon") };
        uMyGUI_PopupManager popups = Make.Go<uMyGUI_PopupManager>("Popups", parent);
        // The popup prefab carries its own SteamLeaderboardsUI and a MyScore entry with rank, name
        // and score texts for the player's own row.
        GameObject board = Make.Prefab("steam_leaderboard", go =>
        {
            SteamLeaderboardsPopup popup = go.AddComponent<SteamLeaderboardsPopup>();
            popup.LeaderboardUI = go.AddComponent<SteamLeaderboardsUI>();
            popup.userData = Make.Go<SteamLeaderboardsScoreEntryNode>("MyScore", go.transform);
            popup.userData.RankText = Make.Text("MyRank", popup.userData.transform);
            popup.userData.NameText = Make.Text("MyName", popup.userData.transform);
            popup.userData.ScoreText = Make.Text("MyScoreValue", popup.userData.transform);
        });
        // m_popupNames and m_popupPrefabs are parallel arrays: index 0 pairs "steam_leaderboard"
        // with the board's popup and index 1 pairs "loading" with a bare uMyGUI_Popup. Reordering
        // one array without the other mismatches them.
        popups.m_popupNames = new[] { "steam_leaderboard", "loading" };
        popups.m_popupPrefabs = new uMyGUI_Popup[] { board.GetComponent<SteamLeaderboardsPopup>(), Make.Prefab("loading", go => go.AddComponent<uMyGUI_Popup>()).GetComponent<uMyGUI_Popup>() };
        return boards;
    }

    /// <summary>The service objects: analytics, the app store handler and the F2 screenshot key.</summary>
    public static GameObject Services(Transform parent)
    {
        // Analytics, store handling and screenshots share a single object.
        GameObject go = Make.Go("Services", parent);
        go.AddComponent<AnalyticsManager>();
        go.AddComponent<AppstoreHandler>();
        go.AddComponent<ScreenshotCreator>();
        return go;
    }

    /// <summary>
    /// Builds the row prefab for a room in the lobby list; the manager keeps it as
    /// lobbyRoom_Prefab.
    /// </summary>
    static void RoomLine(GameObject go)
    {
        RoomContainer line = go.AddComponent<RoomContainer>();
        line.number = Make.Text("Number", go.transform);
        line.title = Make.Text("Title", go.transform);
        line.lvl = Make.Text("Level", go.transform);
        line.places = Make.Text("Places", go.transform);
        line.defFloor = Make.Text("Floor", go.transform);
        line.locationTxt = Make.Text("Location", go.transform);
        line.charIcon = Make.Image("HostClass", go.transform);
        line.lockIcon = Make.Image("Lock", Make.Go("LockBox", go.transform).transform);
        // The JOIN handler looks up RoomContainer at click time instead of using line, which is
        // the prefab's own component.
        line.join = Make.Button("JoinButton", go.transform, () => Clicked<RoomContainer>().JoinRoom(), "JOIN");
    }

    /// <summary>
    /// Builds the prefab for a player row inside a room; PlayerContainer holds its texts, images
    /// and buttons.
    /// </summary>
    static void PlayerLine(GameObject go)
    {
        go.AddComponent<Image>();
        PlayerContainer line = go.AddComponent<PlayerContainer>();
        line.Title = Make.Text("Title", go.transform);
        line.lvl_Base = Make.Text("GuildLevel", go.transform);
        line.lvl = Make.Text("Level", go.transform);
        line.charIcon = Make.Image("Class", go.transform);
        line.readyIcon = Make.Image("Ready", go.transform);
        line.btn_kick = Make.Button("KickButton", go.transform, () => Clicked<PlayerContainer>().KickPlayer(), "KICK");
        // The lock and unlock slot buttons get no click action.
        line.btn_lock = Make.Button("LockSlot", go.transform, null);
        line.btn_unlock = Make.Button("UnlockSlot", go.transform, null);
        CustomDropdown colors = Make.Go<CustomDropdown>("Color", go.transform);
        // The colour dropdown opens through its own Button, again resolving the clicked copy with
        // Clicked.
        colors.gameObject.AddComponent<Button>().onClick.AddListener(() => Clicked<CustomDropdown>().ToggleList());
        colors.colorImage = colors.gameObject.AddComponent<Image>();
        line.choseColorDD = colors;
    }

    /// <summary>The component on (or above) the object just clicked: a prefab's button calls its own copy, as its saved onClick does.</summary>
    static T Clicked<T>() where T : Component
    {
        // Expects the clicked button to be the EventSystem's selected object. GetComponentInParent
        // also checks that object itself before its parents.
        return EventSystem.current.currentSelectedGameObject.GetComponentInParent<T>();
    }

    /// <summary>A window the game hides through PRUI_Controller: its "OnDisable" trigger plays a state that turns it off on exit.</summary>
    static GameObject Panel(string name, Transform parent, bool active = true)
    {
        // The active flag lets callers create a panel hidden, as ChangeNick is.
        GameObject go = Make.Go(name, parent, active);
        Animator animator = go.AddComponent<Animator>();
        // The trigger is mapped and the state behaviour attached on the same state name, "Hide".
        animator.MapTrigger("OnDisable", "Hide");
        animator.AddStateBehaviour("Hide", ScriptableObject.CreateInstance<DisableOnExit>());
        go.AddComponent<PRUI_Controller>();
        return go;
    }

    /// <summary>
    /// Gives the field Text and Placeholder children. The change listener is attached only when one
    /// is given, so Login's email and password fields have none.
    /// </summary>
    static InputField Field(string name, Transform parent, UnityAction<string> onChange = null)
    {
        InputField field = Make.Go<InputField>(name, parent);
        field.textComponent = Make.Text("Text", field.transform);
        field.placeholder = Make.Text("Placeholder", field.transform);
        if (onChange != null)
        {
            field.onValueChanged.AddListener(onChange);
        }
        return field;
    }

    static Toggle Toggle(string name, Transform parent, UnityAction onChange)
    {
        Toggle toggle = Make.Go<Toggle>(name, parent);
        // Drops the toggle's bool, so the handler has to read the toggle state itself.
        toggle.onValueChanged.AddListener(_ => onChange());
        return toggle;
    }

    static void Set(object target, string field, object value)
    {
        // Finds only non-public instance fields declared on the target's runtime type. A public
        // field, or a misspelled name, makes GetField return null, and SetValue then throws.
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}
