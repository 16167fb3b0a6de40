/*
 * Drives the whole online lobby on top of Photon Bolt: it starts and restarts Bolt as client or
 * host, lists rooms, creates and joins password-checked sessions, and keeps the in-room player
 * rows in step with the networked player entities. Most flows follow the same pattern: set
 * afterDisconnectProcess, call BoltLauncher.Shutdown, and let BoltShutdownDone read that flag to
 * restart as server or client or to close the lobby. StartBolt serialises restarts, so a new start
 * waits while a shutdown is pending (boltShutdownBegin) or a connection is still up. The Bolt
 * callbacks near the end of the class move the UI between lobby, create-room and in-room panels,
 * and each calls InRoomUpdatePlayerList or PingSessions to rebuild its view. Player text entered
 * for nicknames, room titles and passwords goes through BWFManager checks before any button is
 * enabled.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UdpKit;
using UdpKit.Platform;
using Bolt;
using Bolt.Matchmaking;
using Bolt.Utils;
using Crosstales.BWF;
using Crosstales.BWF.Model;
using I2.Loc;
using PlayFab;
using PlayFab.ClientModels;
using MoreMountains.NiceVibrations;

/// <summary>
/// Single scene-level controller reached through Instance; it inherits Bolt's GlobalEventListener
/// so the override methods below receive Bolt start, shutdown, session and connection callbacks.
/// </summary>
public class NetworkConnectManager : GlobalEventListener {

	/// <summary>
	/// Nested class that hides UnityEngine.Debug inside this class, so every Debug.Log call below
	/// resolves here and writes nothing.
	/// </summary>
	public static class Debug {
		public static void Log(string text) {
		}
	}

	/// <summary>
	/// Set in Awake; the last instance to wake becomes the shared one.
	/// </summary>
	public static NetworkConnectManager Instance;
    public GameObject DungeonNetworkManagerPrefab;
	public BoltEntity MyEntity;

	public GameObject LobbyContainer, RoomContainer;
	public List<PlayerContainer> playersInRoom = new List<PlayerContainer>();
	public List<LobbyPlayer> infPlayers = new List<LobbyPlayer>();
	public Transform rootOfRooms, rootOfPlayersInRoom, rootOfDummiesInRoom;
    /// <summary>
    /// Floor numbers offered as start depths; startFloorIndex, the button index and
    /// RoomProtocolToken.startFloor all index into this array, so index 3 means floor 25.
    /// </summary>
    private int[] startFloors = new int[5] { 1, 5, 10, 25, 50};
    /// <summary>
    /// Stays -1 until Btn_SelectStartFloor runs on the host, which SessionCreated does with 0 when
    /// it first spawns MyEntity; StartGame indexes startFloors with it, so it must hold 0..4 by
    /// then.
    /// </summary>
    public int startFloorIndex = -1;

	[Header ("Lobby")]
	public GameObject LobbyUI;
	public GameObject lobbyRoom_Prefab, dummyRoom_Prefab, inRoomPlayer_Prefab;
	public Dropdown regionsDD;
	public GameObject PlayerInfoPrefab;
	public Text GameVersion;
    public GameObject playerChangeNick_Window;
    public InputField playerChangeNick_Field;
    public Text playerChangeNick_BWF;
    public Button playerChangeNick_Btn;
    public Button playerNickname;
    public Text playerChangeNick_Warning;
    public List<PlayerContainer> AllPlayers = new List<PlayerContainer>();

    public GameObject debugScrollGo;
    public Text networkStateTxt, networkStateLogs;
    /// <summary>
    /// Gates both the progress panel and warnings: when false, ShowProgressText and ShowWarning
    /// show nothing.
    /// </summary>
    private bool useDebug = true;
    private bool showNetworkState = true;
    /// <summary>
    /// Newest entry first (AddLog inserts at index 0), capped at 22 entries.
    /// </summary>
    private List<string> logs = new List<string>();
    [Header ("LocalizeData")]
    public LocalizedString strRoomOfPlayer = "Network/UI/strRoomOfPlayer";
    public LocalizedString strPassDisable = "Network/UI/strPassDisable";
    public LocalizedString strPassUpd = "Network/UI/strPassUpd";
	/// <summary>
	/// Localized "room of player" prefix plus the stored nickname, run through the word filter;
	/// with no stored name it falls back to the class name of the current character.
	/// </summary>
	public string GetMyRoomTitle {
		get {	return (strRoomOfPlayer + " " + BWFManager.ReplaceAll(FileBasedPrefs.GetString("playerName", GameManager.charClass(FileBasedPrefs.GetInt("curChar", 0))), ManagerMask.All)); }
	}
	public LocalizedString warnRoomTitleTooShort = "Network/Debug/warnRoomTitleTooShort";
    /// <summary>
    /// Same title form for a room whose token has no roomTitle, built from the host nickname in the
    /// token.
    /// </summary>
    public string GetOtherPlayerRoomTitle(string hostName) {
        return (strRoomOfPlayer + " " + BWFManager.ReplaceAll(hostName, ManagerMask.All));
    }

	[Header ("Create new room")]
	public GameObject CreateRoomGo;
	public InputField newRoomTitle;
	public Text newRoomTitleWarning;
	public InputField newRoomPassword;
	public Text newRoomPasswordWarning;
	public Toggle newRoomUsePassword, newRoomShowPassword;
	public Image[] newRoomPlayersMaxArray;
	/// <summary>
	/// Holds the player count picked in the create-room window, which is the selected button index
	/// plus 2.
	/// </summary>
	public int newRoomMaxOfPlayers;
	public Button newRoomCreateBtn;

	[Header ("InRoom")]
	public Text inRoomTitleText;
	public GameObject SetPasswordGo;
	public Text setPasswordWindow_roomTitle;
	public InputField setPasswordWindow_password;
	public Text setPasswordWindow_warning;
    public Button setPasswordWindow_joinBtn;
	public Toggle setPasswordWindow_showToggle;
    public Button[] startFloorList;
    public Sprite iconReady, iconNotReady;
    public Image startButton_icon;
    public Text startButton_hostText, startButton_clientText;

    [Header ("InRoom Change Password")]
	public GameObject inRoomLockBG_locked;
	public GameObject inRoomLockGB_unlocked;
	public GameObject HostSetPasswordGo;
	public Text hostPasswordWindow_roomTitle;
	public Text hostPasswordWindow_warning;
	public InputField hostPasswordWindow_password;
	public Button hostPasswordWindow_ConfirmBtn;
	public Toggle hostPasswordWindow_showToggle;
    public LocalizedString warnPassError = "Network/Debug/warnPassError";

    [Header ("Warning")]
	[SerializeField] private GameObject warningGo;
	[SerializeField] private GameObject warningGoCloseButton;
	[SerializeField] private Text warn_text;
	[SerializeField] private Text warn_closeText;

	[SerializeField] private Text text_progress;
    [SerializeField] private Button progressDisconnectBtn;
    public LocalizedString prgrsRoomsListUpdate = "Network/Debug/prgrsRoomsListUpdate";
    public LocalizedString prgrsChangeRegion = "Network/Debug/prgrsChangeRegion";
    public LocalizedString prgrsRoomCreate = "Network/Debug/prgrsRoomCreate";
    public LocalizedString prgrsReConnect = "Network/Debug/prgrsReConnect";
    public LocalizedString prgrsReturnToLobby = "Network/Debug/prgrsReturnToLobby";
    public LocalizedString prgrsRoomConnect = "Network/Debug/prgrsRoomConnect";
    public LocalizedString prgrsCnctErrorReturn = "Network/Debug/prgrsCnctErrorReturn";
    public LocalizedString prgrsCnctErrorPassNotNeed = "Network/Debug/prgrsCnctErrorPassNotNeed";
    public LocalizedString prgrsServerConnect = "Network/Debug/prgrsServerConnect";
    public LocalizedString prgrsRoomCreateComplete = "Network/Debug/prgrsRoomCreateComplete";

    public LocalizedString askWindow_kickPlayer = "Network/Debug/askKickPlayer";
    public LocalizedString askWindow_returnToLobby = "Network/Debug/askWindow_returnToLobby";
    public LocalizedString askWindow_startGame = "Network/Debug/askWindow_startGame";

    public LocalizedString warnWindow_error = "Network/Debug/warnWindow_error";
    public LocalizedString warnWindow_errorNet = "Network/Debug/warnWindow_errorNet";
    public LocalizedString warnWindow_errorPlayerLeaved = "Network/Debug/warnWindow_errorPlayerLeaved";
    public LocalizedString warnWindow_errorTimeout = "Network/Debug/warnWindow_errorTimeout";
    public LocalizedString warnWindow_helloMultiplayer = "Network/Debug/warnWindow_helloMultiplayer";
    /// <summary>
    /// Only ever assigned false in this class; BoltShutdownDone skips its restart logic while it is
    /// true.
    /// </summary>
    private bool boltStartBegin = false;
    /// <summary>
    /// True from BoltShutdownBegin until BoltShutdownDone; StartBoltCoroutine polls it so a new
    /// start waits for the pending shutdown to finish.
    /// </summary>
    private bool boltShutdownBegin = false;
    /// <summary>
    /// Chooses the close-button label and visibility in ShowWarning and what WarningConfirm does
    /// afterwards.
    /// </summary>
    public enum WarningTypes { _none, LeftRoom, LeftRoomIfMaster, HelloMultiplayer };
	private WarningTypes currentWarnType;

    public GameObject askWarnGo;
    public Text askWarn_txt;
    public Text askWarn_txtConfirm, askWarn_txtCancel;
    /// <summary>
    /// Callback type for the confirm/cancel buttons of the ask window; the parameterless
    /// Btn_CloseNetwork and Btn_UpdateRoomsList fit it directly.
    /// </summary>
    private delegate void AskDelegate();
    private AskDelegate askOnConfirm, askOnCancel;
    public GameObject debugBtn_deleteCB, debugBtn_deleteBP, debugBtn_shutdown;

    [Header ("OtherData")]
	public Text text_locationTitleLobby, text_locationTitleRoom;
	public Sprite[] charIcons;

	[Header ("Other")]
	public AfterDisconnectProcess afterDisconnectProcess = AfterDisconnectProcess._none;
	public enum AfterDisconnectProcess { _none, ConnectAsServer, ConnectAsClient, DisconnectAll };

    private bool initialized;
    public string[] regions;
    private Map<Guid, UdpSession> newSessions = new Map<Guid, UdpSession>();

    private ControlBehaviour _cb;
	/// <summary>
	/// Looked up lazily with FindObjectOfType; because Unity's == treats destroyed objects as null,
	/// after a Destroy the next access searches again instead of returning the dead reference.
	/// </summary>
	private ControlBehaviour CB {
		get {
			if (_cb == null) {
				_cb = FindObjectOfType<ControlBehaviour>();
			}
			return _cb;
		}
	}
    private BoltPoll _bp;
    private BoltPoll BP {
        get {
            if (_bp == null) {
                _bp = FindObjectOfType<BoltPoll>();
            }
            return _bp;
        }
    }

	/// <summary>
	/// Resets the UI to a closed state and clears anything left from an earlier Bolt run before
	/// this scene uses the network.
	/// </summary>
	private void Awake () {
		Instance = this;
		LobbyContainer.SetActive(false);
		RoomContainer.SetActive(false);
		CreateRoomGo.SetActive(false);
		ShowProgressText("");
		warningGo.SetActive(false);
		askWarnGo.SetActive(false);
        boltStartBegin = false;
        debugBtn_deleteCB.SetActive(false); debugBtn_deleteBP.SetActive(false); debugBtn_shutdown.SetActive(false);

        // A Bolt instance still running from a previous scene is stopped at once, and its
        // ControlBehaviour and BoltPoll objects are destroyed so the next BoltLauncher start
        // creates fresh ones.
        if (BoltNetwork.IsRunning) {
            BoltNetwork.ShutdownImmediate();
        }
        if (CB) {
            Destroy(CB.gameObject);
        }
        if (BP) {
            Destroy(BP.gameObject);
        }

        // The UDP platform has to be chosen before any BoltLauncher.StartClient/StartServer call,
        // so it is set here, ahead of every button handler.
        BoltLauncher.SetUdpPlatform(new PhotonPlatform());
    }
    /// <summary>
    /// Stops the start, watchdog and progress-dots coroutines so none of them touches destroyed UI
    /// after the object goes away.
    /// </summary>
    private void OnDestroy () {
        StopAllCoroutines();
	}

    #region debug
    /// <summary>
    /// Debug panel refresh: hides the debug buttons again, then prints the log list and Bolt's
    /// running/connected flags in green when true and red when false.
    /// </summary>
    public void UpdateNetworkStateText() {
        debugBtn_deleteCB.SetActive(false); debugBtn_deleteBP.SetActive(false); debugBtn_shutdown.SetActive(false);

        string tempLogs = "";
        bool firstLog = true;
        // Only the first entry, which is the newest because AddLog prepends, is wrapped in the
        // orange color tag.
        foreach (var l in logs) {
            if (firstLog) {
                tempLogs += "<color=Orange>";
            }
            tempLogs += l + "\n";
            if (firstLog) {
                tempLogs += "</color>";
            }
            firstLog = false;
        }
        networkStateLogs.text = tempLogs;

        networkStateTxt.text = 
        "<color=Yellow>- - - - - - </color>\n" +
        (BoltNetwork.IsRunning ? "<color=Green>" : "<color=Red>") + "Bolt.IsRunning: " + BoltNetwork.IsRunning + "</color>\n" +
        (BoltNetwork.IsConnected ? "<color=Green>" : "<color=Red>") + "Bolt.IsConnected: " + BoltNetwork.IsConnected + "</color>\n";
    }
	/// <summary>
	/// Debug-button handlers that destroy the Bolt helper objects, force a shutdown, clear the log
	/// list or toggle the log panel.
	/// </summary>
	public void DebugBtn_DeleteCB () {
        if (CB) {
            Destroy(CB.gameObject);
        }
    }
    public void DebugBtn_DeleteBP () {
        if (BP) {
            Destroy(BP.gameObject);
        }
    }
    public void DebugBtn_Shutdown () {
        if (BoltNetwork.IsRunning) {
            BoltNetwork.ShutdownImmediate();
        }
    }
    public void DebugBtn_ClearLogs() {
        logs.Clear();
    }
    public void DebugBtn_DisableLogs() {
        debugScrollGo.SetActive(!debugScrollGo.activeInHierarchy);
    }
    #endregion debug

    /// <summary>
    /// Destroy player line in room menu and clear from list
    /// </summary>
    public void ReloadPlayersInRoom() {
		// Children are destroyed from the last index down; Destroy is deferred to the end of the
		// frame, so the child count does not shrink while looping.
		if (rootOfPlayersInRoom.childCount > 0) {
			for (int i = rootOfPlayersInRoom.childCount-1; i >= 0; i--) {
				Destroy(rootOfPlayersInRoom.GetChild(i).gameObject);
			}
		}
        // The list is emptied at once, while the row objects only disappear at the end of the
        // frame; AddPlayerInRoom then starts again from slot 0.
        AllPlayers.Clear();
	}

	/// <summary>
	/// Entry point of the lobby: waits for the PlayFab login, asks for account sign-in when there
	/// is no player name, and otherwise (re)starts Bolt as a client so the room list is fetched.
	/// </summary>
	public void Btn_ShowLobby () {
        GameVersion.text = "";
        // Cancels any pending StartBolt, watchdog or progress-dots coroutine before a new start is
        // chosen.
        StopAllCoroutines();
		// Not logged in yet: shows the authentication text (Russian when lang is 1, English
		// otherwise) and lets WaitPlayFab call this method again once the login is connected.
		if (!PlayFabLogin.Instance.connected) {
            ShowProgressText((FileBasedPrefs.GetInt("lang", 0) == 1 ? "Аутентификация" : "Authentication"));
            StartCoroutine(WaitPlayFab());
		} else { 
			if (string.IsNullOrEmpty(PlayFabLogin.Instance.PlayerName)) {
                ShowLogScreenAsk(); 
            } else {
                ShowProgressText(prgrsRoomsListUpdate);
				// Already connected: the client restart happens after shutdown, in
				// BoltShutdownDone through StartBolt(false, true).
				if (!BoltNetwork.IsConnected) { 
					BoltLauncher.StartClient();
				} else {
					afterDisconnectProcess = AfterDisconnectProcess.ConnectAsClient;
					BoltLauncher.Shutdown();
				}
				ShowLobby();
				ClearRoomsList();
            }
        }

		// The current location index is stored on every call, whichever branch ran.
		FileBasedPrefs.SetInt("CurLocation", WorldManager.Instance.locationIndex);
	}

	#region server control
    /// <summary>
    /// Handle of the single pending StartBoltCoroutine, so a new StartBolt call can cancel the
    /// previous one.
    /// </summary>
    private IEnumerator startBoltTemp;
    /// <summary>
    /// Starts Bolt as server when server is true, otherwise as client, replacing any start still
    /// waiting; waitShutdown only changes what the coroutine logs.
    /// </summary>
    public void StartBolt(bool server, bool waitShutdown) {
        if (startBoltTemp != null) {
            StopCoroutine(startBoltTemp);
        }
        startBoltTemp = StartBoltCoroutine(server, waitShutdown);
        StartCoroutine(startBoltTemp);
    }
    /// <summary>
    /// Waits until Bolt is neither connected nor shutting down, then shows the reconnect text,
    /// pauses 0.5 s and launches server or client.
    /// </summary>
    private IEnumerator StartBoltCoroutine(bool server, bool waitShutdown) {
        Debug.Log("StartBoltCoroutine! server: " + server);
        float startTime = Time.time;

        if (waitShutdown && boltShutdownBegin) {
            Debug.Log("StartBoltCoroutine! waitShutdown: " + waitShutdown);
        }
        // A shutdown is requested only when none is already in progress; otherwise the loop just
        // waits for BoltShutdownDone to clear boltShutdownBegin.
        if (BoltNetwork.IsConnected || boltShutdownBegin) {
            if (!boltShutdownBegin) {
                BoltLauncher.Shutdown();
            }
            while (BoltNetwork.IsConnected || boltShutdownBegin) {
                Debug.Log("Start new bolt; waiting: " + (Time.time - startTime));
                // Watchdog: once more than 10 s have passed, Bolt is stopped immediately and its
                // helper objects destroyed; the loop keeps polling every second until the flags
                // clear, repeating this on each pass while they stay set.
                if (Time.time - startTime > 10) {
                    BoltNetwork.ShutdownImmediate();
                    yield return new WaitForSecondsRealtime(0.5f);
                    if (CB) {
                        Destroy(CB.gameObject);
                    }
                    if (BP) {
                        Destroy(BP.gameObject);
                    }
                }
                yield return new WaitForSecondsRealtime(1);
            }
        }
        ShowProgressText(prgrsReConnect);
        yield return new WaitForSecondsRealtime(0.5f);
        if (server) {
            BoltLauncher.StartServer();
        } else {
            BoltLauncher.StartClient();
        }
    }

    /// <summary>
    /// Polls every physics step until PlayFabLogin reports connected, then clears the progress text
    /// and re-enters Btn_ShowLobby.
    /// </summary>
    public IEnumerator WaitPlayFab () {
		while (!PlayFabLogin.Instance.connected) {
			yield return new WaitForFixedUpdate();
		}
		ShowProgressText("");
		Btn_ShowLobby();
    }
    
    /// <summary>
    /// Parameterless overload so the method fits AskDelegate; BoltStartFailed uses it as the cancel
    /// action.
    /// </summary>
    public void Btn_CloseNetwork () {
        Btn_CloseNetwork(false);
    }
    /// <summary>
    /// Leaves multiplayer entirely: clears both lifecycle flags, stops Bolt immediately, hides the
    /// lobby, shows the location counter again and destroys the Bolt helper objects.
    /// </summary>
    public void Btn_CloseNetwork(bool showDebug) {
        boltStartBegin = false;
        boltShutdownBegin = false;

        Debug.Log("Btn_CloseNetwork BoltNetwork.IsRunning: " + BoltNetwork.IsRunning);
		// DisconnectAll makes a later BoltShutdownDone only hide the lobby instead of restarting
		// Bolt.
		afterDisconnectProcess = AfterDisconnectProcess.DisconnectAll;
		StopAllCoroutines();
		if (BoltNetwork.IsRunning) {
			BoltNetwork.ShutdownImmediate();
		}
        if (showDebug) {
            ShowProgressText(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Отключение" : "Disconnection");
        } else {
            ShowProgressText("");
        }
        LobbyContainer.GetComponent<PRUI_Controller>().Hide();
        WorldManager.Instance.locationsCounter.gameObject.SetActive(true);
        // If Bolt has stopped by now, the "Disconnection" text shown just above is cleared again.
        if (!BoltNetwork.IsRunning) {
            ShowProgressText("");
        }
        if (CB) {
            Destroy(CB.gameObject);
        }
        if (BP) {
            Destroy(BP.gameObject);
        }
        Debug.Log("Btn_CloseNetwork end");
    }

    /// <summary>
    /// Ask window whose confirm opens the PlayFab sign-in screen; the cancel action is null, so
    /// cancel only closes the window.
    /// </summary>
    public void ShowLogScreenAsk() {
        ShowAskWindow((FileBasedPrefs.GetInt("lang", 0) == 1 ? "Для игры по сети необходимо войти в аккаунт Pocket Rogues\n\nПродолжить?" : 
            "To play on the network, you must log in to Pocket Rogues account\n\nContinue?"), "","", ShowLoginScreen, null);
    }
    public void ShowLoginScreen() {
        PlayFabLogin.Instance.ShowSignInScreen();
    }

    /// <summary>
    /// Refreshes the room list by restarting as client: clears the rows and shuts down a running
    /// Bolt, and BoltShutdownDone then starts the client with ConnectAsClient.
    /// </summary>
    public void Btn_UpdateRoomsList () {
        Debug.Log("Btn_UpdateRoomsList! BoltNetwork.IsRunning: " + BoltNetwork.IsRunning);
        ShowProgressText(prgrsRoomsListUpdate);
        ClearRoomsList();
        afterDisconnectProcess = AfterDisconnectProcess.ConnectAsClient;
        // When Bolt is not running, nothing restarts here; the ConnectAsClient flag waits for the
        // next BoltShutdownDone.
        if (BoltNetwork.IsRunning) {
            BoltLauncher.Shutdown();
        }
        Debug.Log("Btn_UpdateRoomsList end");
    }

	#endregion server control

    /// <summary>
    /// Shows only the lobby list panel, closes every dialog, and fills in the location title, the
    /// player nickname and the version/level block.
    /// </summary>
    private void ShowLobby () {
		Debug.Log("ShowLobby!");
        LobbyContainer.SetActive(true);
		LobbyUI.SetActive(true);
		RoomContainer.SetActive(false);
		CreateRoomGo.SetActive(false);
		SetPasswordGo.SetActive(false);
		HostSetPasswordGo.SetActive(false);
		regionsDD.gameObject.SetActive(false);
		askWarnGo.SetActive(false);
		playerChangeNick_Window.SetActive(false);

		// The location index must be valid for WorldManager's locationsList; the title is shown
		// upper-case.
		text_locationTitleLobby.text = WorldManager.Instance.locationsList[WorldManager.Instance.locationIndex].Name.ToUpper();
		text_locationTitleRoom.text = "";

		playerNickname.gameObject.SetActive(true);
		playerNickname.GetComponentInChildren<Text>().text = FileBasedPrefs.GetString("playerName", GameManager.charClass(FileBasedPrefs.GetInt("curChar", 0)));
		WorldManager.Instance.locationsCounter.gameObject.SetActive(false);
        UpdateGameVersionString("...");
		Debug.Log("ShowLobby end");
	}
    /// <summary>
    /// Writes the version/level block under the lobby, with the title, an ": Ultimate" suffix when
    /// the Ultimate flag is 1, the stored version, the fortress level and the character level.
    /// </summary>
    public void UpdateGameVersionString(string bestRegion) {
        int realBaseLvl = FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0);
        // A missing or zero level is shown as 1, so a stored 0 displays as "Level (character): 1".
        if (realBaseLvl < 1) {
            realBaseLvl = 1;
        }

        GameVersion.text = "<color=white>Pocket Rogues" + (FileBasedPrefs.GetInt("Ultimate", 0) == 1 ? ": Ultimate" : "") + " [" + FileBasedPrefs.GetString("version", "") + "]</color>\n" + 
				"<size=20>" +
				(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ур. крепости: " : "Level (fortress): ") + FileBasedPrefs.GetInt("guildLvl", 1) + "\n" +
				(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ур. персонажа: " : "Level (character): ") + realBaseLvl + "</size>";
    }

	/// <summary>
	/// Destroys every room row under rootOfRooms, last child first; the rows vanish at the end of
	/// the frame.
	/// </summary>
	public void ClearRoomsList () {
		if (rootOfRooms.childCount > 0) {
			for (int i = rootOfRooms.childCount-1; i >= 0; i--) {
				Destroy(rootOfRooms.GetChild(i).gameObject);
			}
		}
	}

	/// <summary>
	/// Opens the rename window with the current stored nickname (or the class-name default) as
	/// placeholder and no warning.
	/// </summary>
	public void Btn_ChangeNicknameStart() {
        playerChangeNick_Window.SetActive(true);
        playerChangeNick_Warning.text = "";
        playerChangeNick_Field.placeholder.GetComponent<Text>().text = FileBasedPrefs.GetString("playerName", GameManager.charClass(FileBasedPrefs.GetInt("curChar", 0)));
    }
    /// <summary>
    /// Hands the raw field text to PlayFabLogin; the local prefs are written in
    /// ChangeNicknameSuccess, not here.
    /// </summary>
    public void Btn_ChangeNicknameConfirm() {
        PlayFabLogin.Instance.SetNickName(playerChangeNick_Field.text);
    }
    /// <summary>
    /// Stores the unfiltered field text as playerName; the word filter is applied only to the text
    /// shown on the nickname button.
    /// </summary>
    public void ChangeNicknameSuccess() {
        playerChangeNick_Window.GetComponent<PRUI_Controller>().Hide();
        FileBasedPrefs.SetString("playerName", playerChangeNick_Field.text);
        playerNickname.GetComponentInChildren<Text>().text = BWFManager.ReplaceAll(FileBasedPrefs.GetString("playerName", GameManager.charClass(FileBasedPrefs.GetInt("curChar", 0))), ManagerMask.All);
    }
    /// <summary>
    /// Runs on each edit of the nickname field: the confirm button turns on only when the name is 3
    /// to 20 characters long and contains nothing BWFManager flags.
    /// </summary>
    public void ChangeNickname_CheckNick() {
        playerChangeNick_Btn.interactable = false;
        bool BWFwarning = false;
        if (BWFManager.Contains(playerChangeNick_Field.text, ManagerMask.All)) {
            playerChangeNick_BWF.gameObject.SetActive(true);
            playerChangeNick_BWF.text = BWFManager.Mark(playerChangeNick_Field.text, false, "<b><color=red>", "</color></b>", ManagerMask.All);
            playerChangeNick_Warning.text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Имя содержит непристойный или недопустимый текст" : "Name contains obscene or inappropriate text";
            BWFwarning = true;
        } else {
            playerChangeNick_BWF.gameObject.SetActive(false);
        }
        // Length messages are written after the filter message and replace it, e.g. a flagged
        // two-letter name shows "too short" while the marked preview stays visible.
        if (playerChangeNick_Field.text.Length < 3) {
            playerChangeNick_Warning.text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Имя слишком короткое" : "Name is too short";
        } else if (playerChangeNick_Field.text.Length > 20) {
            playerChangeNick_Warning.text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Имя слишком длинное" : "Name is too long";
        } else if (!BWFwarning) {
            playerChangeNick_Warning.text = "";
            playerChangeNick_Btn.interactable = true;
        }
    }

	#region create new room
	/// <summary>
	/// Opens the create-room window with cleared warnings, the host's default title as placeholder,
	/// the password toggle restored from PlayerPrefs and 2 players preselected.
	/// </summary>
	public void Btn_ShowCreateNewRoom () {
		LobbyUI.SetActive(false);
		CreateRoomGo.SetActive(true);

		ResetNewRoomStats();
		newRoomTitle.placeholder.GetComponent<Text>().text = GetMyRoomTitle;
		// This toggle is kept in PlayerPrefs, while most other settings here use FileBasedPrefs.
		newRoomUsePassword.isOn = (PlayerPrefs.GetInt("newRoomUsePassword", 0) == 1 ? true : false);
		newRoomShowPassword.isOn = false;
		newRoomPassword.text = "";
		Btn_NewRoomSelectMaxPlayers(0);
	}
	/// <summary>
	/// Highlights button index and shrinks the rest; the loop compares against the raw index, and
	/// only afterwards is the count stored as index + 2, so button 0 means 2 players and button 2
	/// means 4.
	/// </summary>
	public void Btn_NewRoomSelectMaxPlayers (int index) {
		newRoomMaxOfPlayers = index;
		for (int i = 0; i < newRoomPlayersMaxArray.Length; i++) {
			newRoomPlayersMaxArray[i].rectTransform.sizeDelta = (i == newRoomMaxOfPlayers ? new Vector2(50, 75) : new Vector2(45, 50));
			newRoomPlayersMaxArray[i].color = (i == newRoomMaxOfPlayers ? new Color(0.41f, 0.47f, 0.57f, 1) : new Color(0.1f, 0.10f, 0.15f, 1));
		}
		newRoomMaxOfPlayers = index + 2;
	}
	public void ResetNewRoomStats () {
		newRoomTitleWarning.text = "";
		newRoomPasswordWarning.text = "";
	}
	/// <summary>
	/// Runs on title edits: a title of 1 to 4 characters or one with filtered words blocks
	/// creation; an empty title is allowed because the room then shows the host-name title.
	/// </summary>
	public void CheckCanCreateRoom () {
		ResetNewRoomStats();
		newRoomCreateBtn.interactable = false;

        // Example: "abc" (3 chars) warns too short, "" passes to the password check, "abcde"
        // passes if the filter finds nothing.
        if (newRoomTitle.text.Length > 0 && newRoomTitle.text.Length < 5) {
			newRoomTitleWarning.text = warnRoomTitleTooShort;
        } else if (BWFManager.Contains(newRoomTitle.text, ManagerMask.All)) {
            newRoomTitleWarning.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Название содержит непристойный или недопустимый текст" : "Title contains obscene or inappropriate text");
		} else {
			newRoomCreateBtn.interactable = CheckNewRoomPassword();
        }
	}
	/// <summary>
	/// Same title rules as CheckCanCreateRoom but without writing warnings, so the password handler
	/// can reuse them.
	/// </summary>
	private bool CheckNewRoomTitile () {
		if (newRoomTitle.text.Length > 0 && newRoomTitle.text.Length < 5) {
			return false;		
		} else if (BWFManager.Contains(newRoomTitle.text, ManagerMask.All)) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// Switches to the room panel in host layout and starts Bolt as server; the session itself is
	/// created later, in BoltStartDone.
	/// </summary>
	public void Btn_ConfirmCreateNewRoom () {
        Debug.Log("Btn_ConfirmCreateNewRoom; IsRunning: " + BoltNetwork.IsRunning);
        ShowProgressText(prgrsRoomCreate);
        CreateRoomGo.SetActive(false);
        RoomContainer.SetActive(true);
        ClearPlayersList();
        startButton_hostText.gameObject.SetActive(true);
        startButton_icon.gameObject.SetActive(false);
        startButton_clientText.gameObject.SetActive(false);

        // A running Bolt is shut down first and restarted as server by BoltShutdownDone through
        // ConnectAsServer.
        if (BoltNetwork.IsRunning) {
            afterDisconnectProcess = AfterDisconnectProcess.ConnectAsServer;
			BoltLauncher.Shutdown();
		} else {
            StartBolt(true, false);
        }
	}
	/// <summary>
	/// Enables the password field only while the toggle is on and remembers the choice for the next
	/// create-room window.
	/// </summary>
	public void OnChangeUsePasswordToggle () {
		newRoomPassword.interactable = newRoomUsePassword.isOn;
		PlayerPrefs.SetInt("newRoomUsePassword", (newRoomUsePassword.isOn ? 1 : 0));
	}
	/// <summary>
	/// Runs on password edits: only the BadWord mask is checked, whatever the toggle state, and a
	/// clean password still needs a valid title to enable creation.
	/// </summary>
	public void OnChangePasswordProgress () {
		newRoomCreateBtn.interactable = false;

		if (BWFManager.Contains(newRoomPassword.text, ManagerMask.BadWord)) {
			newRoomPasswordWarning.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Пароль содержит непристойный или недопустимый текст" : "Passwrod contains obscene or inappropriate text");
		} else {
			newRoomPasswordWarning.text = "";
			newRoomCreateBtn.interactable = CheckNewRoomTitile();
		}
	}
	/// <summary>
	/// The password only matters while the password toggle is on; an empty password always passes.
	/// </summary>
	private bool CheckNewRoomPassword () {
		if (newRoomUsePassword.isOn && BWFManager.Contains(newRoomPassword.text, ManagerMask.BadWord)) {
			return false;
		} else {
			return true;
		}
	}
	/// <summary>
	/// Switches the field between plain and masked display; ForceLabelUpdate redraws the text
	/// already typed.
	/// </summary>
	public void OnChangeShowPasswordToggle () {
		newRoomPassword.contentType = newRoomShowPassword.isOn ? InputField.ContentType.Standard : InputField.ContentType.Password;
		newRoomPassword.ForceLabelUpdate();
	}
    #endregion create new room

    /// <summary>
    /// Opens the shared confirm/cancel dialog; empty button texts fall back to the localized
    /// Cancel/Confirm words, and all labels are upper-cased.
    /// </summary>
    private void ShowAskWindow(string warningText, string cancelText, string confirmText, AskDelegate onConfirm, AskDelegate onCancel) {
        askWarnGo.SetActive(true);
        askWarn_txt.text = warningText;
        askWarn_txtCancel.text = string.IsNullOrEmpty(cancelText) ? LocalizationManager.GetTranslation("UI/Warning/Cancel").ToUpper() : cancelText.ToUpper();
        askWarn_txtConfirm.text = string.IsNullOrEmpty(confirmText) ? LocalizationManager.GetTranslation("UI/Warning/Confirm").ToUpper() : confirmText.ToUpper();

        // Each button first closes the window and then runs the given action, in that order; a
        // null action leaves only the close step.
        askOnConfirm = new AskDelegate(CloseAskWindow) + onConfirm;
        askOnCancel = new AskDelegate(CloseAskWindow) + onCancel;
    }
    /// <summary>
    /// Button handlers that invoke the delegates set by the last ShowAskWindow call.
    /// </summary>
    public void AskWindow_OnConfirm () {
        askOnConfirm();
    }
    public void AskWindow_OnCancel () {
        askOnCancel();
    }

    public void CloseAskWindow() {
        askWarnGo.GetComponent<PRUI_Controller>().Hide();
    }

    /// <summary>
    /// Player picked for kicking while the ask window is open; cleared on cancel.
    /// </summary>
    private LobbyPlayer tempKickEntity;
    /// <summary>
    /// Shows "kick &lt;nickname&gt;?" and keeps the target until confirm or cancel.
    /// </summary>
    public void AskKickPlayer(LobbyPlayer kickEntity) {
        tempKickEntity = kickEntity;
        ShowAskWindow(askWindow_kickPlayer + " " + kickEntity.state.Nickname + "?", "", "", AskKickPlayer_Confirm, AskKickPlayer_Cancel);
    }
    public void AskKickPlayer_Cancel() {
        tempKickEntity = null;
    }
    /// <summary>
    /// If the target's object was destroyed meanwhile (Unity's == then reports null), a player-left
    /// error is shown instead of sending the kick.
    /// </summary>
    public void AskKickPlayer_Confirm () {
        if (tempKickEntity == null) {
            ShowWarning(warnWindow_error + ":\n" + warnWindow_errorPlayerLeaved, WarningTypes._none);
        } else {
            tempKickEntity.SendKickPlayerEvent(false);
        }
    }

	/// <summary>
	/// Shows value in the progress panel with animated dots, or hides the panel when value is
	/// empty; each call restarts the animation and hides the disconnect button again.
	/// </summary>
	public void ShowProgressText (string value, bool showDisconnectButton = true) {
		if (gameObject != null && tempPrTextCoroutine != null) {
			StopCoroutine(tempPrTextCoroutine);
		}

		// The panel stays hidden when useDebug is off or value is empty or null.
		text_progress.transform.parent.gameObject.SetActive((useDebug && !string.IsNullOrEmpty(value)));
        progressDisconnectBtn.gameObject.SetActive(false);
        // The dots coroutine starts only if the panel really became active in the hierarchy, which
        // also needs its parents to be active.
        if (useDebug && text_progress.transform.parent.gameObject.activeInHierarchy) {
			tempPrTextCoroutine = PrTextCoroutine(value);
			StartCoroutine(tempPrTextCoroutine);
		}
	}
    private IEnumerator tempPrTextCoroutine;
    /// <summary>
    /// Cycles the trailing dots "...", "....", "..", "..." every 0.3 s of real time and shows the
    /// disconnect button once its counter passes 15.
    /// </summary>
    private IEnumerator PrTextCoroutine (string value) {
        int i = 3;
        float time = 0;
        while (true) {
            text_progress.text = value + ((i == 2) ? ".." : ((i == 3) ? "..." : "...."));
            yield return new WaitForSecondsRealtime(0.3f);
            // The counter grows by 0.4 per 0.3 s step, so it passes 15 after 38 steps, about 11.4
            // s of real time.
            time += 0.4f;
            i++; if (i > 4) i = 2;

            if (time > 15f) {
                progressDisconnectBtn.gameObject.SetActive(true);
            }
        }
    }
	/// <summary>
	/// Opens the warning box with value unless one is already open or value is empty; a warning
	/// that arrives while one is open is dropped, and its type is not stored.
	/// </summary>
	public void ShowWarning (string value, WarningTypes warnType = WarningTypes._none) {
		if (useDebug && !warningGo.activeInHierarchy && !string.IsNullOrEmpty(value)) {
			warningGo.SetActive(true);
			warn_text.text = value;
            // Only the two room-left types show the extra close button, labelled Exit;
            // HelloMultiplayer uses Continue and every other type Close.
            if (warnType == WarningTypes.LeftRoom || warnType == WarningTypes.LeftRoomIfMaster) {
                warn_closeText.text = LocalizationManager.GetTranslation("UI/Warning/Exit").ToUpper();
                warningGoCloseButton.gameObject.SetActive(true);
            } else if (warnType == WarningTypes.HelloMultiplayer) {
                warn_closeText.text = LocalizationManager.GetTranslation("UI/Warning/Continue").ToUpper();
                warningGoCloseButton.gameObject.SetActive(false);
            } else {
                warn_closeText.text = LocalizationManager.GetTranslation("UI/Warning/Close").ToUpper();
                warningGoCloseButton.gameObject.SetActive(false);
            }
            currentWarnType = warnType; 
        }
	}
	/// <summary>
	/// Closes the warning box; for HelloMultiplayer it stores the flag that stops BoltStartDone
	/// from showing the greeting again.
	/// </summary>
	public void WarningConfirm () {
        Debug.Log("WarningConfirm: " + currentWarnType);
		switch (currentWarnType) {
			case WarningTypes.HelloMultiplayer:
				FileBasedPrefs.SetInt("HelloMultiplayerBeta", 1);
				break;
			case WarningTypes.LeftRoom:
				break;
			case WarningTypes.LeftRoomIfMaster:
				break;
		}
		// Any other warning type, _none included, restarts Bolt as client, either through shutdown
		// and ConnectAsClient or directly when no connection is up.
		if (currentWarnType != WarningTypes.HelloMultiplayer) {
			if (BoltNetwork.IsConnected) {
				afterDisconnectProcess = AfterDisconnectProcess.ConnectAsClient;
				BoltLauncher.Shutdown();
                ShowProgressText(prgrsReConnect);
			} else {
				StartBolt(false, false);
            }
        }
        // Runs after the branch above, so the reconnect text shown there is cleared before the box
        // is hidden.
        ShowProgressText("");
		warningGo.GetComponentInChildren<PRUI_Controller>().Hide();
	}

	/// <summary>
	/// Asks before leaving the room; the cancel action is null, so cancel only closes the dialog.
	/// </summary>
	public void Btn_RoomLeft () {
        ShowAskWindow(askWindow_returnToLobby, "", "", RoomLeft, null);
	}
	/// <summary>
	/// Leaves the current room and returns to the lobby list, restarting Bolt as client either
	/// after shutdown or directly.
	/// </summary>
	private void RoomLeft () {
        Debug.Log("LeftRoom! IsConnected: " + BoltNetwork.IsConnected + ", IsRunning: " + BoltNetwork.IsRunning);

        if (BoltNetwork.IsConnected) {
			// A host first sends the kick event to every other player's container, skipping its
			// own entity, so clients leave before the session ends.
			if (BoltNetwork.IsServer && BoltMatchmaking.CurrentSession != null) {
				if (AllPlayers.Count > 1) {
					foreach (var plCh in AllPlayers) {
						if (plCh && plCh.lobbyPlayer && plCh.lobbyPlayer.entity != MyEntity) {
							plCh.lobbyPlayer.SendKickPlayerEvent(true);
						}
					}
				}
			}

            // ConnectAsClient makes BoltShutdownDone restart as client, which shows the lobby in
            // BoltStartDone.
            if (BoltNetwork.IsRunning) {
                Debug.Log("LeftRoom shutdown");
                afterDisconnectProcess = AfterDisconnectProcess.ConnectAsClient;
                BoltLauncher.Shutdown();
            }
        } else {
            // Not connected: StartBolt waits for any pending shutdown before starting the client.
            Debug.Log("LeftRoom! Bolt not connected, start client");
            StartBolt(false, true);
        }

        // The lobby is made visible at once with a "returning" progress text, while the room list
        // refills after the client restarts.
        ClearRoomsList();
        RoomContainer.GetComponent<PRUI_Controller>().Hide();
        LobbyContainer.SetActive(true);
        ShowProgressText(prgrsReturnToLobby);
        Debug.Log("LeftRoom end");
	}

	/// <summary>
	/// Clears every known row with a null entity and index 0 and hides it.
	/// </summary>
	public void ClearPlayersList () {
		foreach (PlayerContainer inRoomPlayer in AllPlayers) {
			inRoomPlayer.Initialize(null, 0);
			inRoomPlayer.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Rebuilds the room panel from the current session token and the Bolt player entities; it
	/// reads BoltMatchmaking.CurrentSession without a null check from the token step on, so a
	/// session must exist.
	/// </summary>
	public void InRoomUpdatePlayerList (UdpSession session) {
        Debug.Log("InRoomUpdatePlayerList...");
		int k = 0, rdPlCount = 0; 

		// The location title is read from the locationIndex carried in the session's
		// RoomProtocolToken.
		if (BoltMatchmaking.CurrentSession != null) {
			text_locationTitleRoom.text = WorldManager.Instance.locationsList[(BoltMatchmaking.CurrentSession.GetProtocolToken() as RoomProtocolToken).locationIndex].Name.ToUpper();
		}

        // Drops rows that were destroyed or hidden, walking backwards so RemoveAt keeps the
        // remaining indices valid.
        for (int i = playersInRoom.Count - 1; i >= 0; i--) {
            if (playersInRoom[i] == null || !playersInRoom[i].gameObject.activeInHierarchy) {
                playersInRoom.RemoveAt(i);
            }
        }

        // The lock icons follow the token password: a non-empty password shows the locked icon.
        RoomProtocolToken tempToken = BoltMatchmaking.CurrentSession.GetProtocolToken() as RoomProtocolToken;
        inRoomLockBG_locked.SetActive(!string.IsNullOrEmpty(tempToken.password));
        inRoomLockGB_unlocked.SetActive(string.IsNullOrEmpty(tempToken.password));
		playerNickname.gameObject.SetActive(false);
		GameVersion.text = "";
		// Only the host can click the lock button to change the password.
		inRoomLockBG_locked.transform.parent.GetComponent<Button>().interactable = BoltNetwork.IsServer;
		infPlayers.Clear(); 
		inRoomTitleText.gameObject.SetActive(true);
        // A room without a title shows the "room of <host>" text built from the host nickname.
        if (string.IsNullOrEmpty(tempToken.roomTitle)) {
            inRoomTitleText.text = GetOtherPlayerRoomTitle(tempToken.hostNickname);
        } else {
            inRoomTitleText.text = tempToken.roomTitle;
        }

        // Collects the LobbyPlayer of each attached entity whose state is IPlayerInfo.
        foreach (var entity in BoltNetwork.Entities) {
			if (entity.StateIs <IPlayerInfo> ()) {
				LobbyPlayer temp = entity.GetComponent<LobbyPlayer>();
				if (temp && entity.IsAttached) {
					infPlayers.Add(temp);
				}
			}
		}

		// Sorting by the networked Index gives every peer the same row order.
		infPlayers = infPlayers.OrderBy(x => x.entity.GetState<IPlayerInfo> ().Index).ToList(); //sort by Index

		k = 0; rdPlCount = 0;
		foreach (LobbyPlayer infPlayer in infPlayers) {
			// True when the row was already tracked; SelectColor receives this value.
			bool newPlayer = playersInRoom.Contains(infPlayer.PC);
			if (!newPlayer) {
				playersInRoom.Add(infPlayer.PC);
			}
			Debug.Log("currentIndex: " + infPlayer.PC.transform.GetSiblingIndex() + ", SetSiblingIndex: " + infPlayer.GetIndex);
			// A row is placed and filled only while its entity is attached and GetIndex is not
			// negative; the sibling index puts it at that slot under its parent.
			if (infPlayer.entity.IsAttached && infPlayer.GetIndex >= 0) {
				infPlayer.PC.transform.SetSiblingIndex(infPlayer.GetIndex);
				infPlayer.PC.gameObject.SetActive(true);
				infPlayer.PC.Initialize(infPlayer.entity, infPlayer.GetIndex, infPlayer.entity.IsOwner, infPlayer.entity.GetState<IPlayerInfo> ().IsHost);
                if (infPlayer.PC.lobbyPlayer) {
                    infPlayer.PC.SelectColor(infPlayer.PC.lobbyPlayer.playerColor, newPlayer);
                }
                if (infPlayer.state.Ready) {
                    rdPlCount++;
                }
            }
            k++;
		}
        // Resets the retry counter that limits how often NormalizePlayerList may call itself.
        normalizeFails = 0;
        NormalizePlayerList();

		startButton_hostText.gameObject.SetActive(BoltNetwork.IsServer);
		startButton_icon.gameObject.SetActive(!BoltNetwork.IsServer);
		startButton_clientText.gameObject.SetActive(!BoltNetwork.IsServer);

		// The host shows its start text and clients show the ready icon.
		if (BoltNetwork.IsServer) {
			if (BoltMatchmaking.CurrentSession.ConnectionsCurrent <= 1) { //host==player
				startButton_icon.transform.parent.GetComponent<Button>().interactable = false;
			} else {
				// The host may start only when the count of Ready states equals
				// ConnectionsCurrent, e.g. 3 connections with 2 Ready keep the button off.
				startButton_icon.transform.parent.GetComponent<Button>().interactable = (rdPlCount == BoltMatchmaking.CurrentSession.ConnectionsCurrent); //if all players is ready
			}
		} else {
			// A client's button stays clickable because Btn_StartGame uses it to toggle Ready.
			startButton_icon.transform.parent.GetComponent<Button>().interactable = true;
        }
    }

	/// <summary>
	/// Supplies a row object for a new player from a pool of at most 4 slots, reusing the first
	/// uninitialized slot or appending one; returns null when all 4 slots are initialized.
	/// </summary>
	public GameObject AddPlayerInRoom (BoltEntity entity) {
		// Rows destroyed elsewhere leave null entries, which are removed first so slot indices
		// match live rows.
		if (AllPlayers.Count > 0) {
			for (int i = AllPlayers.Count - 1; i >= 0; i--) {
				if (AllPlayers[i] == null) {
					AllPlayers.RemoveAt(i);
				}
			}
		}

		for (int i = 0; i < 4; i++) {
			GameObject obj;
			if (i < AllPlayers.Count) {
				// An uninitialized slot is replaced by a fresh instance kept at the same list
				// position; the new object is the last child under the parent until its sibling
				// index is set.
				if (!AllPlayers[i].initialized) {
					Destroy(AllPlayers[i].gameObject);
					obj = Instantiate(inRoomPlayer_Prefab, rootOfPlayersInRoom);
					AllPlayers[i] = obj.GetComponent<PlayerContainer>();
                    GameObject go = AllPlayers[i].gameObject; go.name = go.name + " (def index: " + i + ")";
                    // Each new row is named with its slot and gets its dropdown preselected to the
                    // slot number, e.g. slot 2 selects entry 2.
                    AllPlayers[i].GetComponentInChildren<CustomDropdown>().selectedIndex = i;
                    Debug.Log("AddPlayerInRoom RETURN " + i);
					return obj;
				}
			} else if (i >= AllPlayers.Count) {
				// Example: with 2 initialized rows the loop reaches i = 2, appends a third row and
				// returns it.
				obj = Instantiate(inRoomPlayer_Prefab, rootOfPlayersInRoom);
				AllPlayers.Add(obj.GetComponent<PlayerContainer>());
                GameObject go = AllPlayers[i].gameObject; go.name = go.name + " (def index: " + i + ")";
                AllPlayers[i].GetComponentInChildren<CustomDropdown>().selectedIndex = i;
                return obj;
			}
		}
        Debug.Log("!!! AddPlayerInRoom ERROR");
        return null;
	}

    /// <summary>
    /// Counts reorder passes in NormalizePlayerList; only InRoomUpdatePlayerList resets it, so
    /// other callers continue from the previous count.
    /// </summary>
    private int normalizeFails = 0;
    /// <summary>
    /// Hides rows for slots beyond the connected player count and moves each visible row to the
    /// sibling position given by its entity's Index.
    /// </summary>
    public void NormalizePlayerList() {
        if (AllPlayers.Count > 0) {
            for (int i = AllPlayers.Count - 1; i >= 0; i--) {
                if (AllPlayers[i] == null) {
                    AllPlayers.RemoveAt(i);
                }
            }
        }

        Debug.Log("NormalizePlayerList: BoltMatchmaking.CurrentSession.ConnectionsCurrent: " + BoltMatchmaking.CurrentSession.ConnectionsCurrent);
        // Slots are walked from 3 down to 0 against AllPlayers order, which can differ from the
        // rows' sibling order.
        for (int i = 3; i >= 0; i--) {
            if (i < AllPlayers.Count) {
                // Example: 2 connections and ConnectionsMax 3 hide slot 3 with index -1, hide slot
                // 2 with index 2, and show slots 0 and 1.
                if (i > (BoltMatchmaking.CurrentSession.ConnectionsCurrent - 1)) {
                    AllPlayers[i].Initialize(null, (i > (BoltMatchmaking.CurrentSession.ConnectionsMax - 1) ? -1 : i));
                    AllPlayers[i].gameObject.SetActive(false);
                } else {
                    AllPlayers[i].gameObject.SetActive(true);
                    // Rows are only reordered when the lobby player's entity is attached, since
                    // its state is read below.
                    if (AllPlayers[i] && AllPlayers[i].lobbyPlayer && AllPlayers[i].lobbyPlayer.entity.IsAttached) {
                        // Moving one row with SetSiblingIndex shifts the sibling indices of the
                        // others, so after a move the whole pass starts again.
                        if (AllPlayers[i].lobbyPlayer.entity.GetState<IPlayerInfo>().Index != AllPlayers[i].transform.GetSiblingIndex()) {
                            Debug.Log("Old index : " + AllPlayers[i].transform.GetSiblingIndex() + ", new index : " + AllPlayers[i].lobbyPlayer.entity.GetState<IPlayerInfo>().Index);
                            AllPlayers[i].transform.SetSiblingIndex(AllPlayers[i].lobbyPlayer.entity.GetState<IPlayerInfo>().Index);
                            if (AllPlayers[i].initialized && AllPlayers[i].choseColorDD) {
                                AllPlayers[i].transform.SetSiblingIndex(AllPlayers[i].lobbyPlayer.entity.GetState<IPlayerInfo>().Index);
                                // The owner's color dropdown moves under the dummy child at the
                                // same Index in rootOfDummiesInRoom, while other players'
                                // dropdowns go back under their own row; local y is reset to 0 in
                                // both cases.
                                if (AllPlayers[i].lobbyPlayer.entity.IsOwner) {
                                    AllPlayers[i].choseColorDD.transform.SetParent(rootOfDummiesInRoom.GetChild(AllPlayers[i].lobbyPlayer.entity.GetState<IPlayerInfo>().Index), false);
                                } else {
                                    AllPlayers[i].choseColorDD.transform.SetParent(AllPlayers[i].transform, false);
                                }
                                AllPlayers[i].choseColorDD.transform.localPosition = new Vector3(AllPlayers[i].choseColorDD.transform.localPosition.x, 0);
                            }

                            // A restart is allowed while the counter is below 12 after
                            // incrementing, so at most 11 nested passes; after that the remaining
                            // slots are processed without restarting.
                            normalizeFails++;
                            if (normalizeFails < 12) {
                                NormalizePlayerList();
                                return;
                            }
                        }
                        // For the local player's own row, the color is re-validated through
                        // LobbyManager.CheckSelectedColor.
                        if (AllPlayers[i].lobbyPlayer.entity.IsOwner) {
                            AllPlayers[i].SelectColor(LobbyManager.CheckSelectedColor(AllPlayers[i].lobbyPlayer.entity, AllPlayers[i].lobbyPlayer.state.ColorIndex), true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Needs a LobbyPlayer with a row on entity; the row is dropped from tracking and destroyed.
    /// </summary>
    public void RemovePlayerInRoom (BoltEntity entity) {
		playersInRoom.Remove(entity.GetComponent<LobbyPlayer>().PC);
		Destroy(entity.GetComponent<LobbyPlayer>().PC.gameObject);
	}

    #region Server start floor
    /// <summary>
    /// Marks floorIndex as the chosen start button and, on the host, saves it and writes the floor
    /// into the session token for the room list.
    /// </summary>
    public void Btn_SelectStartFloor(int floorIndex) {
        Debug.Log("!!! Btn_SelectStartFloor : " + floorIndex);

        // Clients get every button disabled and the lock child hidden; only buttons with a second
        // child get the lock handling on the host.
        for (int i = 0; i < startFloorList.Length; i++) {
            if (BoltNetwork.IsClient) {
                startFloorList[i].interactable = false;
                if (startFloorList[i].transform.childCount > 1) {
                    startFloorList[i].transform.GetChild(1).gameObject.SetActive(false);
                }
            } else {
                if (startFloorList[i].transform.childCount > 1) {
                    // A host may pick floor startFloors[i] only with the Ultimate flag and a
                    // stored endless record for this location at least that deep, e.g. record 12
                    // unlocks 1, 5 and 10 but not 25 or 50.
                    bool canActivate = (FileBasedPrefs.GetInt("Ultimate", 0) == 1 && FileBasedPrefs.GetInt(WorldManager.Instance.locationsList[WorldManager.Instance.locationIndex].location.ToString() + "Endless", 0) >= startFloors[i]) ? true : false;
                    startFloorList[i].interactable = canActivate;
                    startFloorList[i].transform.GetChild(1).gameObject.SetActive(!canActivate);
                }
            }
            // The selected button is white and the others grey, on host and client alike.
            startFloorList[i].image.color = (i == floorIndex ? Color.white : Color.grey);
        }
        // Host only: needs DungeonNetworkManager.Instance and a current session; the token is
        // edited in place and republished with UpdateSession.
        if (BoltNetwork.IsServer) {
            startFloorIndex = floorIndex;
            DungeonNetworkManager.Instance.state.StartFloorIndex = floorIndex;
            RoomProtocolToken tempToken = BoltMatchmaking.CurrentSession.GetProtocolToken() as RoomProtocolToken;
            tempToken.startFloor = startFloors[startFloorIndex];
            BoltMatchmaking.UpdateSession(tempToken);
        }
    }
    #endregion Server start floor

    /// <summary>
    /// Acts only while connected and once the DungeonNetworkManager entity is attached; the host
    /// confirms a start, a client flips its own Ready state.
    /// </summary>
    public void Btn_StartGame() {
        if (BoltNetwork.IsConnected && DungeonNetworkManager.Instance.entity.IsAttached) {
            if (BoltNetwork.IsServer) {
                ShowAskWindow(askWindow_startGame, "", "", StartGame, null);
            } else {
                MyEntity.GetComponent<LobbyPlayer>().state.Ready = !MyEntity.GetComponent<LobbyPlayer>().state.Ready;
            }
            // The Endless flag is set on every click in either role, not only when a game starts.
            PlayerPrefs.SetInt("Endless", 1);
        }
    }
    /// <summary>
    /// Host-confirmed start: stores the chosen depth locally and in the networked FloorDeep, then
    /// loads the "floor_" scene of the current location, e.g. index 2 starts on floor 10.
    /// </summary>
    private void StartGame() {
        PlayerPrefs.SetInt("oldCurDeep", startFloors[startFloorIndex]);
        PlayerPrefs.SetInt("curDeep", startFloors[startFloorIndex]);
        DungeonNetworkManager.Instance.state.FloorDeep = startFloors[startFloorIndex];
        Fading.LoadScene_Network("floor_" + WorldManager.Instance.locationsList[WorldManager.Instance.locationIndex].location.ToString(), false, false);
    }

    /// <summary>
    /// Session picked in the room list and kept for the password window and the join retry.
    /// </summary>
    private UdpSession tempSession = null;
    /// <summary>
    /// A vanished or empty session triggers a list refresh; otherwise the client layout is set and
    /// the join goes straight through or waits for the password window.
    /// </summary>
    public void Btn_JoinSession(UdpSession session, string session_ID) {
        ShowProgressText("");
        ClearPlayersList();

        if (session == null || session.ConnectionsCurrent == 0) { //session closed
            Btn_UpdateRoomsList();
        } else {
			tempSession = session;
			RoomProtocolToken tempToken = session.GetProtocolToken() as RoomProtocolToken;

			startButton_hostText.gameObject.SetActive(false);
			startButton_icon.gameObject.SetActive(true);
			startButton_clientText.gameObject.SetActive(true);

			if (!string.IsNullOrEmpty(tempToken.password)) {
                ShowPasswordWindow();
            } else {
                ShowProgressText(prgrsRoomConnect);
                SetPasswordGo.SetActive(false);
                BoltMatchmaking.JoinSession(session, null);
            }
        }
    }
	/// <summary>
	/// Fills the join-password window for tempSession with the room title in quotes, an empty
	/// field, a disabled join button and the password hidden.
	/// </summary>
	public void ShowPasswordWindow () {
		SetPasswordGo.SetActive(true);

		RoomProtocolToken tempToken = tempSession.GetProtocolToken() as RoomProtocolToken;
        if (string.IsNullOrEmpty(tempToken.roomTitle)) {
            setPasswordWindow_roomTitle.text = "\"" + GetOtherPlayerRoomTitle(tempToken.hostNickname) + "\"";
        } else {
            setPasswordWindow_roomTitle.text = "\"" + tempToken.roomTitle + "\"";
        }

        setPasswordWindow_password.text = "";
		setPasswordWindow_joinBtn.interactable = false;
		setPasswordWindow_warning.text = "";
		setPasswordWindow_showToggle.isOn = false;
		PasswordWindow_toggleShow();
	}
	public void PasswordWindow_toggleShow () {
		setPasswordWindow_password.contentType = (setPasswordWindow_showToggle.isOn) ? InputField.ContentType.Standard : InputField.ContentType.Password;
		setPasswordWindow_password.ForceLabelUpdate();
	} 
	/// <summary>
	/// The join button is enabled by any non-empty text; the password itself is checked only in
	/// PasswordWindow_TryJoinBtn.
	/// </summary>
	public void PasswordWindow_OnUpdatePassword () {
		setPasswordWindow_warning.text = "";
		setPasswordWindow_joinBtn.interactable = false;
		if (setPasswordWindow_password.text.Length == 0) { 
			return; 
		}
		setPasswordWindow_joinBtn.interactable = true;
	}
	/// <summary>
	/// Re-checks tempSession before joining: a closed room leads back to a client restart, a room
	/// whose password was removed meanwhile is joined at once, and otherwise the typed text must
	/// match exactly.
	/// </summary>
	public void PasswordWindow_TryJoinBtn () {
		if (tempSession == null || tempSession.ConnectionsCurrent == 0) { //session closed
            ShowProgressText(prgrsCnctErrorReturn);
            afterDisconnectProcess = AfterDisconnectProcess.ConnectAsClient;
            if (BoltNetwork.IsConnected) {
                BoltLauncher.Shutdown();
            } else {
                // Without a connection there is no shutdown callback, so BoltShutdownDone is
                // called directly and starts the client through ConnectAsClient.
                BoltShutdownDone();
            }
        } else { 
			RoomProtocolToken tempToken = tempSession.GetProtocolToken() as RoomProtocolToken;
			if (string.IsNullOrEmpty(tempToken.password)) {	//if the password has already been removed
                ShowProgressText(prgrsCnctErrorPassNotNeed);
                BoltMatchmaking.JoinSession(tempSession, null);
            } else {													//if password is correct
                // string.Equals compares ordinal and case-sensitive, so "Pass" does not match
                // "pass".
                if (string.Equals(setPasswordWindow_password.text, tempToken.password)) {
                    ShowProgressText(prgrsRoomConnect);
                    BoltMatchmaking.JoinSession(tempSession, null);
                } else {
                    setPasswordWindow_warning.text = warnPassError;
                }
            }
        }
	}
	/// <summary>
	/// Opens the host's password window with the room title and the current token password filled
	/// in.
	/// </summary>
	public void InRoomBtn_ChangePasswordState () {
		HostSetPasswordGo.SetActive(true);
		hostPasswordWindow_roomTitle.text = "";
		hostPasswordWindow_warning.text = "";
		hostPasswordWindow_password.text = "";
		hostPasswordWindow_showToggle.isOn = false;
		RoomProtocolToken tempToken = BoltMatchmaking.CurrentSession.GetProtocolToken() as RoomProtocolToken;
        if (string.IsNullOrEmpty(tempToken.roomTitle)) {
            hostPasswordWindow_roomTitle.text = "\"" + GetOtherPlayerRoomTitle(tempToken.hostNickname) + "\"";
        } else {
            hostPasswordWindow_roomTitle.text = "\"" + tempToken.roomTitle + "\"";
        }
        hostPasswordWindow_password.text = tempToken.password;
		PasswordWindow_toggleShow();
	}
	/// <summary>
	/// Writes the field into the session token and republishes it; an empty field removes the
	/// password, and new joins then skip the password window.
	/// </summary>
	public void InRoomBtn_ConfirmTokenChanges () {
		HostSetPasswordGo.SetActive(false);
		RoomProtocolToken tempToken = BoltMatchmaking.CurrentSession.GetProtocolToken() as RoomProtocolToken;
		tempToken.password = hostPasswordWindow_password.text;
		BoltMatchmaking.UpdateSession (tempToken);
		NormalizePlayerList();
	}

	public void InRoomPasswordWindow_toggleShow () {
		hostPasswordWindow_password.contentType = (hostPasswordWindow_showToggle.isOn) ? InputField.ContentType.Standard : InputField.ContentType.Password;
		hostPasswordWindow_password.ForceLabelUpdate();
	} 

	/// <summary>
	/// Runs on host password edits: an empty field labels the button as removing the password, and
	/// a non-empty one labels it as updating and is checked against the BadWord mask.
	/// </summary>
	public void InRoomPasswordWindow_OnUpdatePassword() {
		if (hostPasswordWindow_password.text.Length == 0) {
            hostPasswordWindow_ConfirmBtn.GetComponentInChildren<Text>().text = strPassDisable;
		} else {
            hostPasswordWindow_ConfirmBtn.GetComponentInChildren<Text>().text = strPassUpd;
			if (BWFManager.Contains(hostPasswordWindow_password.text, ManagerMask.BadWord)) {
				hostPasswordWindow_warning.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Пароль содержит непристойный или недопустимый текст" : "Passwrod contains obscene or inappropriate text");
				hostPasswordWindow_ConfirmBtn.interactable = false;
			} else {
				hostPasswordWindow_warning.text = "";
				hostPasswordWindow_ConfirmBtn.interactable = true;
				hostPasswordWindow_ConfirmBtn.GetComponentInChildren<Text>().text.ToUpper();
			}
		}
	}

    /// <summary>
    /// Bolt's start callback: shows the connecting text, registers the room token type so session
    /// tokens can be serialized, and starts the start watchdog.
    /// </summary>
    public override void BoltStartBegin () {
        Debug.Log("BoltStartBegin! IsServer: " + BoltNetwork.IsServer);
        base.BoltStartBegin();
        ShowProgressText(prgrsServerConnect);
        BoltNetwork.RegisterTokenClass<RoomProtocolToken>();
        // When starting as a client, a DungeonNetworkManager still owned locally from an earlier
        // host run is destroyed through Bolt.
        if (BoltNetwork.IsClient) {
            if (DungeonNetworkManager.Instance != null) {
                if (DungeonNetworkManager.Instance.entity.IsOwner) {
                    BoltNetwork.Destroy(DungeonNetworkManager.Instance.gameObject);
                }
            }
        }
        if (waitBoltStartTemp != null) {
            StopCoroutine(waitBoltStartTemp);
        }
        waitBoltStartTemp = WaitBoltStartCoroutine();
        StartCoroutine(waitBoltStartTemp);
        Debug.Log("BoltStartBegin end");
    }
    private IEnumerator waitBoltStartTemp;
    /// <summary>
    /// Waits about 10 s in 2 s real-time steps, then restarts Bolt: as server if the room panel is
    /// open, otherwise as client; BoltStartDone stops this coroutine first when the start completes
    /// in time.
    /// </summary>
    private IEnumerator WaitBoltStartCoroutine () { //workaround for when the BoltStartBegin can get jammed and should be restarting
        float startTime = Time.time;

        do {
            yield return new WaitForSecondsRealtime(2);
            Debug.Log("Waiting bolt start... (" + (Time.time - startTime) + " seconds); isRun: " + BoltNetwork.IsRunning + ", isCon: " + BoltNetwork.IsConnected);
        } while (Time.time - startTime < 10);

        StartBolt(RoomContainer.activeInHierarchy, !RoomContainer.activeInHierarchy);
    }

    /// <summary>
    /// Host side after its session exists: spawns the DungeonNetworkManager if absent and the local
    /// PlayerInfo entity once, then refreshes the room panel.
    /// </summary>
    public override void SessionCreated (UdpSession session) {
        base.SessionCreated(session);
        ShowProgressText("");
        SetPasswordGo.SetActive(false);
        Debug.Log("SessionCreated! IsServer: " + BoltNetwork.IsServer);

        if (BoltNetwork.IsServer) {
            if (DungeonNetworkManager.Instance == null) {
                CustomPhotonNetwork.Instantiate(DungeonNetworkManagerPrefab, Vector3.zero, Quaternion.identity); //only server can create dungeonnetwork
            }
        }

        // The first spawn also selects start floor 0, which sets startFloorIndex before StartGame
        // can read it.
        if (MyEntity == null) {
            MyEntity = BoltNetwork.Instantiate(PlayerInfoPrefab);
            Btn_SelectStartFloor(0);
        }
        InRoomUpdatePlayerList(session);
	}
	/// <summary>
	/// Client side after joining: shows the room panel, spawns the local PlayerInfo entity once,
	/// refreshes the list and vibrates.
	/// </summary>
	public override void SessionConnected (UdpSession session, IProtocolToken token) {
        base.SessionConnected(session, token);
        ShowProgressText("");
        Debug.Log("SessionConnected! IsServer: " + BoltNetwork.IsServer);
		CreateRoomGo.SetActive(false);
		SetPasswordGo.SetActive(false);
		RoomContainer.SetActive(true);
		if (MyEntity == null) {
			MyEntity = BoltNetwork.Instantiate(PlayerInfoPrefab);
        }
        InRoomUpdatePlayerList(session);
        MMVibrationManager.Vibrate();
    }
    /// <summary>
    /// Refreshes the room panel on each new connection.
    /// </summary>
    public override void Connected (BoltConnection connection) {
        Debug.Log("Connected!");
        base.Connected(connection);
        ShowProgressText("");
        InRoomUpdatePlayerList(BoltMatchmaking.CurrentSession);
    }
    /// <summary>
    /// On the host, sends the kick event to every row with a lobby player; unlike RoomLeft, the
    /// loop does not skip MyEntity.
    /// </summary>
    public override void Disconnected (BoltConnection connection) {	//just kick, without shutdown / restart
        Debug.Log("Disconnected!");
        base.Disconnected(connection);
        if (BoltNetwork.IsServer && BoltMatchmaking.CurrentSession != null) {
            foreach (PlayerContainer plCh in AllPlayers) {
                if (plCh && plCh.lobbyPlayer) {
                    plCh.lobbyPlayer.SendKickPlayerEvent(true);
                }
            }
        }
        ShowProgressText("");
        Debug.Log("connection:" + connection);
		Debug.Log("Disconnected!");
    }

    /// <summary>
    /// Server disconnect
    /// </summary>
    public override void BoltShutdownBegin (AddCallback registerDoneCallback, UdpConnectionDisconnectReason disconnectReason) {
        Debug.Log("BoltShutdownBegin!");
        // Raised first so StartBoltCoroutine keeps waiting until the done callback clears it.
        boltShutdownBegin = true;
        base.BoltShutdownBegin(registerDoneCallback, disconnectReason);
        // A shutting-down host sends the kick event to every row with a lobby player.
        if (BoltNetwork.IsServer && BoltMatchmaking.CurrentSession != null) {
            foreach (PlayerContainer plCh in AllPlayers) {
                if (plCh && plCh.lobbyPlayer) {
                    plCh.lobbyPlayer.SendKickPlayerEvent(true);
                }
            }
        }

        Debug.Log("BoltShutdownBegin end");
        Debug.Log("BoltShutdownBegin! Disconnect reason: " + disconnectReason);
        // Bolt calls this callback when the shutdown has finished, and BoltShutdownDone then runs
        // the afterDisconnectProcess step.
        registerDoneCallback (() => {
			BoltShutdownDone ();
		});
	}
	/// <summary>
	/// Finishes a shutdown: clears boltShutdownBegin and runs the step stored in
	/// afterDisconnectProcess, then resets it to _none.
	/// </summary>
	public void BoltShutdownDone () {
        boltShutdownBegin = false;
        // While boltStartBegin is true nothing is restarted and afterDisconnectProcess is left
        // unchanged.
        if (boltStartBegin) {
            Debug.Log("BoltShutdownDone BREAK : boltStartBegin not finished");
        } else {
            if (afterDisconnectProcess == AfterDisconnectProcess._none) {
                ShowProgressText("");
            } else {
                ShowProgressText(prgrsReConnect);
            }

            Debug.Log("BoltShutdownDone! afterDisconnect: " + afterDisconnectProcess);
            switch (afterDisconnectProcess) {
                case AfterDisconnectProcess.ConnectAsServer:
                    StartBolt(true, false);
                    break;
                case AfterDisconnectProcess.ConnectAsClient:
                    StartBolt(false, true);
                    break;
                // _none means nobody asked for this shutdown; inside a room it is treated as a
                // lost connection, with a warning and a return to the lobby.
                case AfterDisconnectProcess._none:
                    if (RoomContainer.activeInHierarchy) {
                        ShowWarning(warnWindow_errorNet + "\n\n" + prgrsReturnToLobby, WarningTypes._none);
                        RoomLeft();

                        // Set after ShowWarning, which stored _none, so closing the warning
                        // restarts the client through WarningConfirm.
                        currentWarnType = WarningTypes.LeftRoom;
                    }
                    break;
                case AfterDisconnectProcess.DisconnectAll:
                    ShowProgressText("");
                    LobbyContainer.GetComponent<PRUI_Controller>().Hide();
                    break;
            }
            afterDisconnectProcess = AfterDisconnectProcess._none;
        }
        Debug.Log("BoltShutdownDone end ");
    }

	/// <summary>
	/// Bolt failed to start: confirm retries through Btn_UpdateRoomsList, cancel leaves multiplayer
	/// through Btn_CloseNetwork.
	/// </summary>
	public override void BoltStartFailed () {
        Debug.Log("BoltStartFailed!");
        ShowProgressText("");
        ShowAskWindow(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка соединения с сервером\n\nПереподключиться?" : "Server connection failed\n\nReconnect?", "", "", Btn_UpdateRoomsList, Btn_CloseNetwork);
    }
    /// <summary>
    /// Failure callbacks for session creation, connection and session join; each clears the
    /// progress text and shows a network error warning.
    /// </summary>
    public override void SessionCreationFailed (UdpSession session) {
        Debug.Log("SessionCreationFailed!");
        ShowProgressText("");
        ShowWarning(warnWindow_errorNet + ":\n\n" + (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка создания комнаты" : "Session Creation Failed"), WarningTypes._none);
    }
	public override void ConnectFailed (UdpEndPoint endpoint, IProtocolToken token) {
        Debug.Log("ConnectFailed!");
        ShowProgressText("");
        ShowWarning(warnWindow_errorNet + ":\n\n" + (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка подключения" : "Connect Failed"), WarningTypes._none);
    }
	public override void SessionConnectFailed (UdpSession session, IProtocolToken token) {
        Debug.Log("SessionConnectFailed!");
        ShowProgressText("");
		ShowWarning (warnWindow_errorNet + ":\n\n" + (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка подключения к комнате" : "Session Connect Failed"), WarningTypes._none);
	}

    /// <summary>
    /// Bolt is up: stops the watchdog, clears the old player rows and then, as host, creates the
    /// session or, as client, shows the lobby list.
    /// </summary>
    public override void BoltStartDone () {
        Debug.Log("BoltStartDone! IsServer: " + BoltNetwork.IsServer);
        boltStartBegin = false;
        if (waitBoltStartTemp != null) {
            StopCoroutine(waitBoltStartTemp);
        }
        base.BoltStartDone();

        ReloadPlayersInRoom();
		ShowProgressText("");
        inRoomTitleText.text = "";
		// Host path, reached after Btn_ConfirmCreateNewRoom: the token is built from the
		// create-room window and local prefs.
		if (BoltNetwork.IsServer) {//=== HOST - private game
			RoomContainer.SetActive(true);
			CreateRoomGo.SetActive(false);
			text_locationTitleLobby.text = "";

			// A fresh GUID string is used as the session name.
			string test_id = Guid.NewGuid().ToString();
			// With the password toggle off, any typed password is discarded so the room is open.
			if (!newRoomUsePassword.isOn) {
				newRoomPassword.text = "";
			}

			Debug.Log("Room creation...");
            int realBaseLvl = FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0);
            if (realBaseLvl < 1) {
                realBaseLvl = 1;
            }
            // maxPlayers is fixed at 2 and startFloor at 1 here; startFloor is replaced when
            // Btn_SelectStartFloor updates the session.
            RoomProtocolToken token = new RoomProtocolToken () {
				roomTitle = newRoomTitle.text,
				hostNickname = FileBasedPrefs.GetString("playerName", GameManager.charClass(FileBasedPrefs.GetInt("curChar", 0))),
				password = newRoomPassword.text,
				hostLvlBase = FileBasedPrefs.GetInt("guildLvl", 1),
				hostLvlCharacter = realBaseLvl,
				maxPlayers = 2,
				startFloor = 1,
				hostClassIndex = FileBasedPrefs.GetInt("curChar", 0),
				locationIndex = WorldManager.Instance.locationIndex,
				gameWasStarted = false,
				gameVersion = FileBasedPrefs.GetString("version", "")
			};

            Debug.Log("Starting Server");
            BoltMatchmaking.CreateSession(test_id, token, null, null);
		} else if (BoltNetwork.IsClient) {//=== CLIENT - boltmatchmaking.refresh
            ShowLobby();
            // The greeting warning shows until the player confirms it once, which stores
            // HelloMultiplayerBeta.
            if (FileBasedPrefs.GetInt("HelloMultiplayerBeta", 0) == 0) {
                ShowWarning(warnWindow_helloMultiplayer, WarningTypes.HelloMultiplayer);
            }
        }
        Debug.Log("BoltStartDone end");
    }

	/// <summary>
	/// Each session list update rebuilds the room list from scratch.
	/// </summary>
	public override void SessionListUpdated (Map<Guid, UdpSession> sessionList) {
        base.SessionListUpdated(sessionList);
        Debug.Log("Session list updated: " + sessionList.Count + " total session");
		ClearRoomsList();
		PingSessions(sessionList);
	}
	/// <summary>
	/// Orders rooms with those of the current location first, then the open rooms of the other
	/// locations, and puts one divider row between the two groups.
	/// </summary>
	private void PingSessions (Map<Guid, UdpSession> sessionList) {
		List<UdpSession> allSessions = new List<UdpSession>();

		// Locations are compared by their location enum value, looked up through each token's
		// locationIndex.
		int curLoc = (int)WorldManager.Instance.locationsList[WorldManager.Instance.locationIndex].location;
        foreach (var sessionKey in sessionList) {
            if ((int)WorldManager.Instance.locationsList[(sessionKey.Value.GetProtocolToken() as RoomProtocolToken).locationIndex].location == curLoc) {
                allSessions.Add(sessionKey.Value);
            }
		}
		// -1 marks "no local rooms", which suppresses the divider below.
		int curLocSessionsCount = allSessions.Count;
		if (curLocSessionsCount == 0) {
			curLocSessionsCount = -1;
		}
		int j = 0;
		// Other locations are added in enum value order; rooms whose game already started are
		// skipped here.
		foreach (LocationsClass location in WorldManager.Instance.locationsList) {
            foreach (var sessionKey in sessionList) {
                if (j != curLoc) {
                    if ((int)WorldManager.Instance.locationsList[(sessionKey.Value.GetProtocolToken() as RoomProtocolToken).locationIndex].location == j) {
                        if (!(sessionKey.Value.GetProtocolToken() as RoomProtocolToken).gameWasStarted) {
                            allSessions.Add(sessionKey.Value);
                        }
                    }
                }
            }
			j++;
		}

		// i numbers only the rows actually created, starting at 1.
		int i = 1;
        foreach (UdpSession session in allSessions) {
            // Example: 2 open local rooms are rows 1 and 2, so when i reaches 3 the divider is
            // inserted; 999 then prevents a second divider.
            if (curLocSessionsCount > 0 && i > curLocSessionsCount) {
				GameObject dum = Instantiate(dummyRoom_Prefab, rootOfRooms);
				curLocSessionsCount = 999;
			}
            // Started games are skipped here too, which also filters the local group.
            if (!(session.GetProtocolToken() as RoomProtocolToken).gameWasStarted) {
                GameObject obj = Instantiate(lobbyRoom_Prefab, rootOfRooms);
                obj.GetComponent<RoomContainer>().Initialize(i, session, session.Id.ToString(), session.GetProtocolToken() as RoomProtocolToken);
                i++;
            }
        }
        ShowProgressText("");
	}

    /// <summary>
    /// Prepends a log line stamped with minute and second (unpadded, e.g. "[5:7]") and trims the
    /// list back to 22 entries.
    /// </summary>
    public void AddLog (string text) {
        logs.Insert(0, "> [" + System.DateTime.Now.Minute + ":" + System.DateTime.Now.Second + "] " + text);
        if (logs.Count > 22) {
            logs.RemoveAt(22);
        }
    }
}
