/*
 * Signs the player in to PlayFab with a Steam session ticket as soon as the persistent singleton
 * wakes. It can also tie an email/password account to that Steam identity, and it moves the game's
 * save string to and from PlayFab user data under the single key "Data". UI buttons call the
 * public entry points, and each sends an asynchronous PlayFab request whose callbacks update
 * SettingsManager or NetworkConnectManager widgets, open a modal warning and often reload the
 * "world" or "Base" scene. The warning type is remembered so WarningConfirm knows which follow-up
 * to run. Coroutines wait on flags the callbacks set (getResult, complete, initialized, crash),
 * and one coroutine slot, temp, is shared so starting a new flow stops the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Crosstales.BWF;
using Crosstales.BWF.Model;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.MultiplayerModels;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Math = System.Math;
using AudioType = UnityEngine.AudioType;
using Object = UnityEngine.Object;
using TMPro;

public class PlayFabLogin : MonoBehaviour
{
    /// <summary>
    /// Written into PlayFabSettings only when no title id is configured yet; also sent explicitly
    /// with the Steam login, email login and recovery requests.
    /// </summary>
    private string GameID = "YOUR_TITLE_ID";
    /// <summary>
    /// Fixed custom id that LinkEditor force-links to the current account; the same value is used
    /// to unlink it when a retry is needed.
    /// </summary>
    private string customID = "PocketRoguesEditor";
    public static PlayFabLogin Instance;
    private string PlayFabID;
    /// <summary>
    /// Set only by OnLoginSuccess; SetUserDataCoroutine waits for it before touching cloud data.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// Raised by OnLoginFailure so a waiting save coroutine gives up instead of polling forever;
    /// cleared on every scene unload.
    /// </summary>
    public bool crash = false;
    /// <summary>
    /// Mirrors the last flag passed to CheckPlayerData, which OnLoginSuccess sets only when the
    /// account has a Username.
    /// </summary>
    public bool login_success = false;
    /// <summary>
    /// Cleared when a cloud save starts and set again when that save ends by any route, failures
    /// included, so a caller polling it learns only that the attempt is over.
    /// </summary>
    public bool savingSucces = false;
    public GameObject DebugWindow, DebugCloseButton;
    public GameObject SignInGO;
    public GameObject WarningGo;
    public InputField login_fieldEmail, login_fieldPassword;
    public InputField login_fieldPlayerName;
    public Text ErrorMessage;
    public Text WarningMessage, WarningButtonText;
    public Button WarningConfirmBtn;
    public GameObject buttonSave_local, buttonSave_cloud, buttonLoad_local, buttonLoad_cloud;
    public GameObject goOR;
    public GameObject goGoogle;
    public GameObject goFacebook;
    public string PlayerName;
    /// <summary>
    /// Hex form of the Steam session ticket, cached after the first GetSteamAuthTicket call and
    /// reused by later login and link requests.
    /// </summary>
    public string tempTicket;
    /// <summary>
    /// Tracks whether Start has run for the current scene. The object persists, so Unity calls
    /// Start only once, and WaitOnSceneLoaded re-runs it when this is false.
    /// </summary>
    bool startWasDone;

    /// <summary>
    /// When false, ShowDebug suppresses the progress window and ShowWarning shows only the
    /// CreateAccount prompt.
    /// </summary>
    [HideInInspector]
    public bool showDebug = true;
    HAuthTicket hTicket;
    /// <summary>
    /// Handle of the running dot animation, so each ShowDebug call can stop the previous one.
    /// </summary>
    IEnumerator tempDebug;
    /// <summary>
    /// Type of the warning last passed to ShowWarning; WarningConfirm switches on it to decide what
    /// the confirm button does.
    /// </summary>
    WarningTypes WarningType;
    /// <summary>
    /// Counts failed password attempts across logins; see the reset rule in LoginWithEmail.
    /// </summary>
    int passwordError = 0;
    /// <summary>
    /// Completion flag for UnlinkAll: callers clear it, start the unlink and poll until either
    /// callback sets it.
    /// </summary>
    bool getResult;
    /// <summary>
    /// Allows one unlink-and-retry for the link methods. Nothing here clears it, so only the first
    /// failed link in this object's lifetime retries.
    /// </summary>
    bool reLink;
    /// <summary>
    /// Single slot for the flow coroutines (unlink, registration, cloud save); starting any of them
    /// stops whichever was running.
    /// </summary>
    IEnumerator temp;
    /// <summary>
    /// Save string held while the overwrite confirmation is open, then written by WarningConfirm.
    /// </summary>
    string newSaveData;
    /// <summary>
    /// Last GetUserData result kept by GetSavingData, silent or not, for ShowGetSavingDataResults.
    /// </summary>
    public GetUserDataResult resTemp;
    /// <summary>
    /// Raw cloud save string. During SetUserDataCoroutine it is empty after a failed fetch, the
    /// text "null" when no save exists, or otherwise the stored value.
    /// </summary>
    public string GameData { get; private set; }
    /// <summary>
    /// True after a successful Steam login and false after a ServiceUnavailable failure; other
    /// failures leave it unchanged.
    /// </summary>
    public bool connected { get; private set; }

    public void Awake()
    {
        // A second copy appears whenever a scene containing this object loads. It hands its
        // save/load button references to the surviving instance if that one has none, then
        // destroys its whole root so only one login object exists.
        if (Instance != null)
        {
            if (buttonSave_local != null && Instance.buttonSave_local == null)
            {
                Instance.buttonSave_local = buttonSave_local;
                Instance.buttonSave_cloud = buttonSave_cloud;
                Instance.buttonLoad_local = buttonLoad_local;
                Instance.buttonLoad_cloud = buttonLoad_cloud;
            }
            Destroy(transform.root.gameObject);
        }
        else
        {
            // Keeps the whole root alive so the login state and PlayFab session outlive scene
            // reloads.
            DontDestroyOnLoad(transform.root.gameObject);
            Instance = this;
            showDebug = true;
            // Respects a title id already configured in PlayFabSettings and falls back to GameID
            // only when it is empty.
            if (string.IsNullOrEmpty(PlayFabSettings.TitleId))
            {
                PlayFabSettings.TitleId = GameID;
            }
            login_success = false;
            // Starts the Steam login at once; its callbacks fill in the account UI later.
            DefaultLogin();
            // Prefills the email box with the address stored after the last successful link or
            // registration.
            if (PlayerPrefs.HasKey("eml")) login_fieldEmail.text = PlayerPrefs.GetString("eml");
            SignInGO.gameObject.SetActive(false);
            // Resets all overlays to hidden: empty text hides the progress window, and _CLOSE
            // hides the warning.
            ShowDebug("");
            ShowErrorMessage("");
            ShowWarning(WarningTypes._CLOSE);
        }
    }

    /// <summary>
    /// Acts only after a reload that set showSettingsAccount to 1 (after linking, registering or
    /// unlinking). The flag is cleared first so the account screen opens just once. With a settings
    /// menu present, it opens tab 6 and shows the SaveLoad child after 0.85 s. Otherwise, when the
    /// network manager exists, it shows a login message and opens the lobby after 1 s.
    /// </summary>
    IEnumerator Start()
    {
        startWasDone = true;
        if (PlayerPrefs.GetInt("showSettingsAccount") == 1)
        {
            PlayerPrefs.SetInt("showSettingsAccount", 0);
            if (SettingsManager.Instance)
            {
                SettingsManager.Instance.ShowSettings(true);
                SettingsManager.Instance.SelectTab(6);
                // A realtime wait keeps counting even when timeScale is 0.
                yield return new WaitForSecondsRealtime(0.85f);
                // Found by child name, so the settings object must keep a child called SaveLoad.
                SettingsManager.Instance.gameObject.transform.Find("SaveLoad").gameObject.SetActive(true);
            }
            else if (NetworkConnectManager.Instance)
            {
                NetworkConnectManager.Instance.ShowProgressText(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Вход в аккаунт" : "Login to your account", true);
                yield return new WaitForSecondsRealtime(1f);
                NetworkConnectManager.Instance.Btn_ShowLobby();
            }
        }
    }

    /// <summary>
    /// The subscriptions follow the component's enabled state, so a disabled or destroyed copy
    /// stops receiving scene events.
    /// </summary>
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.sceneUnloaded += OnSceneUnloaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }

    public void OnSceneLoaded(Scene scene, LoadSceneMode mod)
    {
        // Deferred to a coroutine because the new scene's objects are queried; see
        // WaitOnSceneLoaded.
        StartCoroutine(WaitOnSceneLoaded());
    }

    IEnumerator WaitOnSceneLoaded()
    {
        // Gives the freshly loaded scene's objects a frame to run their own setup before
        // SettingsManager.Instance is read.
        yield return new WaitForEndOfFrame();
        // Shows an Authentication placeholder, which CheckPlayerData then replaces with the state
        // held in login_success.
        if (SettingsManager.Instance && SettingsManager.Instance.login_inAccount)
        {
            SettingsManager.Instance.login_inAccount.SetActive(true);
            SettingsManager.Instance.login_inAccount.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Аутентификация..." : "Authentication...";
            SettingsManager.Instance.login_noAccount.SetActive(false);
        }
        CheckPlayerData(login_success);

        // Start ran only for the first scene, so it is re-run here to honor the
        // showSettingsAccount flag after each reload.
        if (!startWasDone)
        {
            StartCoroutine(Start());
        }
    }

    public void OnSceneUnloaded(Scene scene)
    {
        // Clears crash so an old login failure does not abort saves in the next scene, and marks
        // Start as due again.
        crash = false;
        startWasDone = false;
    }

    void DefaultLogin()
    {
        // CreateAccount makes a PlayFab account for a Steam user who has none. The info request
        // asks the login result to carry account info, profile and user data, which OnLoginSuccess
        // reads.
        var customInfoReq = new GetPlayerCombinedInfoRequestParams
        {
            GetUserAccountInfo = true,
            GetPlayerProfile = true,
            GetUserData = true,
        };

        PlayFabClientAPI.LoginWithSteam(new LoginWithSteamRequest()
        {
            CreateAccount = true,
            InfoRequestParameters = customInfoReq,
            TitleId = GameID,
            SteamTicket = GetSteamAuthTicket()
        },
        OnLoginSuccess, OnLoginFailure, null);
    }

    /// <summary>
    /// Returns the cached hex ticket, treating a whitespace-only cache as empty. On first use it
    /// asks Steam for a session ticket in a 1024-byte buffer, trims the buffer to the reported size
    /// pcbTicket and encodes each byte as two uppercase hex digits. For example, bytes 0x0A 0xFF
    /// become "0AFF", so a 240-byte ticket gives 480 characters. The handle is kept in hTicket.
    /// </summary>
    public string GetSteamAuthTicket()
    {
        if (string.IsNullOrWhiteSpace(tempTicket))
        {
            byte[] pTicket = new byte[1024];
            uint pcbTicket;
            hTicket = SteamUser.GetAuthSessionTicket(pTicket, pTicket.Length, out pcbTicket);
            Debug.Log("Result ticket: " + hTicket + " (size: " + pcbTicket + ")");
            // Cuts the buffer to the bytes Steam actually wrote so the unused tail of the 1024
            // bytes is not encoded.
            System.Array.Resize(ref pTicket, (int)pcbTicket);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in pTicket)
            {
                sb.AppendFormat("{0:X2}", b);
            }
            tempTicket = sb.ToString();
        }
        return tempTicket;
    }

    /// <summary>
    /// Sets the widgets to a not-logged-in look first; CheckPlayerData below overrides them with
    /// the real state. An account counts as logged in only if AccountInfo has a non-empty Username,
    /// which registration through AddUsernamePassword supplies. Otherwise the Steam session exists
    /// but the UI shows no account. Setting initialized releases a waiting save coroutine.
    /// </summary>
    void OnLoginSuccess(LoginResult result)
    {
        PlayFabID = result.PlayFabId;
        initialized = true;
        if (SettingsManager.Instance && SettingsManager.Instance.login_inAccount)
        {
            SettingsManager.Instance.login_inAccount.gameObject.SetActive(false);
            SettingsManager.Instance.login_noAccount.gameObject.SetActive(true);
            SettingsManager.Instance.login_noAccount.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "ВХОД НЕ ВЫПОЛНЕН" : "NOT LOGGED IN";
        }
        if (result != null && result.InfoResultPayload != null && result.InfoResultPayload.PlayerProfile != null && result.InfoResultPayload.AccountInfo != null)
        {
            CheckPlayerData(!string.IsNullOrEmpty(result.InfoResultPayload.AccountInfo.Username), result.InfoResultPayload.AccountInfo.Username, result.InfoResultPayload.PlayerProfile.DisplayName);
        }
        else CheckPlayerData(false);
        connected = true;
    }

    /// <summary>
    /// Each failure marks the player as not logged in and sets crash so a pending
    /// SetUserDataCoroutine stops waiting. Only ServiceUnavailable clears connected; other codes
    /// are shown by name in the account widget.
    /// </summary>
    void OnLoginFailure(PlayFabError error)
    {
        Debug.LogWarning("Something went wrong with our first API call. :(");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());
        Debug.LogError(error.Error);
        // Widget updates need a settings menu; without one, only the state changes below apply.
        if (SettingsManager.Instance)
        {
            if (error.Error == PlayFabErrorCode.ServiceUnavailable)
            {
                SettingsManager.Instance.login_inAccount.gameObject.SetActive(false);
                SettingsManager.Instance.login_noAccount.gameObject.SetActive(true);
                SettingsManager.Instance.login_noAccount.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "ОШИБКА ПОДКЛЮЧЕНИЯ" : "CONNECTION ERROR";
                connected = false;
            }
            else
            {
                SettingsManager.Instance.login_inAccount.gameObject.SetActive(false);
                SettingsManager.Instance.login_noAccount.gameObject.SetActive(true);
                SettingsManager.Instance.login_noAccount.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "ОШИБКА:" : "CONNECTION:") + "\n" + error.Error;
            }
        }
        CheckPlayerData(false);
        crash = true;
    }

    public void InputField_OnChangeNickname_BeforeRegistr()
    {
        // Enables the registration confirm only for names of 4 to 19 characters; a 3-character
        // name such as "Bob" keeps the button disabled.
        WarningConfirmBtn.interactable = login_fieldPlayerName.text.Length > 3 && login_fieldPlayerName.text.Length < 20;
    }

    void ShowErrorMessage(string value)
    {
        // Does nothing when no error label is assigned in this scene.
        if (!ErrorMessage) return;
        ErrorMessage.text = value;
    }

    /// <summary>
    /// Always forwards the text, even when empty, to NetworkConnectManager's progress display when
    /// that manager exists. The local window is then hidden for empty text, or shown with an
    /// animated dot suffix when showDebug is on. The previous animation is stopped first so only
    /// one coroutine writes the label.
    /// </summary>
    public void ShowDebug(string value)
    {
        if (NetworkConnectManager.Instance)
        {
            NetworkConnectManager.Instance.ShowProgressText(value, true);
        }
        if (!DebugWindow) return;
        if (tempDebug != null)
        {
            StopCoroutine(tempDebug);
        }
        if (string.IsNullOrEmpty(value))
        {
            DebugWindow.SetActive(false);
            return;
        }
        if (showDebug)
        {
            Debug.Log("Debug: " + value);
            DebugWindow.SetActive(true);
            DebugCloseButton.GetComponent<Image>().color = Color.grey;
            DebugWindow.GetComponentInChildren<Text>().text = value;
            tempDebug = ShowDebugCoroutine(value);
            StartCoroutine(tempDebug);
        }
    }

    /// <summary>
    /// Cycles the suffix every 0.4 s of real time. i starts at 3, so the order is "...", "....",
    /// "..", and then it repeats, because incrementing past 4 wraps i back to 2. Runs until
    /// ShowDebug stops it.
    /// </summary>
    IEnumerator ShowDebugCoroutine(string value)
    {
        int i = 3;
        while (true)
        {
            DebugWindow.GetComponentInChildren<Text>().text = value + (i == 2 ? ".." : i == 3 ? "..." : "....");
            yield return new WaitForSecondsRealtime(0.4f);
            if (++i > 4) i = 2;
        }
    }

    /// <summary>
    /// Kind of modal warning. Besides choosing the text, it is stored in WarningType and decides
    /// the confirm action; _CLOSE only hides the dialog.
    /// </summary>
    enum WarningTypes
    {
        Error, CreateAccount, ResetPassword, Saving, Loading, UnlinkAccount, _CLOSE
    }

    void ShowWarning(WarningTypes type, string text = "", string buttonText = "")
    {
        if (!WarningGo) return;
        // WarningType is recorded before any early return, so even a suppressed warning changes
        // what WarningConfirm does next.
        WarningType = type;
        if (type == WarningTypes._CLOSE)
        {
            WarningGo.SetActive(false);
            return;
        }
        // With showDebug off, every type except CreateAccount is suppressed.
        if (!showDebug && type != WarningTypes.CreateAccount) return;
        // The name field is hidden by default and shown again only for CreateAccount.
        login_fieldPlayerName.gameObject.SetActive(false);
        WarningGo.SetActive(true);
        switch (type)
        {
            case WarningTypes.Error:
            case WarningTypes.Saving:
            case WarningTypes.Loading:
            case WarningTypes.UnlinkAccount:
                {
                    // These four types share one layout: the caller's text and button label, or a
                    // generic error and Close label when those are empty.
                    if (string.IsNullOrEmpty(text)) text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "НЕИЗВЕСТНАЯ ОШИБКА" : "UNKNOWN ERROR";
                    WarningMessage.text = text;
                    if (string.IsNullOrEmpty(buttonText)) buttonText = FileBasedPrefs.GetInt("lang", 0) == 1 ? "ЗАКРЫТЬ" : "CLOSE";
                    WarningButtonText.text = buttonText;
                }
                break;
            // Registration prompt: the default text asks whether to register, the name field is
            // cleared, and confirm stays disabled until InputField_OnChangeNickname_BeforeRegistr
            // accepts the length.
            case WarningTypes.CreateAccount:
                {
                    if (string.IsNullOrEmpty(text)) WarningMessage.text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Пользователь не найден.\n\nЗарегистрировать нового пользователя?" : "User is not found.\n\nRegister a new user?";
                    else WarningMessage.text = text;
                    if (string.IsNullOrEmpty(buttonText))
                        WarningButtonText.text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "ПРИСОЕДИНИТЬСЯ" : "JOIN";
                    else WarningButtonText.text = buttonText;
                    login_fieldPlayerName.gameObject.SetActive(true);
                    login_fieldPlayerName.text = "";
                    WarningConfirmBtn.interactable = false;
                }
                break;
            // Ignores the text arguments and always uses fixed wording.
            case WarningTypes.ResetPassword:
                {
                    WarningMessage.text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Указанный аккаунт существует, но пароль неверный.\n\nСбросить пароль?" : "The specified account exists, but the password is incorrect.\n\nReset the password?";
                    WarningButtonText.text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "ОТПРАВИТЬ ПИСЬМО" : "SEND A LETTER";
                }
                break;
        }
    }

    /// <summary>
    /// Confirm button handler. CreateAccount returns early so the dialog stays open, either to show
    /// the bad-word error or while AddUser runs. Every other path falls through to clear the error
    /// label and hide the dialog.
    /// </summary>
    public void WarningConfirm()
    {
        switch (WarningType)
        {
            case WarningTypes.UnlinkAccount:
                // Unlinks Steam from the current account and reloads the scene; see
                // WaitWhileUnlink.
                if (temp != null) StopCoroutine(temp);
                temp = WaitWhileUnlink();
                StartCoroutine(temp);
                break;
            case WarningTypes.CreateAccount:
                // A name matched by the bad-word filter re-shows the same prompt with an error,
                // which also clears the name field.
                if (BWFManager.Contains(login_fieldPlayerName.text, ManagerMask.BadWord))
                {
                    ShowWarning(WarningTypes.CreateAccount, FileBasedPrefs.GetInt("lang", 0) == 1 ? "ОШИБКА:\n\n<color=RED>Имя содержит непристойный или недопустимый текст</color>" : "ERROR:\n\n<color=RED>Name contains obscene or inappropriate text</color>");
                    return;
                }
                if (temp != null) StopCoroutine(temp);
                temp = AddUser();
                StartCoroutine(temp);
                return;
            case WarningTypes.ResetPassword:
                {
                    ShowDebug(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Отправка письма для сброса пароля" : "Sending a password reset letter");
                    // The recovery email goes to whatever is in the email box, not to the
                    // remembered address.
                    PlayFabClientAPI.SendAccountRecoveryEmail(new SendAccountRecoveryEmailRequest()
                    {
                        Email = login_fieldEmail.text,
                        TitleId = GameID,
                    }
                        , (SendAccountRecoveryEmailResult result) =>
                        {
                            ShowDebug("");
                            ShowWarning(WarningTypes.Error, FileBasedPrefs.GetInt("lang", 0) == 1 ? "Готово!\n\nПроверьте почту - вы должны получить письмо в ближайшее время" : "Done!\n\nCheck your email - you should receive an email shortly");
                        }, (PlayFabError error) =>
                        {
                            ShowDebug("");
                            ShowWarning(WarningTypes.Error, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "ОШИБКА ОТПРАВКИ:\n" : "SENDING ERROR:\n") + error.GenerateErrorReport());
                        });
                }
                break;
            case WarningTypes.Loading:
                {
                    // loadMe is set true here, unlike the parse in SetUserDataCoroutine, which
                    // leaves it false; the scene is then reloaded.
                    SavingData sd = (SavingData)Resources.Load("Save");
                    sd.loadMe = true;
                    // GameData was set by GetSavingData or ShowGetSavingDataResults when they
                    // opened this dialog.
                    sd.StringToGameData(GameData);
                    WarningGo.GetComponent<PRUI_Controller>().Hide();
                    ShowDebug(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Перезапуск игры..." : "Restarting the game...");
                    ShowWarning(WarningTypes._CLOSE);
                    if (NetworkConnectManager.Instance)
                    {
                        SceneManager.LoadScene("world");
                    }
                    else
                    {
                        SceneManager.LoadScene("Base");
                    }
                }
                break;
            case WarningTypes.Saving:
                {
                    // Writes the save string that SetUserDataCoroutine kept while the overwrite
                    // question was shown.
                    CloudSaveConfirm(newSaveData, true);
                }
                break;
        }
        ShowErrorMessage("");
        WarningGo.GetComponent<PRUI_Controller>().Hide();
    }

    /// <summary>
    /// Waits for either UnlinkAll callback, polling every 0.1 s, then forgets the local login and
    /// sets the flag that reopens the account screen. It reloads the scene so WaitOnSceneLoaded
    /// shows the logged-out state and Start reopens settings.
    /// </summary>
    IEnumerator WaitWhileUnlink()
    {
        getResult = false;
        UnlinkAll();
        while (!getResult)
        {
            yield return new WaitForSecondsRealtime(0.1f);
        }
        PlayerName = "";
        login_success = false;
        login_fieldPassword.text = "";
        PlayerPrefs.SetInt("showSettingsAccount", 1);
        if (NetworkConnectManager.Instance)
        {
            SceneManager.LoadScene("world");
        }
        else
        {
            SceneManager.LoadScene("Base");
        }
    }

    /// <summary>
    /// Registration first detaches Steam from the active account and waits for that to finish, then
    /// adds username, email and password to the current PlayFab session. On success it force-links
    /// Steam back, which reloads the scene. AccountAlreadyLinked offers an unlink, name clashes
    /// re-show the name prompt, and other errors re-show it with the report.
    /// </summary>
    IEnumerator AddUser()
    {
        ShowDebug(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Регистрация нового пользователя" : "New User Registration");
        // The request is built before the wait, so it uses the field values as they were when
        // confirm was pressed.
        var request = new AddUsernamePasswordRequest { Email = login_fieldEmail.text, Username = login_fieldPlayerName.text, Password = login_fieldPassword.text };
        getResult = false;
        UnlinkAll();
        while (!getResult)
        {
            yield return new WaitForSecondsRealtime(0.1f);
        }
        PlayFabClientAPI.AddUsernamePassword(request, (AddUsernamePasswordResult result) => {
            PlayerPrefs.SetString("eml", login_fieldEmail.text);
            ShowDebug("");
            ShowWarning(WarningTypes.Error, FileBasedPrefs.GetInt("lang", 0) == 1 ? "Регистрация успешно завершена!\n\nТеперь вам доступны функции кросс-платформенного облачного сохранения" : "Registration successfully completed!\n\nNow you have access to cross-platform cloud storage");
            SignInGO.gameObject.GetComponent<PRUI_Controller>().Hide();
            PlayerPrefs.SetInt("showSettingsAccount", 1);
            Debug.Log("RELOAD");
            // Passes no LoginResult, so LinkSteam skips its CheckPlayerData call.
            LinkSteam(null, login_fieldEmail.text);
            WarningGo.GetComponent<PRUI_Controller>().Hide();
        }, (PlayFabError error) => {
            Debug.LogWarning(error.GenerateErrorReport());
            Debug.LogWarning(error.Error);
            ShowDebug("");
            if (error.Error == PlayFabErrorCode.AccountAlreadyLinked)
            {
                ShowWarning(WarningTypes.UnlinkAccount, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "ОШИБКА:\n<color=RED>Устройство привязано к другому аккаунту</color>\n" : "ERROR:\n<color=RED>The device is linked to another account</color>\n") + error.GenerateErrorReport(), FileBasedPrefs.GetInt("lang", 0) == 1 ? "ОТВЯЗАТЬ" : "UNLINK");
            }
            else if (error.Error == PlayFabErrorCode.DuplicateUsername ||
                        error.Error == PlayFabErrorCode.UserAlreadyAdded ||
                        error.Error == PlayFabErrorCode.UsernameNotAvailable)
            {
                ShowWarning(WarningTypes.CreateAccount, FileBasedPrefs.GetInt("lang", 0) == 1 ? "ОШИБКА:\n\n<color=RED>Имя уже занято</color>" : "ERROR:\n\n<color=RED>Name already taken</color>");
            }
            else
            {

                ShowWarning(WarningTypes.CreateAccount, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "ОШИБКА:\n" : "ERROR:\n") + "<color=RED>" + error.Error + ";</color>\n" + error.GenerateErrorReport());
            }
        });
    }

    /// <summary>
    /// Writes data as the single user-data key "Data", replacing any previous value. The showDebug
    /// parameter shadows the field, so it alone decides whether progress and result dialogs are
    /// requested here; ShowWarning still checks the field itself. savingSucces turns true in both
    /// callbacks.
    /// </summary>
    void CloudSaveConfirm(string data, bool showDebug)
    {
        if (showDebug) ShowDebug(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Сохранение..." : "Saving...");
        var request = new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>()
                {
                   {"Data", data}
                }
        };
        PlayFabClientAPI.UpdateUserData(request, (UpdateUserDataResult result) => {
            if (showDebug)
            {
                ShowDebug("");
                ShowWarning(WarningTypes.Error, FileBasedPrefs.GetInt("lang", 0) == 1 ? "Сохранение успешно завершено!" : "Saving successfully completed!");
            }
            Debug.Log("Successfully updated user data");
            savingSucces = true;
        }, (PlayFabError error) => {
            if (showDebug)
            {
                ShowDebug("");
                ShowWarning(WarningTypes.Error, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка сохранения!\n" : "Save failed!\n") + error.Error);
            }
            Debug.Log("Got error user data Data to data");
            Debug.Log(error.GenerateErrorReport());
            savingSucces = true;
        });
    }

    public void LoginWithGoogle()
    {
    }

    void ConnectToGoole()
    {
    }

    /// <summary>
    /// Works as a toggle: with a live session and a logged-in account it signs out by unlinking
    /// Steam and reloading; otherwise it opens the sign-in panel.
    /// </summary>
    public void ShowSignInScreen()
    {
        if (PlayFabClientAPI.IsClientLoggedIn() && login_success)
        {
            if (temp != null) StopCoroutine(temp);
            temp = WaitWhileUnlink();
            StartCoroutine(temp);
        }
        else
        {
            SignInGO.gameObject.SetActive(true);
        }
    }

    public void ButtonLoginWithEmail()
    {
        StartCoroutine(LoginWithEmail(login_fieldEmail.text, login_fieldPassword.text));
    }

    /// <summary>
    /// Validates the input first. An empty email, an empty password or a password outside 6 to 25
    /// characters (6 and 25 pass) shows an inline error and sends nothing. eml is written after a
    /// successful link or registration, so when it is present Steam is unlinked before the login.
    /// Otherwise getResult is set directly and the wait ends at once.
    /// </summary>
    IEnumerator LoginWithEmail(string userEmail, string userPassword)
    {
        Debug.Log("Try LoginWithEmail");
        if (string.IsNullOrEmpty(userEmail))
        {
            ShowErrorMessage(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Поле Email не может быть пустым" : "Email field cannot be empty");
        }
        else if (string.IsNullOrEmpty(userPassword))
        {
            ShowErrorMessage(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Поле Пароль не может быть пустым" : "Password field cannot be empty");
        }
        else if (userPassword.Length < 6 || userPassword.Length > 25)
        {
            ShowErrorMessage(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Пароль должен быть не менее 6 и не более 25 символов" : "Password must be at least 6 and no more than 25 symbols");
        }
        else
        {
            ShowDebug(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Попытка подключения" : "Trying to connect");
            getResult = false;
            // The catch also sets getResult, so an exception from the unlink call cannot leave the
            // wait below spinning.
            try
            {
                Debug.Log("eml: " + PlayerPrefs.GetString("eml"));
                Debug.Log("Try unlink: " + !string.IsNullOrEmpty(PlayerPrefs.GetString("eml")));
                if (!string.IsNullOrEmpty(PlayerPrefs.GetString("eml")))
                {
                    UnlinkAll();
                }
                else getResult = true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Unlinking: " + e);
                getResult = true;
            }

            while (!getResult)
            {
                yield return new WaitForSecondsRealtime(0.1f);
            }

            var customInfoReq = new GetPlayerCombinedInfoRequestParams
            {
                GetUserAccountInfo = true,
                GetPlayerProfile = true,
                GetUserData = true,
            };

            // On success the Steam ticket is force-linked to this account, which reloads the
            // scene.
            PlayFabClientAPI.LoginWithEmailAddress(new LoginWithEmailAddressRequest()
            {
                Email = userEmail,
                Password = userPassword,
                TitleId = GameID,
                InfoRequestParameters = customInfoReq,
            },
                (LoginResult result) =>
                {
                    Debug.Log("LoginWithEmail - OK! - " + result.InfoResultPayload?.AccountInfo?.Username);
                    Debug.Log(("Get Login Info: - PlayFabId: " + result.InfoResultPayload.AccountInfo.PlayFabId));
                    Debug.Log(("Get Login Info: - Username: " + result.InfoResultPayload.AccountInfo.Username));
                    Debug.Log(("Get Login Info: - DisplayName: " + result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName));
                    if (NetworkConnectManager.Instance)
                    {
                        NetworkConnectManager.Instance.ShowProgressText(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Вход выполнен успешно.\nПривязка аккаунта" : "Login successful.\nAccount binding", true);
                    }
                    else
                    {
                        ShowDebug(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Вход выполнен успешно.\nПривязка аккаунта" : "Login successful.\nAccount binding");
                    }
                    LinkSteam(result, userEmail);
                },
                (PlayFabError error) =>
                {
                    // Any failure clears the login state and fires another Steam unlink without
                    // waiting for it.
                    ShowDebug("");
                    CheckPlayerData(false);
                    UnlinkAll();
                    ShowErrorMessage(error.ErrorMessage + " (" + error.Error + ")");
                    if (error.Error == PlayFabErrorCode.AccountNotFound)
                    {
                        ShowWarning(WarningTypes.CreateAccount);
                    }
                    else if (error.Error == PlayFabErrorCode.InvalidPassword || error.Error == PlayFabErrorCode.InvalidEmailOrPassword)
                    {
                        // After the fifth wrong password the reset prompt appears and the counter
                        // drops to 2. The prompt then reappears after three more failures (3, 4,
                        // 5) rather than on each one.
                        passwordError++;
                        if (passwordError >= 5)
                        {
                            ShowWarning(WarningTypes.ResetPassword);
                            passwordError = 2;
                        }
                        else
                        {
                            ShowErrorMessage(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Неправильный пароль" : "Wrong password");
                        }
                    }
                    else if (error.Error == PlayFabErrorCode.InvalidParams)
                    {
                        ShowErrorMessage(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Недопустимый формат Email адреса или пароля" : "Invalid email address or password format");
                    }
                    else
                    {
                        ShowWarning(WarningTypes.Error, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Неизвестная ошибка:\n" : "Unknown error:\n") + error.Error.ToString());
                    }
                    Debug.LogWarning(error.GenerateErrorReport());
                });
        }
    }

    /// <summary>
    /// Unlinks Steam from the current account without blocking. Both callbacks set getResult, so
    /// waiters resume whether the unlink succeeded or failed.
    /// </summary>
    void UnlinkAll()
    {
        PlayFabClientAPI.UnlinkSteamAccount(new UnlinkSteamAccountRequest(),
            (UnlinkSteamAccountResult resultCallback) =>
            {
                getResult = true;
                Debug.Log("UNLINK SUCCESSED!");
            },
            (PlayFabError errorCallback) =>
            {
                getResult = true;
                Debug.Log("UNLINK ERROR!");
                Debug.LogWarning(errorCallback.Error);
            }
        );
    }

    /// <summary>
    /// Force-links the fixed customID. On success it updates the account UI from result when one is
    /// given, remembers the email, flags the account screen for the next Start, turns off cloud
    /// autosave and reloads. On the first failure it unlinks the id and tries once more; later
    /// failures show an error. The remembered email is deleted on every failure.
    /// </summary>
    void LinkEditor(LoginResult result, string userEmail)
    {
        Debug.Log("Login - Try link CustomId!");
        PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest
        {
            CustomId = customID,
            ForceLink = true
        }
       , (LinkCustomIDResult res) => {
           Debug.Log("Login - Link CustomId Success!");
           if (result != null)
           {
               CheckPlayerData(true, result.InfoResultPayload.AccountInfo.Username, result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName);
           }
           ShowDebug("");
           ShowErrorMessage("");
           PlayerPrefs.SetString("eml", userEmail);
           SignInGO.gameObject.GetComponent<PRUI_Controller>().Hide();
           PlayerPrefs.SetInt("showSettingsAccount", 1);
           PlayerPrefs.SetInt("set_autosaveCloud", 0);
           Debug.Log("RELOAD");
           if (NetworkConnectManager.Instance)
           {
               SceneManager.LoadScene("world");
           }
           else
           {
               SceneManager.LoadScene("Base");
           }
       }
       , (PlayFabError error) => {
           Debug.Log("Login - Link CustomId ERROR!");
           Debug.LogWarning(error.GenerateErrorReport());
           PlayerPrefs.DeleteKey("eml");
           if (!reLink)
           {
               reLink = true;
               PlayFabClientAPI.UnlinkCustomID(new UnlinkCustomIDRequest { CustomId = customID },
               (UnlinkCustomIDResult resultCallback) =>
               {
                   Debug.Log("UNLINK SUCCESSED!");
                   LinkEditor(result, userEmail);
               },
               (PlayFabError errorCallback) =>
               {
                   Debug.Log("UNLINK ERROR!");
                   Debug.LogWarning(errorCallback.Error);
               }
               );
               return;
           }
           ShowDebug("");
           ShowWarning(WarningTypes.Error, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка привязки аккаунта:\n" : "Account Link Error:\n") + error.Error);
       });
    }

    /// <summary>
    /// Same success and retry pattern as LinkEditor, using the cached Steam ticket. ForceLink moves
    /// the Steam identity to this account even if another account holds it.
    /// </summary>
    void LinkSteam(LoginResult result, string userEmail)
    {
        PlayFabClientAPI.LinkSteamAccount(new LinkSteamAccountRequest
        {
            SteamTicket = GetSteamAuthTicket(),
            ForceLink = true
        }
       , (LinkSteamAccountResult res) => {
           Debug.Log("Login - Link Steam Success!");
           if (result != null)
           {
               CheckPlayerData(true, result.InfoResultPayload.AccountInfo.Username, result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName);
           }
           ShowDebug("");
           ShowErrorMessage("");
           // The eml written here is what LoginWithEmail later checks to decide whether to unlink
           // first.
           PlayerPrefs.SetString("eml", userEmail);
           SignInGO.gameObject.GetComponent<PRUI_Controller>().Hide();
           PlayerPrefs.SetInt("showSettingsAccount", 1);
           PlayerPrefs.SetInt("set_autosaveCloud", 0);
           Debug.Log("RELOAD");
           if (NetworkConnectManager.Instance)
           {
               SceneManager.LoadScene("world");
           }
           else
           {
               SceneManager.LoadScene("Base");
           }
       }
       , (PlayFabError error) => {
           Debug.Log("Login - Link Steam ERROR!");
           Debug.LogWarning(error.GenerateErrorReport());
           PlayerPrefs.DeleteKey("eml");
           // reLink is shared with the other link methods, so a retry used by one leaves none for
           // the others.
           if (!reLink)
           {
               reLink = true;
               PlayFabClientAPI.UnlinkSteamAccount(new UnlinkSteamAccountRequest(),
                   (UnlinkSteamAccountResult resultCallback) =>
                   {
                       Debug.Log("UNLINK SUCCESSED!");
                       LinkSteam(result, userEmail);
                   },
                   (PlayFabError errorCallback) =>
                   {
                       Debug.Log("UNLINK ERROR!");
                       Debug.LogWarning(errorCallback.Error);
                   }
               );
               return;
           }
           ShowDebug("");
           ShowWarning(WarningTypes.Error, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка привязки аккаунта:\n" : "Account Link Error:\n") + error.Error);
       });
    }

    /// <summary>
    /// Same pattern for the Android device id taken from SystemInfo.deviceUniqueIdentifier.
    /// </summary>
    void LinkAndroid(LoginResult result, string userEmail)
    {
        Debug.Log("Login - Try link android!");
        PlayFabClientAPI.LinkAndroidDeviceID(new LinkAndroidDeviceIDRequest
        {
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
            ForceLink = true
        }
       , (LinkAndroidDeviceIDResult res) => {
           Debug.Log("Login - Link android Success!");
           if (result != null)
           {
               CheckPlayerData(true, result.InfoResultPayload.AccountInfo.Username, result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName);
           }
           ShowDebug("");
           ShowErrorMessage("");
           PlayerPrefs.SetString("eml", userEmail);
           SignInGO.gameObject.GetComponent<PRUI_Controller>().Hide();
           PlayerPrefs.SetInt("showSettingsAccount", 1);
           PlayerPrefs.SetInt("set_autosaveCloud", 0);
           Debug.Log("RELOAD");
           if (NetworkConnectManager.Instance)
           {
               SceneManager.LoadScene("world");
           }
           else
           {
               SceneManager.LoadScene("Base");
           }
       }
       , (PlayFabError error) => {
           Debug.Log("Login - Link android ERROR!");
           Debug.LogWarning(error.GenerateErrorReport());
           PlayerPrefs.DeleteKey("eml");
           if (!reLink)
           {
               reLink = true;
               Debug.Log("LINK ERROR! TRY UNLINK!");
               PlayFabClientAPI.UnlinkAndroidDeviceID(new UnlinkAndroidDeviceIDRequest
               {
                   AndroidDeviceId = SystemInfo.deviceUniqueIdentifier
               }
       , (UnlinkAndroidDeviceIDResult resultCallback) =>
       {
           Debug.Log("UNLINK SUCCESSED! TRY LINK AGAIN");
           LinkAndroid(result, userEmail);
       }
       , (PlayFabError errorCallback) =>
       {
           Debug.Log("UNLINK ERROR!");
           Debug.LogWarning(errorCallback.Error);
       });
               return;
           }
           ShowDebug("");
           ShowWarning(WarningTypes.Error, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка привязки аккаунта:\n" : "Account Link Error:\n") + error.Error);
       });
    }

    /// <summary>
    /// Same pattern for the iOS device id, also taken from SystemInfo.deviceUniqueIdentifier.
    /// </summary>
    void LinkIOS(LoginResult result, string userEmail)
    {
        Debug.Log("Login - Try link android (ios?)!");
        PlayFabClientAPI.LinkIOSDeviceID(new LinkIOSDeviceIDRequest
        {
            DeviceId = SystemInfo.deviceUniqueIdentifier,
            ForceLink = true
        }
       , (LinkIOSDeviceIDResult res) => {
           Debug.Log("Login - Link ios Success!");
           if (result != null)
           {
               CheckPlayerData(true, result.InfoResultPayload.AccountInfo.Username, result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName);
           }
           ShowDebug("");
           ShowErrorMessage("");
           PlayerPrefs.SetString("eml", userEmail);
           SignInGO.gameObject.GetComponent<PRUI_Controller>().Hide();
           PlayerPrefs.SetInt("showSettingsAccount", 1);
           PlayerPrefs.SetInt("set_autosaveCloud", 0);
           Debug.Log("RELOAD");
           if (NetworkConnectManager.Instance)
           {
               SceneManager.LoadScene("world");
           }
           else
           {
               SceneManager.LoadScene("Base");
           }
       }
       , (PlayFabError error) => {
           Debug.Log("Login - Link ios ERROR!");
           Debug.LogWarning(error.GenerateErrorReport());
           PlayerPrefs.DeleteKey("eml");
           if (!reLink)
           {
               reLink = true;
               Debug.Log("LINK ERROR! TRY UNLINK!");
               PlayFabClientAPI.UnlinkIOSDeviceID(new UnlinkIOSDeviceIDRequest
               {
                   DeviceId = SystemInfo.deviceUniqueIdentifier
               }
       , (UnlinkIOSDeviceIDResult resultCallback) =>
       {
           Debug.Log("UNLINK SUCCESSED! TRY LINK AGAIN");
           LinkIOS(result, userEmail);
       }
       , (PlayFabError errorCallback) =>
       {
           Debug.Log("UNLINK ERROR!");
           Debug.LogWarning(errorCallback.Error);
       });
               return;
           }
           ShowDebug("");
           ShowWarning(WarningTypes.Error, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка привязки аккаунта:\n" : "Account Link Error:\n") + error.Error);
       });
    }

    /// <summary>
    /// Applies login state to the account widgets and clears the progress window. DisplayName wins
    /// over UserName. When both are empty, PlayerName keeps its previous value, so
    /// CheckPlayerData(false) does not erase the name. A non-blank name is persisted to
    /// FileBasedPrefs under "playerName".
    /// </summary>
    void CheckPlayerData(bool loged, string UserName = "", string DisplayName = "")
    {
        login_success = loged;
        if (SettingsManager.Instance && SettingsManager.Instance.login_inAccount != null)
        {
            SettingsManager.Instance.login_inAccount.gameObject.SetActive(loged);
            SettingsManager.Instance.login_noAccount.gameObject.SetActive(!loged);
            SettingsManager.Instance.login_buttonChangeName.gameObject.SetActive(loged);
        }
        ShowDebug("");
        if (SettingsManager.Instance && SettingsManager.Instance.login_buttonChangeName != null)
        {
            SettingsManager.Instance.login_buttonChangeName.gameObject.SetActive(loged);
        }

        if (!string.IsNullOrEmpty(DisplayName)) PlayerName = DisplayName;
        else if (!string.IsNullOrEmpty(UserName)) PlayerName = UserName;
        if (!string.IsNullOrWhiteSpace(PlayerName)) FileBasedPrefs.SetString("playerName", PlayerName);
        if (SettingsManager.Instance && SettingsManager.Instance.login_inAccount != null)
        {
            if (loged)
            {
                // Logged in, the label shows the name and the sign-up button turns yellow with
                // Change; logged out, it shows a dash and a red Log In button.
                SettingsManager.Instance.login_inAccount.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "АККАУНТ:\n" : "ACCOUNT:\n") + PlayerName;
                SettingsManager.Instance.login_buttonSignUp.GetComponent<Image>().color = Color.yellow;
                SettingsManager.Instance.login_buttonSignUp.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "СМЕНИТЬ" : "CHANGE";
            }
            else
            {
                SettingsManager.Instance.login_inAccount.GetComponentInChildren<Text>().text = "-";
                SettingsManager.Instance.login_buttonSignUp.GetComponent<Image>().color = Color.red;
                SettingsManager.Instance.login_buttonSignUp.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "ВОЙТИ" : "LOG IN";
            }
        }
        Debug.Log("!!! loged: " + loged);
    }

    /// <summary>
    /// Requests account info only when the client is not logged in, and sets the login state from
    /// the reply's username and display name.
    /// </summary>
    void GetPlayerData()
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest() { PlayFabId = GameID },
                (GetAccountInfoResult result) =>
                {
                    Debug.Log("Get Account Info - OK");
                    Debug.Log(("Get Account Info: - PlayFabId: " + result.AccountInfo.PlayFabId));
                    Debug.Log(("Get Account Info: - Username: " + result.AccountInfo.Username));
                    Debug.Log(("Get Account Info: - DisplayName: " + result.AccountInfo.TitleInfo.DisplayName));
                    CheckPlayerData(true, result.AccountInfo.Username, result.AccountInfo.TitleInfo.DisplayName);
                },
                (PlayFabError error) =>
                {
                    Debug.Log("--ERROR: Can't Get Account Info! ");
                    Debug.Log("--eml: " + PlayerPrefs.GetString("eml"));
                    Debug.LogWarning(error.GenerateErrorReport());
                    CheckPlayerData(false);
                });
        }
    }

    /// <summary>
    /// Updates the title display name. On success the account label shows the new name and
    /// NetworkConnectManager is notified; errors are only logged.
    /// </summary>
    public void SetNickName(string newNick)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest()
        {
            DisplayName = newNick
        }, (UpdateUserTitleDisplayNameResult result) => {
            CheckPlayerData(true, "", result.DisplayName);
            if (!string.IsNullOrWhiteSpace(result.DisplayName)) PlayerName = result.DisplayName;

            if (NetworkConnectManager.Instance)
            {
                NetworkConnectManager.Instance.ChangeNicknameSuccess();
            }
        },
        (PlayFabError error) => {
            Debug.Log("ERROR WITH CHANGE NICKNAME:");
            Debug.LogWarning(error.GenerateErrorReport());
        });
    }

    /// <summary>
    /// Clears savingSucces, then runs the save flow in the shared temp slot, stopping any other
    /// flow coroutine in it.
    /// </summary>
    public void SetSavingData(string data)
    {
        savingSucces = false;
        if (temp != null) StopCoroutine(temp);
        temp = SetUserDataCoroutine(data);
        StartCoroutine(temp);
    }

    /// <summary>
    /// Writes straight to the cloud, with no overwrite check and no dialogs.
    /// </summary>
    public void SetSavingData_Silent(string data)
    {
        CloudSaveConfirm(data, false);
    }

    /// <summary>
    /// Waits, once per fixed update, until the Steam login has succeeded or failed; a failure shows
    /// Save failed and ends. It then fetches the current cloud save and branches on GameData. Empty
    /// means the fetch failed and its error is already shown, so it stops. "null" means no save
    /// exists, and data is written directly. Anything else is parsed to show guild levels and date,
    /// for example current level 12 against old 9, and asks before overwriting.
    /// </summary>
    IEnumerator SetUserDataCoroutine(string data)
    {
        ShowDebug(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Сохранение в облако" : "Saving to the cloud");
        Debug.LogWarning("Initialized: " + initialized + ", crash: " + crash);
        while (!initialized)
        {
            if (crash)
            {
                Debug.LogWarning("ERROR! (SetUserDataCoroutine)");
                ShowWarning(WarningTypes.Error, FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка сохранения!" : "Save failed!");
                savingSucces = true;
                yield break;
            }
            yield return new WaitForFixedUpdate();
        }
        // Cleared first so that a fetch error, which leaves GameData untouched, is recognized as
        // empty below.
        GameData = "";
        GetDataFromCloud_ToString();
        // complete is set by both fetch callbacks.
        while (!complete)
        {
            yield return new WaitForSecondsRealtime(0.05f);
        }
        if (string.IsNullOrEmpty(GameData))
        {
            ShowDebug("");
            savingSucces = true;
            yield break;
        }
        if (GameData != "null")
        {
            SavingData sd = (SavingData)Resources.Load("Save");
            // Parsed with loadMe false; the fields read below fill the comparison text.
            sd.loadMe = false;
            sd.StringToGameData(GameData);
            newSaveData = data;
            string text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Подключение успешно!\n\n" + "Текущий уровень Гильдии: " + FileBasedPrefs.GetInt("guildLvl", 0) + "\nУровень Гильдии в старом сохранении: " + sd.DATA.guildLvl + " (" + sd.DATA.date_day + "/" + sd.DATA.date_month + "/" + sd.DATA.date_year + ")" + "\n\nПерезаписать сохранение?" : "Connection successful!\n\n" + "Current Guild Level: " + FileBasedPrefs.GetInt("guildLvl", 0) + "\nGuild Level in old save: " + sd.DATA.guildLvl + " (" + sd.DATA.date_day + "/" + sd.DATA.date_month + "/" + sd.DATA.date_year + ")" + "\n\nOverwrite save?";
            ShowWarning(WarningTypes.Saving, text, FileBasedPrefs.GetInt("lang", 0) == 1 ? "ПОДТВЕРДИТЬ" : "CONFIRM");
            ShowDebug("");
        }
        else CloudSaveConfirm(data, true);
    }

    /// <summary>
    /// Raised by either GetDataFromCloud_ToString callback; SetUserDataCoroutine polls it.
    /// </summary>
    public bool complete { get; private set; }
    /// <summary>
    /// Reads the "Data" key for the PlayFab id saved at Steam login into GameData. A missing key is
    /// stored as the text "null", so callers can tell "no save" from a failed request, which leaves
    /// GameData unchanged.
    /// </summary>
    public void GetDataFromCloud_ToString()
    {
        ShowDebug(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Синхронизация" : "Synchronization");
        complete = false;
        var request = new GetUserDataRequest()
        {
            PlayFabId = PlayFabID,
            Keys = new List<string>()
        {
            "Data"
        }
        };
        PlayFabClientAPI.GetUserData(request, (result) =>
        {
            ShowDebug("");
            Debug.Log("Got user data:");
            if (result.Data == null || !result.Data.ContainsKey("Data"))
            {
                Debug.Log("NO DATA");
                Debug.Log("Data: " + result.Data);
                Debug.Log("Data Count: " + result.Data?.Count);
                GameData = "null";
            }
            else
            {
                Debug.Log("DATA: " + result.Data["Data"].Value);
                GameData = result.Data["Data"].Value;
                ShowDebug("");
            }
            complete = true;
        }, (error) =>
        {
            Debug.Log("Got error retrieving user data:");
            Debug.Log(error.GenerateErrorReport());
            ShowWarning(WarningTypes.Error, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка загрузки!\n" : "Loading error!\n") + error.Error);
            complete = true;
        });
    }

    /// <summary>
    /// With silent false, it shows progress, parses the save and asks for confirmation through a
    /// Loading warning handled by WarningConfirm. With silent true, nothing is shown or parsed. On
    /// success the raw result is kept in resTemp for ShowGetSavingDataResults; an error shows a
    /// dialog only when not silent and leaves resTemp unchanged.
    /// </summary>
    public void GetSavingData(bool silent)
    {
        if (!silent) ShowDebug(FileBasedPrefs.GetInt("lang", 0) == 1 ? "Загрузка сохранения из облака" : "Download save from the cloud");
        var request = new GetUserDataRequest()
        {
            PlayFabId = PlayFabID,
            Keys = new List<string>()
        {
            "Data"
        }
        };
        PlayFabClientAPI.GetUserData(request, (result) =>
            {
                ShowDebug("");
                Debug.Log("result.Data ContainsKey:" + result.Data.ContainsKey("Data"));
                Debug.Log("Got user data:");
                if (result.Data == null || !result.Data.ContainsKey("Data"))
                {
                    Debug.Log("NO DATA");
                    Debug.Log("Data: " + result.Data);
                    Debug.Log("Data Count: " + result.Data?.Count);
                    if (!silent) ShowWarning(WarningTypes.Error, FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка загрузки!\n\nСохранение не найдено" : "Loading error!\n\nSaving not found");
                }
                else
                {
                    Debug.Log("DATA: " + result.Data["Data"].Value);
                    if (!silent)
                    {
                        GameData = result.Data["Data"].Value;
                        SavingData sd = (SavingData)Resources.Load("Save");
                        sd.StringToGameData(GameData);
                        string text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Сохранение успешно загружено!\n\n" + "Текущий уровень Гильдии: " + FileBasedPrefs.GetInt("guildLvl", 0) + "\nЗагружаемый уровень Гильдии: " + sd.DATA.guildLvl + " (" + sd.DATA.date_day + "/" + sd.DATA.date_month + "/" + sd.DATA.date_year + ")" + "\n\nПродолжить загрузку?" : "Saving successfully loaded!\n\n" + "Current Guild Level: " + FileBasedPrefs.GetInt("guildLvl", 0) + "\nLoaded Guild Level: " + sd.DATA.guildLvl + " (" + sd.DATA.date_day + "/" + sd.DATA.date_month + "/" + sd.DATA.date_year + ")" + "\n\nContinue loading?";
                        ShowWarning(WarningTypes.Loading, text, FileBasedPrefs.GetInt("lang", 0) == 1 ? "ПОДТВЕРДИТЬ" : "CONFIRM");
                        ShowDebug("");
                    }
                }
                resTemp = result;
            }, (error) =>
            {
                Debug.Log("Got error retrieving user data:");
                Debug.Log(error.GenerateErrorReport());
                if (!silent) ShowWarning(WarningTypes.Error, (FileBasedPrefs.GetInt("lang", 0) == 1 ? "Ошибка загрузки!\n" : "Loading error!\n") + error.Error);
            });
    }

    /// <summary>
    /// Builds the same load-confirmation dialog as GetSavingData from the cached resTemp; does
    /// nothing when no result with a "Data" key was cached.
    /// </summary>
    public void ShowGetSavingDataResults()
    {
        if (resTemp != null && resTemp.Data.ContainsKey("Data"))
        {
            GameData = resTemp.Data["Data"].Value;
            SavingData sd = (SavingData)Resources.Load("Save");
            sd.StringToGameData(GameData);
            string text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Сохранение успешно загружено!\n\n" + "Текущий уровень Гильдии: " + FileBasedPrefs.GetInt("guildLvl", 0) + "\nЗагружаемый уровень Гильдии: " + sd.DATA.guildLvl + " (" + sd.DATA.date_day + "/" + sd.DATA.date_month + "/" + sd.DATA.date_year + ")" + "\n\nПродолжить загрузку?" : "Saving successfully loaded!\n\n" + "Current Guild Level: " + FileBasedPrefs.GetInt("guildLvl", 0) + "\nLoaded Guild Level: " + sd.DATA.guildLvl + " (" + sd.DATA.date_day + "/" + sd.DATA.date_month + "/" + sd.DATA.date_year + ")" + "\n\nContinue loading?";
            ShowWarning(WarningTypes.Loading, text, FileBasedPrefs.GetInt("lang", 0) == 1 ? "ПОДТВЕРДИТЬ" : "CONFIRM");
            ShowDebug("");
        }
    }
}
