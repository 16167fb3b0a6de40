/*
 * Runs the guild base screen: it shows buildings and upgrades them for coins or gems kept in
 * FileBasedPrefs, pays out idle guild gold, builds three daily quests, and steers gamepad input
 * through a screen-state machine. Awake picks the language, hides the windows, and refreshes
 * money, buildings and gold. Start then opens or skips the quest list, checks the cloud save,
 * clears network and dungeon leftovers, and finally sets initialized, which gates UI sounds and
 * how panels close. Update reads buttons for the current screenState, and UpdateDefGamepad is
 * where that state changes. Leaving for the characters scene goes through ButNext and
 * LoadNextScene, which waits for saves when needSaving and cloud sync are both set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.NiceVibrations;
using PlayFab.ClientModels;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


/// <summary>
/// Scene singleton for the base screen; most persistent values go through FileBasedPrefs, while the
/// gold timestamp, autosave switches and dungeon run values use PlayerPrefs.
/// </summary>
public class BaseManager : MonoBehaviour
{
    /// <summary>
    /// Order matters: the buy panel works by index, entry 0's level sets the hourly gold rate in
    /// UpdateGold, and the sum of all levels is the guild level.
    /// </summary>
    public List<Building> buildingsDB;
    /// <summary>
    /// Overwritten in Awake with the Button on each buildingsDB entry, so index i here matches
    /// buildingsDB[i]; ShowSettings toggles their enabled flag.
    /// </summary>
    public Button[] buildButtonsDB;

    [Header("UI")]
    public Text txt_coins;
    public Text txt_gems;
    public Material GrayscaleUI;
    public Text nameText, descText, updText;
    public Image iconImage;
    public Text butBuyText, butPriceText, butTimeText;
    public Toggle togVibr;
    public Toggle togStick;
    public Toggle togStickRun;
    public Toggle togAutosave;
    public GameObject Warning, ExitWindow, InviteWindow, InviteInd, LoadGameWarning, LoadGameNotFoundWarning, SaveGameCompleteWarning,
                        SetComunityScreen, LockScreen, InviteRateWindow, InviteRateInd;
    /// <summary>
    /// Idle gold stops growing after this many hours; at 50 gold per hour the cap is 8 × 50 = 400.
    /// </summary>
    int maxGoldTime = 8;
    /// <summary>
    /// Changed only by UpdateDefGamepad; Update picks its input branch from it.
    /// </summary>
    ScreenStates screenState;
    /// <summary>
    /// Each value except _default and the fallthrough has its own branch in Update; _default also
    /// closes every popup in UpdateDefGamepad.
    /// </summary>
    public enum ScreenStates { _default, ult, quests, invGP, invVK, changelog, settings, comun, help, exit}
    [Header("Gamepad")]
    public EventSystem ES;
    public GameObject def_building, def_dailyQuestClose, def_changelogClose, def_UltGo, def_invGP, def_invVK, def_helpClose, def_comunClose;
    public Scrollbar scroll_ult, buildingsScrollBG_X, buildingsScrollBG_Y;
    [Header("DailyXP")]
    public GameObject DailyXP_go;
    public Text[] days, bonuses;
    public Color dayNormal, dayToday, xpNormal, xpToday;
    [Header("GoldTime")]
    public Button btnGold;
    public Image imgGold;
    public Text txtGold;
    public GameObject goldGo;
    /// <summary>
    /// GoldPool fills this with inactive coin objects, and CoinsSpawn switches them on by index.
    /// </summary>
    List<GameObject> goldPool = new List<GameObject>();
    [Header("Sounds")]
    public AudioClip UI_effect;

    [Header("Other")]
    public GameObject InviteUltimate, UltimateButton, canvasGO;
    public Sprite butImageClosed, butImageOpened, butImageOpened_CanBuild, butImageOpened_Full;

    /// <summary>
    /// Set by ButtBuilding; ButBuy and the price checks act on selectedIndex.
    /// </summary>
    Building temp; int selectedIndex;

    public TutorialManager Tutor;

    public bool skipBase = false;

    void Awake()
    {
        // Assigned in Awake so that components running their own Start can already reach the
        // manager.
        Instance = this;
        // Stored language 0 selects en-US; any other value selects ru-RU.
        LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "en-US" : "ru-RU");

        // Starts false, so leaving the base triggers the autosave wait only after a purchase or a
        // gold collection sets it.
        needSaving = false;

        // UpdateTranslation has to run while its three panels can still be switched on, because it
        // finds Text components only on active objects.
        UpdateTranslation();

        // ButResetWarning uses ES directly, so the inspector must assign ES; UpdateDefGamepad
        // looks it up only when it is missing.
        ButResetWarning(false);
        // Runs the settings path once, which selects the settings gamepad state and disables the
        // building buttons; the panel itself is deactivated again a few lines below.
        ShowSettings(true); 
        ExitWindow.SetActive(false);
        InviteUltimate.SetActive(false);
        // Switching the canvas off and on makes every child run its OnDisable and OnEnable
        // handlers again.
        canvasGO.SetActive(false);
        canvasGO.SetActive(true);
        SettingsGO.SetActive(false);
        LockScreen.SetActive(false);

        UpdateMoneyText();
        UpdateBuildStates();
        // Cleared on entering the base.
        FileBasedPrefs.SetInt("NeedLoading", 0);

        // Reads buildingsDB[0].lvl, so it runs after UpdateBuildStates has called LoadBuilding on
        // each building.
        UpdateGold();

        // Dungeon run values kept in PlayerPrefs are reset to a fresh run each time the base
        // opens.
        PlayerPrefs.SetInt("curDeep", 1);
        PlayerPrefs.SetInt("newDungeon", 0);
        PlayerPrefs.SetInt("addClearedFloors", 0);
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            // Applied only to WebGL builds, before anything in this scene serializes.
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }

        // Built from buildingsDB so GamepadSelectBuilding and ShowSettings can reach each
        // building's Button by the same index.
        buildButtonsDB = new Button[buildingsDB.Count];
        for (int i = 0; i < buildingsDB.Count; i++)
        {
            buildButtonsDB[i] = buildingsDB[i].GetComponent<Button>();
        }

        // Destroy on the component removes only the DungeonNetworkManager script and leaves its
        // GameObject, unlike the LobbyManager GameObject destroyed in Start.
        if (DungeonNetworkManager.Instance)
            Destroy(DungeonNetworkManager.Instance);    

        Application.runInBackground = true;
    }

    public static BaseManager Instance;
    /// <summary>
    /// Set by purchases and gold collection; cleared by a failed local autosave or by the cloud
    /// check when no upload is needed. LoadNextScene waits on it.
    /// </summary>
    public bool needSaving;
    /// <summary>
    /// False through Awake and most of Start; while false, UI sounds stay silent and
    /// UpdateDefGamepad deactivates panels directly instead of calling PRUI_Controller.Hide.
    /// </summary>
    bool initialized;

    /// <summary>
    /// Runs as a coroutine but does all its work in the first frame and yields only once, at the
    /// end.
    /// </summary>
    IEnumerator Start()
    {
        CloseLoadWarning();
        // The Ultimate button shows only while the Ultimate pref is still 0.
        UltimateButton.SetActive(FileBasedPrefs.GetInt("Ultimate", 0) == 0);

        InviteRateWindow.SetActive(false);
        CloseUltimateInvite();

        SaveGameCompleteWarning.SetActive(false);

        // Writes guildLvl before the AutosaverCheck below reads it.
        CalculateGuildLvl();

        Autosave_Cloud();

        // Daily quests unlock only after more than 6 raids; until then the list is closed and the
        // quest badge's parent is hidden.
        if (FileBasedPrefs.GetInt("maxRaids", 0) > 6)
        {
            // radiantQuest_DAY holds the DayOfYear on which quests were last generated; a
            // different value means a new day, and ShowDailyQuests(true) generates and opens the
            // list.
            if (DateTime.Now.DayOfYear != FileBasedPrefs.GetInt("radiantQuest_DAY", 0))
            {
                ShowDailyQuests(true);
            }
            else
            {
                // Same day: a menu button is instantiated for each stored quest, and the list
                // opens on its own only if at least one quest can be claimed.
                bool ready = false;

                var quests = QuestManager.Instance.GetRadiantQuestsList();
                if(quests.Count > 0)
                {
                    foreach (var q in quests)
                    {
                        if (q.IsReady) ready = true;
                        Instantiate(QuestGO_Prefab, QuestsContainer).GetComponent<QuestBaseMenuButton>().Initialize(q);
                    }
                    // The badge shows the number of stored quests, e.g. 3.
                    NewQuestGo.GetComponentInChildren<Text>().text = (quests.Count).ToString();
                }
                else
                {
                    NewQuestGo.SetActive(false);
                }
                
                ShowDailyQuests(ready);
            }
        }
        else
        {
            ShowDailyQuests(false);
            NewQuestGo.transform.parent.gameObject.SetActive(false);
        }


        // Runs only while the key is missing: above guild level 10 it turns Autosave on and writes
        // the key, so the check never repeats; at 10 or below it checks again next visit.
        if(!FileBasedPrefs.HasKey("AutosaverCheck"))
        {
            if (FileBasedPrefs.GetInt("guildLvl", 0) > 10)
            {
                FileBasedPrefs.SetInt("AutosaverCheck", 1);
                FileBasedPrefs.SetInt("Autosave", 1);
            }
        }


        UpdateBuildStates();
        ButtBuilding(0);
        // Fields are joined with colons and not padded, so 9:05 is written as "9:5".
        FileBasedPrefs.SetString("lastSavedTime", DateTime.Now.Year + ":" + DateTime.Now.Month + ":" + DateTime.Now.Day + ":" + DateTime.Now.Hour + ":" + DateTime.Now.Minute);

        // From here on, sounds play and panels close through PRUI_Controller.Hide.
        initialized = true;

        if (LobbyManager.Instance)
            Destroy(LobbyManager.Instance.gameObject);

        // A Bolt session still running from the lobby or a dungeon is shut down while in the base.
        if (BoltNetwork.IsConnected || BoltNetwork.IsRunning)
            BoltNetwork.Shutdown();

        // Dungeon saves are removed on every return to the base.
        DungeonSaving.RemoveSaves();
        DungeonSaving.RemoveStaticSaves();

        yield return null;
    }

    /// <summary>
    /// Guild level is the sum of all building levels, e.g. levels 3, 2 and 0 give 5; it is stored
    /// as guildLvl.
    /// </summary>
    void CalculateGuildLvl()
    {
        int tempLvl = 0;
        foreach (var b in buildingsDB)
        {
            tempLvl += b.lvl;
        }
        FileBasedPrefs.SetInt("guildLvl", tempLvl);
    }

    /// <summary>
    /// Counts A presses on the Ultimate screen; only the second and later presses call
    /// GoToGooglePlayUltimate. Returning to _default resets it.
    /// </summary>
    int a_counter = 0;

    /// <summary>
    /// Int wrapper for UI events: 1 opens the help state; any other value returns to _default.
    /// </summary>
    public void _UpdDefGamepad(int i)
    {
        if(i == 1)
        {
            UpdateDefGamepad(ScreenStates.help);
        }
        else
        {
            UpdateDefGamepad(ScreenStates._default);
        }
    }
    /// <summary>
    /// The one place that changes screenState: it sets which UI element the EventSystem selects,
    /// and for _default it also closes every popup and panel. thisIsChangelog makes the changelog
    /// confirm through BC.Okay while closing.
    /// </summary>
    public void UpdateDefGamepad(ScreenStates screenState, bool thisIsChangelog = false)
    {
        // Lazy lookup so calls made before the inspector reference is set still work.
        if (!ES)
            ES = FindObjectOfType<EventSystem>();


        switch (screenState)
        {
            case ScreenStates.ult:
                // States with no default button clear the selection, and Update handles their A
                // and B presses directly.
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates.quests:
                ES.SetSelectedGameObject(def_dailyQuestClose);
                break;
            case ScreenStates.invGP:
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates.invVK:
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates.changelog:
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates.comun:
                ES.SetSelectedGameObject(def_comunClose);
                break;
            case ScreenStates.help:
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates.exit:
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates._default:
                // Back on the main screen the Ultimate A-press count starts over.
                a_counter = 0;
                ES.SetSelectedGameObject(def_building);
                Warning.SetActive(false);
                ExitWindow.SetActive(false);
                InviteWindow.SetActive(false);
                LoadGameWarning.SetActive(false);
                LoadGameNotFoundWarning.SetActive(false);
                SaveGameCompleteWarning.SetActive(false);
                // Before initialization panels are deactivated outright; afterwards
                // PRUI_Controller.Hide is used, and only if the panel is currently shown.
                if (!initialized)
                {
                    SetComunityScreen.SetActive(false);
                }
                else if (SetComunityScreen.gameObject.activeInHierarchy)
                {
                    SetComunityScreen.GetComponent<PRUI_Controller>().Hide();
                }

                LockScreen.SetActive(false);
                if (!initialized)
                {
                    QuestsListObject.gameObject.SetActive(false);
                }
                else if (QuestsListObject.gameObject.activeInHierarchy)
                {
                    QuestsListObject.GetComponent<PRUI_Controller>().Hide();
                }
                // Also re-enables the building buttons and the help button, which
                // ShowSettings(true) disabled.
                ShowSettings(false);


                // The help component is cached on first use and may stay null if none exists.
                if (help == null)
                    help = FindObjectOfType<Help>();
                if (help != null && help.TextBox.activeInHierarchy)
                {
                    help.HelpClose();
                }

                if (BC == null)
                    BC = BaseChangelog.Instance;
                // The changelog is confirmed only when the close comes from the changelog state;
                // other returns to _default leave it open.
                if (BC && BC.ChangelogOBJ.activeInHierarchy)
                {
                    if(thisIsChangelog)
                        BC.Okay();
                }

                break;
        }

        this.screenState = screenState;

        _ = SettingsManager.Instance.input_type;
    }

    private Help help;
    private BaseChangelog BC;

    /// <summary>
    /// Scrolled with the right stick in Update: changelog at 0.3 and building description at 1.0
    /// units per second at full stick.
    /// </summary>
    public Scrollbar Changelog, BuildDescr;

    /// <summary>
    /// Per-frame gamepad handling for the current screenState; most branches leave their screen by
    /// calling UpdateDefGamepad(_default).
    /// </summary>
    void Update()
    {
        switch (screenState)
        {
            case ScreenStates.ult:
                if (KeyBinding.GetButtonUp_B(false))
                {
                    InviteUltimate.GetComponent<PRUI_Controller>().Hide();
                    UpdateDefGamepad(ScreenStates._default);
                }

                if (KeyBinding.GetButtonUp_A())
                {
                    if (a_counter >= 1)
                        GoToGooglePlayUltimate();
                    else
                        a_counter++;
                }

                // The stick axis is in -1..1, so full deflection moves the scrollbar 0.5 per
                // second, two seconds from end to end.
                scroll_ult.value += Input.GetAxis("StickVertical") * 0.5f * Time.deltaTime;
                break;

            case ScreenStates.quests:
                if (KeyBinding.GetButtonUp_B(false))
                {
                    UpdateDefGamepad(ScreenStates._default);
                    // Leaves the switch right after closing, so a Y press in the same frame is not
                    // handled as well.
                    break;
                }
                // Y claims every ready quest; child i of QuestsContainer is taken to belong to
                // quest i, as CheckTodayQuestsToList binds them.
                if (KeyBinding.GetButtonUp_Y())
                {
                    var quests = FindObjectOfType<QuestManager>().GetRadiantQuestsList();
                    if (quests.Count > 0)
                    {
                        for (int i = 0; i < quests.Count; i++)
                        {
                            Debug.Log("list " + i + " is ready: " + quests[i].IsReady);
                            if (quests[i].IsReady)
                            {
                                QuestsContainer.GetChild(i).GetComponent<QuestBaseMenuButton>().GetReward(false);
                            }
                        }
                        // Closing and reopening rebuilds the list from the updated quests and puts
                        // screenState back to quests.
                        Instance.ShowDailyQuests(false);
                        Instance.ShowDailyQuests(true);
                    }
                }
                break;
            case ScreenStates.invGP:
                if (KeyBinding.GetButtonUp_B(false))
                {
                    UpdateDefGamepad(ScreenStates._default);
                }
                if (KeyBinding.GetButtonUp_A())
                {
                    InviteRateContinue();
                    UpdateDefGamepad(ScreenStates._default);
                }
                break;
            case ScreenStates.invVK:
                if (KeyBinding.GetButtonUp_B(false))
                {
                    UpdateDefGamepad(ScreenStates._default);
                }
                if (KeyBinding.GetButtonUp_A())
                {
                    InviteContinue();
                    UpdateDefGamepad(ScreenStates._default);
                }
                break;
            case ScreenStates.changelog:
                // A or B both close the changelog, passing true so it is confirmed.
                if (KeyBinding.GetButtonUp_B(false) || KeyBinding.GetButtonUp_A())
                {
                    UpdateDefGamepad(ScreenStates._default, true);
                }

                Changelog.value += Input.GetAxis("StickVertical") * 0.3f * Time.deltaTime;

                break;
            case ScreenStates.settings:
                // B first closes an open settings warning and only leaves settings when none is
                // showing; Y resets only with no warning open, and A confirms only while one is
                // open. The else-ifs allow one action per frame.
                if (KeyBinding.GetButtonUp_B(false))
                {
                    Debug.Log("Settings: close (warning active is " + SettingsManager.Instance.warningGo.activeInHierarchy + ")");
                    if (SettingsManager.Instance.warningGo.activeInHierarchy)
                    {
                        SettingsManager.Instance.WarningClose();
                    }
                    else
                    {
                        UpdateDefGamepad(ScreenStates._default);
                    }
                }
                else if (KeyBinding.GetButtonUp_Y() && !SettingsManager.Instance.warningGo.activeInHierarchy)
                {
                    Debug.Log("Settings: reset!");
                    SettingsManager.Instance.ResetAllSettings();
                }
                else if (KeyBinding.GetButtonUp_A() && SettingsManager.Instance.warningGo.activeInHierarchy)
                {
                    SettingsManager.Instance.WarningConfirm();
                }
                break;
            case ScreenStates.comun:
                if (KeyBinding.GetButtonUp_B(false))
                {
                    UpdateDefGamepad(ScreenStates._default);
                }
                if (KeyBinding.GetButtonUp_A())
                {
                    // Opens the community page chosen by language and grants the one-time gem
                    // reward.
                    ComunityConfirm(-1);
                    UpdateDefGamepad(ScreenStates._default);
                }
                break;
            case ScreenStates.help:
                if (KeyBinding.GetButtonUp_B(false) || KeyBinding.GetButtonUp_A())
                {
                    UpdateDefGamepad(ScreenStates._default);
                }
                break;
            case ScreenStates.exit:
                if (KeyBinding.GetButtonUp_B(false))
                {
                    ExitCancel();
                }
                if (KeyBinding.GetButtonUp_A())
                {
                    ExitButton();
                }

                break;
            case ScreenStates._default:
            default:
                // The next button is looked up by name each frame, and the press counts only while
                // that button is interactable.
                if (KeyBinding.GetButtonUp(10, true) && GameObject.Find("ButtonNext").GetComponent<Button>().interactable)
                {
                    ButNext();
                }
                // X buys only while the buy button is shown and interactable, the same state
                // ButtBuilding set for the selected building.
                if (KeyBinding.GetButtonUp_X() && butBuyText.transform.parent.gameObject.activeInHierarchy && butBuyText.transform.parent.gameObject.GetComponent<Button>().interactable)
                {
                    ButBuy();
                }
                if (KeyBinding.GetButtonUp_Y() && btnGold.interactable)
                {
                    GetCurGold();
                }
                if (KeyBinding.GetButtonUp(11, false))
                {
                    BaseChangelog.Instance.ShowChangelog();
                }

                // Escape opens the exit confirmation.
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    ButtonShowExitWarning();
                }

                // No speed factor here, so full stick scrolls the description by 1.0 per second.
                BuildDescr.value += Input.GetAxis("StickVertical") * Time.deltaTime;

                break;
        }
    }

    /// <summary>
    /// Turns a building button's local position into scrollbar values, e.g. localPosition.x = 45
    /// gives (45 + 455) × 0.001 = 0.5; results outside 0..1 are clamped in ScrollLerp. Then it
    /// selects the building.
    /// </summary>
    public void GamepadSelectBuilding(int index)
    {
        float xPos = (buildButtonsDB[index].transform.localPosition.x + 455) * 0.001f;
        float yPos = (buildButtonsDB[index].transform.localPosition.y + 503) * 0.001f;

        // A scroll still in progress is stopped, so two lerps never pull the scrollbars against
        // each other.
        if(tempCoroutine != null)
        {
            StopCoroutine(tempCoroutine);
        }
        tempCoroutine = StartCoroutine(ScrollLerp(xPos, yPos));

        ButtBuilding(index);
    }

    Coroutine tempCoroutine;

    /// <summary>
    /// Each frame covers 10 × deltaTime of the remaining distance on both axes (about 1/6 at 60
    /// fps) and stops once both are within 0.001 of the target.
    /// </summary>
    IEnumerator ScrollLerp(float xPos, float yPos)
    {
        xPos = Mathf.Clamp01(xPos);
        yPos = Mathf.Clamp01(yPos);

        while (Mathf.Abs(buildingsScrollBG_X.value - xPos) > 0.001f || Mathf.Abs(buildingsScrollBG_Y.value - yPos) > 0.001f)
        {
            buildingsScrollBG_X.value = Mathf.Lerp(buildingsScrollBG_X.value, xPos , 10.0f * Time.deltaTime);
            buildingsScrollBG_Y.value = Mathf.Lerp(buildingsScrollBG_Y.value, yPos , 10.0f * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        // Cleared so GamepadSelectBuilding won't try to stop a finished coroutine.
        tempCoroutine = null;
    }

    /// <summary>
    /// Values below 10 are printed plainly because the "{0:0,0}" pattern pads to two digits (5
    /// would show as "05"); 12345 shows as "12,345" with the current culture's separator.
    /// </summary>
    public void UpdateMoneyText()
    {
        txt_coins.text = FileBasedPrefs.GetInt("money", 0) < 10 ? FileBasedPrefs.GetInt("money", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("money", 0)) + "";
        txt_gems.text = FileBasedPrefs.GetInt("gems", 0) < 10 ? FileBasedPrefs.GetInt("gems", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0)) + "";

        // Money achievements unlock at 25 000, 50 000, 200 000 and 1 000 000 coins, and only while
        // the Steam API is initialized.
        if(SteamManager.Initialized)
        {
            if (FileBasedPrefs.GetInt("money", 0) > 25000) SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQIQ");
            if (FileBasedPrefs.GetInt("money", 0) > 50000) SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQIg");
            if (FileBasedPrefs.GetInt("money", 0) > 200000) SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQIw");
            if (FileBasedPrefs.GetInt("money", 0) > 1000000) SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQJA");
        }
    }

    /// <summary>
    /// Besides opening the invite, it records that the Ultimate offer was seen, plus a third flag
    /// when Temp_Nov2017_discount.CheckDiscountsWeek() returns true.
    /// </summary>
    public void ShowUltimateInvite()
    {
        InviteUltimate.SetActive(true);
        FileBasedPrefs.SetInt("CheckUltimate", 1);
        FileBasedPrefs.SetInt("CheckUltimate_disc", 1);
        if (Temp_Nov2017_discount.CheckDiscountsWeek())
        {
            FileBasedPrefs.SetInt("CheckUltimate_disc_DEC2020", 1);
        }
        UpdateDefGamepad(ScreenStates.ult);
    }

    public void CloseUltimateInvite()
    {
        InviteUltimate.GetComponent<PRUI_Controller>().Hide();
    }

    public void GoToGooglePlayUltimate()
    {
    }

    /// <summary>
    /// Writes the save after half a second of unscaled time, so the delay also holds while
    /// timeScale is 0.
    /// </summary>
    IEnumerator SavingDelay()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        ((SavingData)Resources.Load("Save")).CreateSave();
    }

    /// <summary>
    /// Day 0 never matches a DayOfYear (1 to 366), so the next check treats today as a new day and
    /// regenerates the quests.
    /// </summary>
    public void Debug_RemoveAllQuests()
    {
        FileBasedPrefs.SetInt("radiantQuest_DAY", 0);
        CheckTodayQuestsToList();
    }
    /// <summary>
    /// Moves the stored quest day and the streak forward by one, then forces the streak one above
    /// the new value, e.g. stored 2 becomes 3 and 4 is passed in.
    /// </summary>
    public void Debug_GenerateQuestsForNextDay()
    {
        FileBasedPrefs.SetInt("radiantQuest_DAY", FileBasedPrefs.GetInt("radiantQuest_DAY", 0) + 1);
        FileBasedPrefs.SetInt("consecutive", FileBasedPrefs.GetInt("consecutive", 0) + 1);
        CheckTodayQuestsToList(FileBasedPrefs.GetInt("consecutive", 0) + 1);
    }


    /// <summary>
    /// Sets each unfinished quest's progress to its target; with all false it stops after the first
    /// quest and returns before the list is refreshed.
    /// </summary>
    public void CompleteQuests(bool all)
    {
        List<Quest> quests = new List<Quest>();

        var qm = FindObjectOfType<QuestManager>();

        quests = qm.GetRadiantQuestsList();

        foreach (var q in quests)
        {
            if (!q.IsReady)
            {
                q.SetValue(q.conditionValue);
                if (!all) return;
            }
        }

        CheckTodayQuestsToList();
    }

    /// <summary>
    /// -1 resets the stored quest day to 0; any other value moves it back one day, so a stored day
    /// equal to today's DayOfYear no longer matches and the next check regenerates.
    /// </summary>
    public void GenerateNewQuests(int today)
    {
        this.today = today;

        if (today == -1)
        {
            FileBasedPrefs.SetInt("radiantQuest_DAY", 0);
            return;
        }
        else
        {
            FileBasedPrefs.SetInt("radiantQuest_DAY", FileBasedPrefs.GetInt("radiantQuest_DAY", 0) - 1);
        }
    }

    public void CheckTodayQuestsToList() { CheckTodayQuestsToList(-1); }
    /// <summary>
    /// Works out the streak, regenerates three quests when the stored quest day is not today, then
    /// binds quests to QuestsContainer's children and picks gamepad navigation targets.
    /// forcedConsecutiveDays other than -1 replaces the streak taken from prefs.
    /// </summary>
    public void CheckTodayQuestsToList(int forcedConsecutiveDays = -1)
    {
        List<Quest> quests = new List<Quest>();

        var qm = FindObjectOfType<QuestManager>();


        int consecutive = 1;
        if (forcedConsecutiveDays == -1)
        {
            // Quests completed yesterday raise the streak, e.g. completed on day 100, today 101,
            // stored streak 3 gives 4; completed today keeps it; any other gap zeroes both prefs,
            // and the local streak stays 1.
            if (FileBasedPrefs.GetInt("radiantQuest_DAY_COMPLETED", 0) + 1 == (DateTime.Now.DayOfYear))
            {
                consecutive = FileBasedPrefs.GetInt("consecutive", 0) + 1;
            }
            else if (FileBasedPrefs.GetInt("radiantQuest_DAY_COMPLETED", 0) == (DateTime.Now.DayOfYear))
            {
                consecutive = FileBasedPrefs.GetInt("consecutive", 0);
            }
            else
            {
                FileBasedPrefs.SetInt("consecutive", 0);
                FileBasedPrefs.SetInt("radiantQuest_DAY_COMPLETED", 0);
            }
        }
        else
        {
            consecutive = forcedConsecutiveDays;
        }

        EverydayQuestsText.text = LanguageManager.Instance.GetTextValue("questEverydayQuests");
        EverydayQuestDayText.text = LanguageManager.Instance.GetTextValue("daily_dayCAPS") + " " + consecutive;
        // Streak day 4 fills 0.4 of the bar; from day 10 on the Image keeps it full, since
        // fillAmount is held between 0 and 1.
        QuestDailyProgress.fillAmount = consecutive / 10f;


        UnityEngine.UI.Navigation navigation;

        // New day: quests that were ready but unclaimed pay their gems first, then every old quest
        // is deleted.
        if (DateTime.Now.DayOfYear != FileBasedPrefs.GetInt("radiantQuest_DAY", 0))//Initilize new quests
        {
            string ID = "";

            if(qm.GetRadiantQuestsList().Count > 0)
            {
                foreach (var i in qm.GetRadiantQuestsList())
                {
                    if (i.IsReady)
                    {
                        // Turned off so GemsSpawn does not call this method again while it is
                        // running.
                        CheckQuestsOnGemsSpawn = false;
                        GemsSpawn(QuestGO_Prefab.GetComponent<QuestBaseMenuButton>().FloatGemPREFAB, QuestsContainer.position, i.rewardValue);
                    }

                    i.DeleteQuest();
                    CheckQuestsOnGemsSpawn = true;
                }
            }

            // Draws until three quests are kept, with difficulty streak - 1 held to 0..9; a draw
            // matching an existing QType and conditionString is rejected and i-- repeats that
            // slot. IDs are joined with "*", e.g. "a*b*c".
            for (int i = 0; i < 3; i++)
            {
                Quest quest = qm.GenerateQuest(Mathf.Clamp(consecutive - 1, 0, 9));
                if (!quests.Any(qst => qst.QType == quest.QType && qst.conditionString == quest.conditionString)) //- если не повторяет существующие
                {
                    quests.Add(quest);

                    FileBasedPrefs.SetString("questInList" + i, quest.questID);
                    ID += quest.questID + (i != 2 ? "*" : ""); //если последний -- без разделителя
                }
                else
                {
                    i--;
                }
            }
            // Storing today makes later calls on this day take the else branch and reuse the
            // stored quests.
            FileBasedPrefs.SetInt("radiantQuest_DAY", DateTime.Now.DayOfYear);
            FileBasedPrefs.SetString("radiantToday", ID);

            FileBasedPrefs.SetInt("todayCompleted", 0);
        }
        else //Initialize from Quests
        {
            // "**" is what three empty IDs joined by the separators give, so it counts as having
            // no quests.
            if (FileBasedPrefs.GetString("radiantToday", "") != "" && FileBasedPrefs.GetString("radiantToday", "") != "**")
            {
                quests = qm.GetRadiantQuestsList();
            }
        }


        // Only the first three children are kept; any added beyond them, such as the buttons Start
        // creates for stored quests, are destroyed.
        if (QuestsContainer.childCount > 3)
        {
            for (int i = QuestsContainer.childCount - 1; i >= 3; i--)
            {
                Destroy(QuestsContainer.GetChild(i).gameObject);
            }
        }
            

        if (quests.Count > 0)
        {
            for (int i = 0; i < quests.Count; i++)
            {
                if(i < quests.Count)
                {
                    QuestsContainer.GetChild(i).gameObject.SetActive(true);
                    QuestsContainer.GetChild(i).GetComponent<QuestBaseMenuButton>().Initialize(quests[i]);
                    // Navigation targets are worked out only for ready quests after the first:
                    // down goes to the next ready quest among the following two, otherwise to the
                    // close button.
                    if(i > 0)
                        if (quests[i].IsReady)
                        {
                            navigation = QuestsContainer.GetChild(i).GetComponentInChildren<Button>().navigation;

                            if (i+1 < quests.Count && quests[i + 1].IsReady) navigation.selectOnDown = QuestsContainer.GetChild(i + 1).GetComponentInChildren<Button>();
                            else
                            {
                                if (i + 2 < quests.Count && quests[i + 2].IsReady) navigation.selectOnDown = QuestsContainer.GetChild(i + 2).GetComponentInChildren<Button>();
                                else
                                { navigation.selectOnDown = def_dailyQuestClose.GetComponent<Button>(); }
                            }
                        }
                }
                else
                {
                    QuestsContainer.GetChild(i).gameObject.SetActive(false);
                }
            }

            // The close button's up target is the last ready quest among the first three, or none.
            navigation = def_dailyQuestClose.GetComponent<Button>().navigation;
            if (quests.Count >= 3 && quests[2].IsReady) navigation.selectOnUp = QuestsContainer.GetChild(2).GetComponentInChildren<Button>();
            else if (quests.Count >= 2 && quests[1].IsReady) navigation.selectOnUp = QuestsContainer.GetChild(1).GetComponentInChildren<Button>();
            else if (quests.Count >= 1 && quests[0].IsReady) navigation.selectOnUp = QuestsContainer.GetChild(0).GetComponentInChildren<Button>();
            else navigation.selectOnUp = null;

            // With no quests, the badge is hidden and the completed marker shows instead.
            NewQuestGo.GetComponentInChildren<Text>().text = (quests.Count).ToString();
            CompleteGo.SetActive(false);
        }
        else
        {
            NewQuestGo.SetActive(false);
            CompleteGo.SetActive(true);
            navigation = def_dailyQuestClose.GetComponent<Button>().navigation;
            navigation.selectOnUp = null;
        }
    }

    [Header("DailyQuests")]
    public GameObject QuestGO_Prefab;
    public Transform QuestsContainer;
    public Transform QuestsListObject;
    public Text EverydayQuestsText, EverydayQuestDayText;
    public GameObject NewQuestGo, CompleteGo;
    public Image QuestDailyProgress;
    /// <summary>
    /// Holds the last value passed to GenerateNewQuests.
    /// </summary>
    public int today;

    /// <summary>
    /// Showing refreshes the list before switching the gamepad state and activating it; hiding goes
    /// through PRUI_Controller.Hide only when the list is visible, then returns to _default.
    /// </summary>
    public void ShowDailyQuests(bool show)
    {
        if(show)
        {
            CheckTodayQuestsToList();
            UpdateDefGamepad(ScreenStates.quests);
            QuestsListObject.gameObject.SetActive(show);
        }
        else
        {
            if (QuestsListObject.gameObject.activeInHierarchy)
            {
                QuestsListObject.GetComponent<PRUI_Controller>().Hide();
            }
            UpdateDefGamepad(ScreenStates._default);
        }

        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }
    }

    public void ShowDailyQuestsWithoutChangeState_true() { ShowDailyQuestsWithoutChangeState(true); }
    /// <summary>
    /// Same show and hide of the list but leaves screenState and the gamepad selection as they are;
    /// hiding deactivates directly.
    /// </summary>
    public void ShowDailyQuestsWithoutChangeState(bool show)
    {
        if (show)
        {
            CheckTodayQuestsToList();
        }

        QuestsListObject.gameObject.SetActive(show);
    }

    /// <summary>
    /// False only while CheckTodayQuestsToList pays out old rewards, which stops GemsSpawn from
    /// calling it back.
    /// </summary>
    bool CheckQuestsOnGemsSpawn = true;
    /// <summary>
    /// Starts the gem animation and then, unless suppressed, refreshes the quest list so claimed
    /// quests show their new state.
    /// </summary>
    public void GemsSpawn(GameObject go, Vector2 position, int times)
    {
        StartCoroutine(GemsSpawnCoroutine(go, position, times));

        if (CheckQuestsOnGemsSpawn)
            CheckTodayQuestsToList();
    }

    /// <summary>
    /// Creates one gem object every 0.05 s of unscaled time, so 5 gems take 0.25 s; the same random
    /// offset in -60..59 goes on both axes, scattering them along a diagonal.
    /// </summary>
    IEnumerator GemsSpawnCoroutine(GameObject go, Vector2 position, int times)
    {
        Transform tempCanvas = canvasGO.transform;

        while (times > 0)
        {
            var _go = Instantiate(go, tempCanvas);


            _go.transform.position = position + Vector2.one * UnityEngine.Random.Range(-60, 60);
            _go.GetComponent<BaseCoinsUpper>().active = true;
            _go.GetComponent<BaseCoinsUpper>().Initialize();

            times--;
            yield return new WaitForSecondsRealtime(0.05f);
        }
    }

    /// <summary>
    /// 0 means the invite was never answered; InviteCancel stores 1, and ComunityConfirm stores -1
    /// after paying the reward.
    /// </summary>
    bool CheckInvite()
    {
        return FileBasedPrefs.GetInt("invite", 0) == 0;
    }
    /// <summary>
    /// Same rule for the rate invite: 0 unanswered, 1 declined, -1 confirmed.
    /// </summary>
    bool CheckRateInvite()
    {
        return FileBasedPrefs.GetInt("rate", 0) == 0;
    }

    void ShowInvite(bool value)
    {
        InviteWindow.SetActive(value);
        if (value == true)
        {
            UpdateDefGamepad(ScreenStates.invVK);
        }
    }
    void ShowRateInvite(bool value)
    {
        InviteRateWindow.SetActive(value);
        if (value == true)
        {
            UpdateDefGamepad(ScreenStates.invGP);
        }
    }

    /// <summary>
    /// Storing 1 keeps Comunity from showing the invite again, yet ComunityConfirm will still pay
    /// the reward because 1 is not -1.
    /// </summary>
    public void InviteCancel()
    {
        FileBasedPrefs.SetInt("invite", 1);
        InviteWindow.SetActive(false);
        UpdateDefGamepad(ScreenStates._default);
    }
    public void InviteRateCancel()
    {
        FileBasedPrefs.SetInt("rate", 1);
        InviteRateWindow.SetActive(false);
        UpdateDefGamepad(ScreenStates._default);
    }

    public void InviteContinue()
    {
        ComunityConfirm(-1);
        UpdateDefGamepad(ScreenStates._default);
    }
    public void InviteRateContinue()
    {
        SupportConfirm();
        UpdateDefGamepad(ScreenStates._default);
    }

    /// <summary>
    /// Counts CloudSave calls; CloseLoadWarning resets it to 0.
    /// </summary>
    int mainCloudCounter;

    /// <summary>
    /// Runs only while set_autosaveLocal is 1 (default 1). A missing read permission makes it
    /// request permission and return without saving, so the next call tries again.
    /// </summary>
    void Autosave_Local()
    {
        Debug.Log("set_autosaveLocal: " + PlayerPrefs.GetInt("set_autosaveLocal", 1));
        if (PlayerPrefs.GetInt("set_autosaveLocal", 1) == 1)
        {
            if (!UnityEngine.Android.Permission.HasUserAuthorizedPermission(UnityEngine.Android.Permission.ExternalStorageRead))
            {
                UnityEngine.Android.Permission.RequestUserPermission(UnityEngine.Android.Permission.ExternalStorageRead);
                return;
            }

            FileBasedPrefs.ManualySave();
            //Проверка на то, что уровень гильдии уже в сохранении -- во имя сохранения прогресса даже при переустановке

            try
            {
                // The save file is rewritten only when none exists or the current guild level is
                // at least the saved one, e.g. a save at level 20 is kept when the game is at 18.
                var SD = SavingData.GetDATA;

                int tempLvl = 0;
                foreach (var b in buildingsDB) tempLvl += b.lvl;
                Debug.Log("Current lvl: " + tempLvl + ", old lvl: " + SD?.guildLvl);
                if (SD == null || tempLvl >= SD.guildLvl)
                {
                    if (!UnityEngine.Android.Permission.HasUserAuthorizedPermission(UnityEngine.Android.Permission.ExternalStorageWrite))
                    {
                        UnityEngine.Android.Permission.RequestUserPermission(UnityEngine.Android.Permission.ExternalStorageWrite);
                        return;
                    }

                    ((SavingData)Resources.Load("Save")).CreateSave();
                }
            }
            catch (Exception e)
            {
                // Any failure switches local autosave off and clears needSaving, which also ends
                // the wait loop in LoadNextScene.
                PlayerPrefs.SetInt("set_autosaveLocal", 0);
                Debug.LogException(e);
                needSaving = false;
            }
        }
    }

    /// <summary>
    /// Starts the cloud comparison only while set_autosaveCloud is 1 (default 1).
    /// </summary>
    void Autosave_Cloud() { if (PlayerPrefs.GetInt("set_autosaveCloud", 1) == 1) StartCoroutine(AutoSaveCloud_Coroutine()); }

    /// <summary>
    /// Runs only above guild level 8. It waits up to 10 s of game time for PlayFab login, giving up
    /// on a crash or timeout, then fetches the cloud save and compares it with local progress.
    /// </summary>
    IEnumerator AutoSaveCloud_Coroutine()
    {
        int lvl = 0;
        foreach (Building b in buildingsDB)
            lvl += b.lvl;

        Debug.Log("try get data from cloud");

        if (lvl > 8)
        {
            float waiting = Time.time;
            while (!PlayFabLogin.Instance.login_success)
            {
                if (PlayFabLogin.Instance.crash || Time.time - waiting > 10)
                {
                    Debug.LogWarning("try get data from cloud : CRASH");
                    yield break;
                }

                yield return new WaitForSecondsRealtime(0.05f);
            }


            PlayFabLogin.Instance.GetDataFromCloud_ToString();

            // Polls every 0.05 s with no time limit until some cloud data string arrives.
            while(string.IsNullOrEmpty(PlayFabLogin.Instance.GameData))
            {
                yield return new WaitForSecondsRealtime(0.05f);
            }

            if (!string.IsNullOrWhiteSpace(PlayFabLogin.Instance.GameData) && PlayFabLogin.Instance.GameData != "null")
            {
                SavingDataClass sd = SavingDataClass.LoadFromCloud(PlayFabLogin.Instance.GameData);
                Debug.Log("Data getted successfull - sd.lvl: " + sd.guildLvl + ", curLvl: " + (lvl)); 
                if (!sd.manualEdited)
                {
                    // Local data is uploaded when it is further ahead, e.g. cloud 15 against local
                    // 17, or both at 17 with different gold; the coroutine then ends with
                    // needSaving left for LoadNextScene to wait on.
                    if (sd.guildLvl < lvl || (sd.guildLvl == lvl && sd.gold != FileBasedPrefs.GetInt("money", 0)))
                    {
                        PlayFabLogin.Instance.SetSavingData_Silent(((SavingData)Resources.Load("Save")).GameDataToString());
                        yield break;
                    }
                }
                // A cloud save that is ahead, equal, or manually edited needs no upload, so
                // needSaving is cleared.
                needSaving = false;
            }
            else
            {
                // An empty or "null" cloud record is replaced with the local data.
                PlayFabLogin.Instance.SetSavingData_Silent(((SavingData)Resources.Load("Save")).GameDataToString());
            }
        }
    }

    /// <summary>
    /// Flushes prefs, writes the save file and shows where it went; on failure the same window
    /// shows the exception text. The window's button is enabled in both cases.
    /// </summary>
    public void LocalSave()
    {
        FileBasedPrefs.ManualySave();
        try
        {
            ((SavingData)Resources.Load("Save")).CreateSave();
            SaveGameCompleteWarning.SetActive(true);
            SaveGameCompleteWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_SaveComplete")
                                                                                        + "\n(" + Application.dataPath + @"/PocketRogues Saves/PRogues.prs)";
        }
        catch (Exception e)
        {
            SaveGameCompleteWarning.SetActive(true);
            SaveGameCompleteWarning.gameObject.GetComponentInChildren<Text>().text = e.ToString();
            Debug.LogException(e);
        }

        SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = true;
    }

    bool cloud;
    /// <summary>
    /// Marks the load as local, then shows a confirmation with the save's date, minutes padded so 7
    /// shows as "07", and its guild level. A missing save throws and opens the not-found window.
    /// </summary>
    public void LocalLoad()
    {
        cloud = false;
        // Without read permission it only requests it; the user has to press load again.
        if (!UnityEngine.Android.Permission.HasUserAuthorizedPermission(UnityEngine.Android.Permission.ExternalStorageRead))
        {
            UnityEngine.Android.Permission.RequestUserPermission(UnityEngine.Android.Permission.ExternalStorageRead);
            return;
        }

        try
        {
            var sd = SavingData.GetDATA;
            LoadGameWarning.SetActive(true);
            LoadGameWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning1") + " " +
                                                      sd.date_day + @"/" + sd.date_month + @"/" + sd.date_year + " " + sd.date_hour + ":" +
                                                      (sd.date_minute < 10 ? "0" + sd.date_minute : sd.date_minute.ToString()) + 
                                                      "\n (" + LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning2") + ": " + sd.guildLvl + ")?\n" +
                                                      LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning3");

            foreach (var i in LoadGameWarning.GetComponentsInChildren<Button>())
                i.interactable = true;
        }
        catch (Exception e)
        {
            LoadGameNotFoundWarning.SetActive(true);
            Debug.LogException(e);
        }
    }
    /// <summary>
    /// Flushes prefs and uploads the serialized save, provided a PlayFabLogin instance exists.
    /// </summary>
    public void CloudSave()
    {
        mainCloudCounter++;
        FileBasedPrefs.ManualySave();
        if (PlayFabLogin.Instance)
        {
            PlayFabLogin.Instance.SetSavingData(((SavingData)Resources.Load("Save")).GameDataToString());
        }
    }
    /// <summary>
    /// Marks the load as coming from the cloud before asking PlayFab for the save.
    /// </summary>
    public void CloudLoad()
    {
        cloud = true;
        if (PlayFabLogin.Instance)
        {
            PlayFabLogin.Instance.GetSavingData(false);
        }
    }

    /// <summary>
    /// Hides all three save/load windows and resets the cloud save counter.
    /// </summary>
    public void CloseLoadWarning()
    {
        LoadGameNotFoundWarning.SetActive(false);
        LoadGameWarning.SetActive(false);
        SaveGameCompleteWarning.SetActive(false);
        mainCloudCounter = 0;
    }

    /// <summary>
    /// Applies the loaded save and reloads mainMenu; if that throws, the lock screen and warning
    /// are hidden and the not-found message is shown.
    /// </summary>
    public void LoadComplete()
    {
        try
        {
            ((SavingData)Resources.Load("Save")).LoadData();

            Fading.LoadScene("mainMenu", true, false, true);
        }
        catch (Exception e)
        {
            LockScreen.SetActive(false);
            LoadGameWarning.SetActive(false);
            LoadGameNotFoundWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_LoadNotFound");
            LoadGameNotFoundWarning.SetActive(true);
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Tracks the daily XP streak by day of month and month; a missing stored day defaults to
    /// today, so a first call sees a gap of 0.
    /// </summary>
    void CheckEveryday()
    {
        // A stored date that differs from today clears the claimed-today flag.
        if (DateTime.Now.Day != FileBasedPrefs.GetInt("dailyXP_day", DateTime.Now.Day) || DateTime.Now.Month != FileBasedPrefs.GetInt("dailyXP_month", DateTime.Now.Month))
        {
            FileBasedPrefs.SetInt("dailyXP_today", 0);
        }

        if (DateTime.Now.Day != 1)
        {
            // A gap of one day raises the streak, held to 1..5, so 5 + 1 stays 5.
            if (DateTime.Now.Day - FileBasedPrefs.GetInt("dailyXP_day", DateTime.Now.Day) == 1)
            {
                FileBasedPrefs.SetInt("dailyXP_day", DateTime.Now.Day);
                FileBasedPrefs.SetInt("dailyXP_month", DateTime.Now.Month);
                DailyXP_go.SetActive(true);
                FileBasedPrefs.SetInt("dailyXP_today", 1);
                FileBasedPrefs.SetInt("dailyXP", Mathf.Clamp(FileBasedPrefs.GetInt("dailyXP", 0) + 1, 1, 5));
            }
            else if (DateTime.Now.Day - FileBasedPrefs.GetInt("dailyXP_day", DateTime.Now.Day) == 0 && FileBasedPrefs.GetInt("dailyXP_today", 0) == 0)
            {
                FileBasedPrefs.SetInt("dailyXP_day", DateTime.Now.Day);
                FileBasedPrefs.SetInt("dailyXP_month", DateTime.Now.Month);
                DailyXP_go.SetActive(true);
                FileBasedPrefs.SetInt("dailyXP_today", 1);
            }
            else if (DateTime.Now.Day - FileBasedPrefs.GetInt("dailyXP_day", DateTime.Now.Day) > 1)
            {
                FileBasedPrefs.SetInt("dailyXP_day", DateTime.Now.Day);
                FileBasedPrefs.SetInt("dailyXP_month", DateTime.Now.Month);
                DailyXP_go.SetActive(true);
                FileBasedPrefs.SetInt("dailyXP_today", 1);
                FileBasedPrefs.SetInt("dailyXP", 1);
            }
        }
        else
        {
            // On the 1st the streak continues only if the stored day was the last day of the
            // stored month by maxInMonth; otherwise it restarts at 1.
            if (FileBasedPrefs.GetInt("dailyXP_day", DateTime.Now.Day) == maxInMonth(FileBasedPrefs.GetInt("dailyXP_month", DateTime.Now.Month)))
            {
                FileBasedPrefs.SetInt("dailyXP_day", DateTime.Now.Day);
                FileBasedPrefs.SetInt("dailyXP_month", DateTime.Now.Month);
                DailyXP_go.SetActive(true);
                FileBasedPrefs.SetInt("dailyXP_today", 1);
                FileBasedPrefs.SetInt("dailyXP", Mathf.Clamp(FileBasedPrefs.GetInt("dailyXP", 0) + 1, 1, 5));
            }
            else
            {
                FileBasedPrefs.SetInt("dailyXP_day", DateTime.Now.Day);
                FileBasedPrefs.SetInt("dailyXP_month", DateTime.Now.Month);
                DailyXP_go.SetActive(true);
                FileBasedPrefs.SetInt("dailyXP_today", 1);
                FileBasedPrefs.SetInt("dailyXP", 1);
            }
        }
    }
    /// <summary>
    /// Highlights entry dailyXP - 1 as today at 1.5× scale, e.g. dailyXP 3 highlights index 2 with
    /// ×150%; every other entry shows its plain day number.
    /// </summary>
    void DrawDailyToday()
    {
        for (int i = 0; i < days.Length; i++)
        {
            if (i == FileBasedPrefs.GetInt("dailyXP", 0) - 1)
            {
                days[i].color = dayToday;
                days[i].text = LanguageManager.Instance.GetTextValue("daily_today");
                days[i].transform.localScale = Vector3.one * 1.5f;

                bonuses[i].color = xpToday;
                bonuses[i].text = "×" + XP_Bonus(i + 1) + "%";
                bonuses[i].transform.localScale = Vector3.one * 1.5f;
            }
            else
            {
                days[i].color = dayNormal;
                days[i].text = LanguageManager.Instance.GetTextValue("daily_day") + " " + (i + 1);
                days[i].transform.localScale = Vector3.one;

                bonuses[i].color = xpNormal;
                bonuses[i].text = "×" + XP_Bonus(i + 1) + "%";
                bonuses[i].transform.localScale = Vector3.one;
            }
        }

        UpdateTranslation();
    }

    /// <summary>
    /// Day 2 gives 120, 3 gives 150, 4 gives 170 and 5 gives 200; day 1 and any other value give
    /// 100.
    /// </summary>
    int XP_Bonus(int i)
    {
        switch (i)
        {
            case 2:
                return 120;
            case 3:
                return 150;
            case 4:
                return 170;
            case 5:
                return 200;
            default:
                return 100;
        }
    }

    public void DailyClose()
    {
        DailyXP_go.SetActive(false);
    }

    int perHGold, curGold;

    /// <summary>
    /// Hourly rate comes from building 0's level 1..10; other levels keep the previous rate.
    /// Example: level 3 earns 200 per hour, 3 hours since collection gives 600, and the bar fills
    /// 600 / (8 × 200) = 0.375.
    /// </summary>
    void UpdateGold()                       //Золото с гильдии
    {
        switch (buildingsDB[0].lvl)
        {
            case 1: perHGold = 50; break;
            case 2: perHGold = 100; break;
            case 3: perHGold = 200; break;
            case 4: perHGold = 300; break;
            case 5: perHGold = 400; break;
            case 6: perHGold = 500; break;
            case 7: perHGold = 600; break;
            case 8: perHGold = 700; break;
            case 9: perHGold = 800; break;
            case 10: perHGold = 1000; break;
        }

        int temp = 0;

        // The timestamp keys default to 0 before the first collection, so the year differs and the
        // full cap is paid.
        if (needCount(PlayerPrefs.GetInt("hour"), PlayerPrefs.GetInt("day"), PlayerPrefs.GetInt("month"), PlayerPrefs.GetInt("year"), out temp))
        {
            if (temp > 0)
            {
                curGold = temp * perHGold;
            }
            else
            {
                curGold = 0;
            }
        }
        else
        {
            // needCount false means more than maxGoldTime hours have passed, or the gap can't be
            // measured, so the cap is paid.
            curGold = maxGoldTime * perHGold;
        }


        txtGold.text = (curGold > 0 ? "+" : "") + curGold.ToString();
        imgGold.fillAmount = curGold / (float)(maxGoldTime * perHGold);
        btnGold.interactable = curGold > 0 ? true : false;

        btnGold.GetComponent<Animator>().SetBool("Ready", btnGold.interactable);

        // Coin objects are prepared only when there is gold to collect.
        if(btnGold.interactable )
            GoldPool();
    }

    /// <summary>
    /// Spawns one coin per half-hour of gold, e.g. 600 / (200 / 2) = 6 coins, each given a value of
    /// 100 in GoldPool. The timestamp is reset to the current hour, dropping the minutes, and
    /// needSaving is set.
    /// </summary>
    public void GetCurGold()
    {
        StartCoroutine(CoinsSpawn(curGold / (perHGold/2)));
        curGold = 0;
        UpdateMoneyText();
        txtGold.text = (curGold > 0 ? "+" : "") + curGold.ToString();
        imgGold.fillAmount = (curGold / (maxGoldTime * perHGold));
        btnGold.interactable = false;

        PlayerPrefs.SetInt("year", DateTime.Now.Year);
        PlayerPrefs.SetInt("month", DateTime.Now.Month);
        PlayerPrefs.SetInt("day", DateTime.Now.Day);
        PlayerPrefs.SetInt("hour", DateTime.Now.Hour);

        btnGold.GetComponent<Animator>().SetBool("Ready", btnGold.interactable);

        needSaving = true;
    }

    /// <summary>
    /// Creates curGold / (perHGold / 2) inactive coins around coinsMainPosition, e.g. 1600 / 100 =
    /// 16, with the same random offset in -30..29 on both axes.
    /// </summary>
    void GoldPool()
    {
        Transform tempCanvas = canvasGO.transform;
        int a = perHGold / 2;

        for (int i = 0; i < (curGold / a); i++)
        {
            goldPool.Add(Instantiate(goldGo));
            goldPool[goldPool.Count - 1].transform.SetParent(tempCanvas);

            goldPool[goldPool.Count - 1].transform.localPosition = coinsMainPosition + Vector2.one * UnityEngine.Random.Range(-30, 30);
            goldPool[goldPool.Count - 1].GetComponent<BaseCoinsUpper>().value = a;
            goldPool[goldPool.Count - 1].SetActive(false);
        }
    }



    public Vector2 coinsMainPosition;

    /// <summary>
    /// Activates coins from index times - 1 down to 0, one every 0.05 s of unscaled time; half a
    /// second later every building reloads.
    /// </summary>
    IEnumerator CoinsSpawn(int times)
    {
        while (times > 0)
        {
            goldPool[times - 1].SetActive(true);
            goldPool[times - 1].GetComponent<BaseCoinsUpper>().active = true;
            goldPool[times - 1].GetComponent<BaseCoinsUpper>().Initialize();
            times--;
            yield return new WaitForSecondsRealtime(0.05f);
        }

        Invoke("InvokeUpdatebuildings", 0.5f);

    }

    void InvokeUpdatebuildings()
    {
        foreach (var b in buildingsDB)
            b.LoadBuilding();
    }

    /// <summary>
    /// Days per month with February fixed at 28; values outside 1..12 give 30.
    /// </summary>
    int maxInMonth(int month)
    {
        switch (month)
        {
            case 1: return 31;
            case 2: return 28;
            case 3: return 31;
            case 4: return 30;
            case 5: return 31;
            case 6: return 30;
            case 7: return 31;
            case 8: return 31;
            case 9: return 30;
            case 10: return 31;
            case 11: return 30;
            case 12: return 31;
            default: return 30;
        }
    }
    /// <summary>
    /// Проверяет, нужно ли доначислить золото
    /// </summary>
    bool needCount(int hour, int day, int month, int year, out int offset)
    {
        // Returns true with offset set to the hours since the last collection while that is under
        // maxGoldTime; false tells UpdateGold to pay the full cap. A different year always gives
        // false.
        offset = 0;
        if (year != DateTime.Now.Year)
            return false;
        else
        {
            if (DateTime.Now.Month - month == 0)
            {
                if (DateTime.Now.Day - day == 0)
                {
                    // Same day: collected at 9, now 14 gives offset 5; now 17 gives 8, which
                    // reaches the cap, so false.
                    if (DateTime.Now.Hour - hour >= maxGoldTime)
                    {

                        return false;
                    }
                    else
                    {
                        offset = DateTime.Now.Hour - hour; return true;
                    }
                }
                else if (DateTime.Now.Day - day == 1)
                {
                    // Previous day counts only when now is before 12 and the stored hour is after
                    // 18: stored 21 and now 2 gives a = 3 and offset 5, while now 6 gives false.
                    if (DateTime.Now.Hour < 12)
                    {
                        if (hour > 18)
                        {
                            var a = 24 - hour;
                            if (DateTime.Now.Hour < (maxGoldTime - a))
                            {
                                offset = (a + DateTime.Now.Hour);

                                return true;
                            }
                            else
                            {

                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (DateTime.Now.Day - day > 1)
                {
                    return false;
                }
            }
            else if (DateTime.Now.Month - month == 1)
            {
                // Month change counts only from the last day of the old month, e.g. stored 31st of
                // a 31-day month and now the 1st: 1 - 31 = -(31 - 1).
                if (DateTime.Now.Day - day == -(maxInMonth(month) - 1))
                {
                    if (DateTime.Now.Hour < 12)
                    {
                        var a = 24 - hour;
                        if (DateTime.Now.Hour < (maxGoldTime - a))
                        {
                            offset = (a + DateTime.Now.Hour);

                            return true;
                        }
                        else
                        {

                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (DateTime.Now.Month - month > 1)
            {
                return false;
            }
        }
        // A stored date later than now in the same month or year falls through to here with offset
        // 0, so nothing can be collected.
        return true;
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects, so the three panels are switched on while
    /// each Text named after a language key gets its translated string, then put back as they were.
    /// </summary>
    void UpdateTranslation()
    {
        var set = SettingsGO.activeInHierarchy;
        var war = Warning.activeInHierarchy;
        var exi = ExitWindow.activeInHierarchy;

        SettingsGO.SetActive(true);
        Warning.SetActive(true);
        ExitWindow.SetActive(true);

        Text[] allTexts = FindObjectsOfType<Text>();
        for (int i = 0; i < allTexts.Length; i++)
            if (LanguageManager.Instance.HasKey(allTexts[i].name))
                allTexts[i].text = LanguageManager.Instance.GetTextValue(allTexts[i].name);

        SettingsGO.SetActive(set);
        Warning.SetActive(war);
        ExitWindow.SetActive(exi);
    }

    /// <summary>
    /// Scrolls to the building and selects it, then runs the building's icon sizing.
    /// </summary>
    public void ButtBuildingAnimation(int index)
    {
        GamepadSelectBuilding(index);
        buildingsDB[index].GetComponent<Building>().SizeOfIcon();
    }

    /// <summary>
    /// Fills the info panel in one of three cases: level 0 (not built, buy), 0 &lt; level &lt;
    /// levels.Length (upgrade), or level ≥ levels.Length (maxed, no button). It ends by reloading
    /// the building and recalculating the guild level.
    /// </summary>
    public void ButtBuilding(int index)
    {
        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }

        temp = buildingsDB[index];
        selectedIndex = index;

        // A missing building entry still records the index but fills nothing.
        if (!temp) return;

        if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn)
        {
            MMVibrationManager.Haptic(HapticTypes.Selection);
        }

        if (LanguageManager.Instance.HasKey("bld_" + temp.nameID))
        {
            nameText.text = LanguageManager.Instance.GetTextValue("bld_" + temp.nameID);

            // The level suffix appears only on built buildings that can still be upgraded.
            if (temp.lvl > 0 && temp.lvl < temp.levels.Length)
            {
                nameText.text += " (" + temp.lvl + " " + LanguageManager.Instance.GetTextValue("main_lvl_short") + ")";
             }
        }
        else
        {
            Debug.LogWarning("Name " + index + " not found");
        }

        descText.text = "";
        // When the current level is paid in gems, the Ultimate button animates and a red warning
        // line is placed above the description.
        if (temp.FirstByGems && temp.levels.Length > temp.lvl && temp.levels[temp.lvl].gems > 0)
        {
            UltimateButton.GetComponent<Animation>().Play();
            descText.text = "<size=24><color=RED>" + LanguageManager.Instance.GetTextValue("ui_building_ultWarning") + "</color></size>\n";
        }

        descText.text += LanguageManager.Instance.GetTextValue("bld_dsc_" + temp.nameID);

        iconImage.sprite = temp.icon;

        updText.verticalOverflow = VerticalWrapMode.Truncate;

        if (temp.lvl == 0)
        {
            if (temp.updType == Building.UpdTypes.auto)
            {
                // An unbuilt auto building shows one step of bonus, e.g. step 5 gives " +5"
                // followed by the localized suffix.
                updText.text = " +" + temp.autoLvl_lvlBonusStep + LanguageManager.Instance.GetTextValue("bld_dsc_" + temp.nameID + "_value");
            }
            else
            {
                updText.text = LanguageManager.Instance.GetTextValue("bld_dsc_" + temp.nameID + temp.lvl);
            }

            butBuyText.transform.parent.gameObject.SetActive(true);
            butBuyText.text = LanguageManager.Instance.GetTextValue("ui_buyBut");

            // Gems are charged when FirstByGems is set and the current level has a gem cost;
            // otherwise coins. The button is usable when the balance covers that price.
            if (temp.FirstByGems && temp.levels[0].gems > 0)
            {
                butBuyText.transform.parent.GetComponent<Button>().interactable = (FileBasedPrefs.GetInt("gems", 0) >= buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].gems);
                butPriceText.text = temp.levels[temp.lvl].gems + " " + LanguageManager.Instance.GetTextValue("ui_gemsCaps");
            }
            else
            {
                butBuyText.transform.parent.GetComponent<Button>().interactable = (FileBasedPrefs.GetInt("money", 0) >= buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].price);
                // A free level shows just "0" with no currency word, since "{0:0,0}" would print
                // "00".
                butPriceText.text = temp.levels[temp.lvl].price == 0 ? "0" : string.Format("{0:0,0}", temp.levels[temp.lvl].price) + " " + LanguageManager.Instance.GetTextValue("ui_coinsCaps");
            }

            // Colours: affordable gem price gets a green tint, affordable coin price light grey,
            // an unaffordable gem price a dark green, and anything else dark grey.
            if (temp.FirstByGems && buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].gems > 0 &&
                FileBasedPrefs.GetInt("gems", 0) >= buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].gems /*gems*/)
            {
                butBuyText.color = new Color(0.8f, 0.8f, 0.8f, 1);
                butPriceText.color = new Color(0.6f, 0.8f, 0.1f, 1);
            }
            else if ((!temp.FirstByGems || buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].gems == 0) &&
                     FileBasedPrefs.GetInt("money", 0) >= buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].price /*money*/)
            {
                butBuyText.color = new Color(0.8f, 0.8f, 0.8f, 1);
                butPriceText.color = new Color(0.8f, 0.8f, 0.8f, 1);
            }
            else if (temp.FirstByGems && buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].gems > 0 && 
                     FileBasedPrefs.GetInt("gems", 0) < buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].gems /*not gems*/)
            {
                butBuyText.color = new Color(0.4f, 0.4f, 0.4f, 1);
                butPriceText.color = new Color(0.3f, 0.4f, 0, 1);
            }
            else
            {
                butBuyText.color = new Color(0.4f, 0.4f, 0.4f, 1);
                butPriceText.color = new Color(0.4f, 0.4f, 0.4f, 1);
            }

        }
        else if (temp.lvl < temp.levels.Length)
        {
            if (temp.updType == Building.UpdTypes.auto)
            {
                // The next auto upgrade shows the total after it, e.g. level 2 with step 5 gives
                // +15.
                updText.text = LanguageManager.Instance.GetTextValue("ui_nextUpd") + ":  +" + ((temp.lvl + 1) * temp.autoLvl_lvlBonusStep) + LanguageManager.Instance.GetTextValue("bld_dsc_" + temp.nameID + "_value");
            }
            else
            {
                // Manual buildings and level 1 use the per-level description key; other levels
                // show the character text with level + 1.
                if (temp.updType == Building.UpdTypes.manual || temp.lvl == 1)
                    updText.text = LanguageManager.Instance.GetTextValue("ui_nextUpd") + ": " + LanguageManager.Instance.GetTextValue("bld_dsc_" + temp.nameID + temp.lvl);
                else
                    updText.text = LanguageManager.Instance.GetTextValue("ui_nextUpd") + ": " + LanguageManager.Instance.GetTextValue("bld_dsc_char") + " " + (temp.lvl + 1);
            }

            butBuyText.transform.parent.gameObject.SetActive(true);
            butBuyText.text = LanguageManager.Instance.GetTextValue("ui_updBut");

            if (temp.FirstByGems && temp.levels[temp.lvl].gems > 0)
            {
                butBuyText.transform.parent.GetComponent<Button>().interactable = FileBasedPrefs.GetInt("gems", 0) >= buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].gems;
                butPriceText.text = temp.levels[temp.lvl].gems + " " + LanguageManager.Instance.GetTextValue("ui_gemsCaps");
            }
            else
            {
                butBuyText.transform.parent.GetComponent<Button>().interactable = FileBasedPrefs.GetInt("money", 0) >= buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].price;
                butPriceText.text = temp.levels[temp.lvl].price == 0 ? "0" : string.Format("{0:0,0}", temp.levels[temp.lvl].price) + " " + LanguageManager.Instance.GetTextValue("ui_coinsCaps");
            }

            if (temp.FirstByGems && buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].gems > 0 &&
                FileBasedPrefs.GetInt("gems", 0) >= buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].gems/*gems*/)
            {
                butBuyText.color = new Color(0.8f, 0.8f, 0.8f, 1);
                butPriceText.color = new Color(0.6f, 0.8f, 0.1f, 1);
            }
            else if ((!temp.FirstByGems || buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].gems == 0) &&
                     FileBasedPrefs.GetInt("money", 0) >= buildingsDB [selectedIndex].levels [buildingsDB [selectedIndex].lvl].price /*money*/)
            {
                butBuyText.color = new Color(0.8f, 0.8f, 0.8f, 1);
                butPriceText.color = new Color(0.8f, 0.8f, 0.8f, 1);
            }
            else
            {
                butBuyText.color = new Color(0.4f, 0.4f, 0.4f, 1);
                butPriceText.color = new Color(0.4f, 0.4f, 0.4f, 1);
            }
        }
        else
        {
            // Maxed: the buy button is hidden and overflow is allowed so the longer summary fits;
            // auto bonus shows level × step, and manual shows the key for the last level, level -
            // 1.
            butBuyText.transform.parent.gameObject.SetActive(false);

            updText.verticalOverflow = VerticalWrapMode.Overflow;

            if (temp.updType == Building.UpdTypes.auto)
            {
                updText.text = "+" + (temp.lvl * temp.autoLvl_lvlBonusStep) + LanguageManager.Instance.GetTextValue("bld_dsc_" + temp.nameID + "_value");
            }
            else
            {
                if (temp.updType == Building.UpdTypes.manual)
                    updText.text = LanguageManager.Instance.GetTextValue("bld_dsc_" + temp.nameID + (temp.lvl - 1));
                else
                    updText.text = LanguageManager.Instance.GetTextValue("bld_dsc_char") + " " + temp.lvl;
            }

            updText.text += "\n\n" + LanguageManager.Instance.GetTextValue("ui_skills_max");


        }

        temp.LoadBuilding();

        CalculateGuildLvl();
    }
    /// <summary>
    /// Checks affordability again with the same gem-or-coin rule the panel used, deducts the price,
    /// upgrades the building, and redraws the panel and balances. ButtBuildingAnimation draws the
    /// panel again through GamepadSelectBuilding and also scrolls to the building.
    /// </summary>
    public void ButBuy()
    {
        bool gems = buildingsDB[selectedIndex].FirstByGems && buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].gems > 0;
        int price = gems ? buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].gems : buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price;

        if (gems ? FileBasedPrefs.GetInt("gems", 0) >= price : FileBasedPrefs.GetInt("money", 0) >= price)
        {
            MMVibrationManager.Vibrate();
            if (gems)
            {
                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - price);
            }
            else
            {
                FileBasedPrefs.SetInt("money", FileBasedPrefs.GetInt("money", 0) - price);
            }
            buildingsDB[selectedIndex].UpBuilding();

            UpdateBuildStates();
            ButtBuilding(selectedIndex);
            ButtBuildingAnimation(selectedIndex);
            UpdateMoneyText();

            needSaving = true;
        }
    }
    /// <summary>
    /// Reloads every building, then shows the bestiary button once bld_bestiary is above 0.
    /// </summary>
    void UpdateBuildStates()
    {
        foreach (var b in buildingsDB)
        {
            b.LoadBuilding();
        }

        bestiaryButton.SetActive((FileBasedPrefs.GetInt("bld_bestiary", 0) > 0));
    }

    public GameObject bestiaryButton;

    /// <summary>
    /// The button is disabled at once, so Update's interactable check and further clicks can't
    /// start a second load.
    /// </summary>
    public void ButNext()
    {
        GameObject.Find("ButtonNext").GetComponent<Button>().interactable = false;
        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }

        CalculateGuildLvl();
        StartCoroutine(LoadNextScene());
    }
    /// <summary>
    /// With unsaved changes and set_CloudSync at 1 (default 0), it runs both autosaves, fades out,
    /// and polls every 0.05 s until the cloud reports success or needSaving is cleared, with no
    /// time limit. Otherwise it loads through Fading at once.
    /// </summary>
    IEnumerator LoadNextScene()
    {
        if (needSaving && PlayerPrefs.GetInt("set_CloudSync") == 1)
        {
            // Cleared first so an earlier save's success doesn't end the wait early.
            PlayFabLogin.Instance.savingSucces = false;

            if (PlayerPrefs.GetInt("set_autosaveLocal", 1) == 1)
            {
                Debug.Log("AUTOSAVE : TRY LOCAL");
                Autosave_Local();
            }
            if (PlayerPrefs.GetInt("set_autosaveCloud", 1) == 1)
            {
                Debug.Log("AUTOSAVE : TRY CLOUD");
                Autosave_Cloud();
            }

            Fading.Instance.StartCoroutine(Fading.Instance.FadeToBlack_Simple());
            while (true)
            {
                if (PlayFabLogin.Instance.savingSucces || !needSaving)
                {
                    break;
                }
                else
                {
                    Debug.Log("AUTOSAVE : waiting... (cloud save: " + PlayFabLogin.Instance.savingSucces + ", needSaving: " + needSaving + ")");
                }
                yield return new WaitForSecondsRealtime(0.05f);
            }

            Debug.Log("AUTOSAVE : Try Load Next Scene");
            FileBasedPrefs.SetString("loc", "characters");
            SceneManager.LoadScene("characters");
        }
        else
        {
            Fading.LoadScene("characters", false, false, true);
        }
    }

    /// <summary>
    /// Clears both stores, then stores 0 for both autosave switches so Autosave_Local and
    /// Autosave_Cloud skip saving until they are turned back on.
    /// </summary>
    public void ButResetAll()
    {
        PlayerPrefs.DeleteAll();
        FileBasedPrefs.DeleteAll();
        PlayerPrefs.SetInt("set_autosaveLocal", 0);
        PlayerPrefs.SetInt("set_autosaveCloud", 0);
        Fading.LoadScene("mainMenu", true, false, true);
    }

    /// <summary>
    /// With the warning open nothing stays selected; closing it selects the settings screen's
    /// default control.
    /// </summary>
    public void ButResetWarning(bool show)
    {
        Warning.SetActive(show);
        ES.SetSelectedGameObject(show ? null : SettingsManager.Instance.def_settings);
    }

    /// <summary>
    /// Authenticate runs asynchronously and the achievements UI is requested right away, not from
    /// its callback.
    /// </summary>
    public void ShowAchievements()
    {
        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }

        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool authenticated) =>
            {
                if (authenticated)
                {
                    var local = Social.localUser.authenticated;
                }
            });
        }

        Social.ShowAchievementsUI();
    }
    /// <summary>
    /// Same pattern as ShowAchievements, opening the leaderboard UI instead.
    /// </summary>
    public void ShowLeadership()
    {
        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }

        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool authenticated) =>
            {
                if (authenticated)
                {
                    var local = Social.localUser.authenticated;
                }
            });
        }

        Social.ShowLeaderboardUI();
    }

    public GameObject SettingsGO;
    /// <summary>
    /// While settings show, building buttons and the help button are disabled; hiding an active
    /// panel goes through PRUI_Controller and first hides the SaveLoad subpanel. Only showing
    /// changes the gamepad state.
    /// </summary>
    public void ShowSettings(bool show)
    {
        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }

        if (show)
            UpdateDefGamepad(ScreenStates.settings);

        if (!show && SettingsGO.activeInHierarchy)
        {
            SettingsGO.transform.Find("SaveLoad").gameObject.SetActive(false);
            SettingsGO.GetComponent<PRUI_Controller>().Hide();
        }
        else
        {
            SettingsGO.transform.Find("SaveLoad").gameObject.SetActive(show);
            SettingsGO.SetActive(show);
        }

        foreach (var i in buildButtonsDB)
        {
            i.enabled = !show;
        }

        if(help == null)
            help = FindObjectOfType<Help>();

        help.GetComponentInChildren<Button>().enabled = !show;
    }


    /// <summary>
    /// The invite window appears while the invite is unanswered; after that the community screen
    /// opens after 0.1 s of unscaled time.
    /// </summary>
    public void Comunity()
    {
        if (CheckInvite())
        {
            ShowInvite(true);
            UpdateDefGamepad(ScreenStates.comun);
        }
        else
        {
            StartCoroutine(ComunityCoroutine());
        }
    }
    IEnumerator ComunityCoroutine()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        SetComunityScreen.SetActive(true);
        UpdateDefGamepad(ScreenStates.comun);
    }

    const string siteFB = "community.example/facebook";
    const string siteVK = "community.example/vk";
    const string site4PDA = "community.example/forum";

    /// <summary>
    /// -1 opens siteVK when lang is 1 and siteFB otherwise; 0 to 3 open fixed pages. The first
    /// confirmation pays 25 gems and stores -1, so the reward is paid once.
    /// </summary>
    public void ComunityConfirm(int index = -1)
    {
        switch (index)
        {
            case -1:
                Application.OpenURL("https://" + (FileBasedPrefs.GetInt("lang", 0) == 1 ? siteVK : siteFB));
                break;
            case 0:
                Application.OpenURL("https://community.example/facebook");
                break;
            case 1:
                Application.OpenURL("https://community.example/vk");
                break;
            case 2:
                Application.OpenURL("https://community.example/forum");
                break;
            case 3:
                Application.OpenURL("https://community.example/reddit");
                break;
        }

        if (FileBasedPrefs.GetInt("invite", 0) != -1)
        {
            FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + 25);
            UpdateMoneyText();
            FileBasedPrefs.SetInt("invite", -1);
        }
        CheckInvite();

        InviteWindow.SetActive(false);
        SetComunityScreen.SetActive(false);
        UpdateDefGamepad(ScreenStates._default);

        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }
    }
    public void ComunityClose()
    {
        UpdateDefGamepad(ScreenStates._default);

        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }
    }

    /// <summary>
    /// Shows the rate invite while it is unanswered; after that it confirms directly.
    /// </summary>
    public void SupportMessage()
    {
        if (CheckRateInvite())
        {
            ShowRateInvite(true);
        }
        else
        {
            SupportConfirm();
        }
        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }
    }

    /// <summary>
    /// Marks the rate invite as confirmed and hides its window, without changing the gamepad state.
    /// </summary>
    void SupportConfirm()
    {
        if (FileBasedPrefs.GetInt("rate", 0) != -1)
        {
            FileBasedPrefs.SetInt("rate", -1);
        }
        CheckRateInvite();

        InviteRateWindow.SetActive(false);
    }

    public void ButtonShowExitWarning()
    {
        ExitWindow.SetActive(true);
        UpdateDefGamepad(ScreenStates.exit);
    }
    public void ExitCancel()
    {
        ExitWindow.SetActive(false);
        UpdateDefGamepad(ScreenStates._default);

        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }
    }
    /// <summary>
    /// Flushes prefs and shuts down the Steam API before quitting.
    /// </summary>
    public void ExitButton()
    {
        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
        }
        Debug.Log("EXIT");
        FileBasedPrefs.ManualySave();
        Steamworks.SteamAPI.Shutdown();
        Application.Quit();
    }

    /// <summary>
    /// Flushes prefs whenever the application quits, covering exits that skip ExitButton.
    /// </summary>
    void OnApplicationQuit()
    {
        FileBasedPrefs.ManualySave();
    }
}
