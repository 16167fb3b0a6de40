/*
 * Runs the main menu's startup and new-game flow, keeping its state in PlayerPrefs and
 * FileBasedPrefs. Start prepares first-load state and starts menu music. It then either offers to
 * resume a saved dungeon (Ultimate only) or calls LoadNormal, which enters Base when a base exists
 * and otherwise opens the language picker. The language picker leads to the input choice, and that
 * leads to NewGameStart, which seeds a fresh save and loads the tutorial. Coroutines wait for the
 * PlayFab login or for a local or cloud save before entering Base.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using SmartLocalization;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.Networking;
using InControl;

public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// Written to "Ultimate" on every Start, so the saved flag follows this inspector setting.
    /// </summary>
    public bool ULTIMATE = false;
    public GameObject CAMERA;
    public Animator LangChange;
    public GameObject LoadWarning,LoadDungWarn,CheckInput,def_Lang,def_input;
    
    SavingDataClass data;

    private void Start()
    {
        ShowLoadWarning(false);
        LoadDungWarn.SetActive(false);
        FileBasedPrefs.SetInt("Ultimate", ULTIMATE?1:0);
        FileBasedPrefs.SetString("version", Application.version);
        if (MusicController.Instance == null)//При первом включении игры(загрузка ассетов)
        {
            PlayerPrefs.SetInt("needSync", 0);
            PlayerPrefs.SetInt("defRes_X", Screen.currentResolution.width);
            PlayerPrefs.SetInt("defRes_Y", Screen.currentResolution.height);
            // MusicController.Instance is used right after this branch, so the CAMERA prefab has
            // to make it available.
            Instantiate(CAMERA);
            FileBasedPrefs.SetFloat("lastRecipeTime", 0);
            PlayerPrefs.SetFloat("leg_time", 0);
            PlayerPrefs.SetFloat("ep_time", 0);
            try
            {
                // Authentication starts only when "set_logToGpgs" is on (default 1). Its result is
                // ignored, and any exception turns the setting off so later launches skip it.
                if (PlayerPrefs.GetInt("set_logToGpgs", 1) == 1 && !Social.localUser.authenticated)
                {
                    Social.localUser.Authenticate((bool authenticated) => { });
                }
            }
            catch { PlayerPrefs.SetInt("set_logToGpgs", 0); }
        }
        else
        {
            MusicController.Instance.Init();
        }
        MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.MAIN_MENU);
        
        if (GameObject.FindGameObjectWithTag("Player"))
            Destroy(GameObject.FindGameObjectWithTag("Player").gameObject);
        LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "en-US" : "ru-RU");


        // One-time reset: autoTarget goes to 0 once, and the flag then blocks it on later starts.
        if (FileBasedPrefs.GetInt("autoResetSettings130", 0) == 0)
        {
            PlayerPrefs.SetInt("autoTarget", 0);
            FileBasedPrefs.SetInt("autoResetSettings130", 1);
        }
        //При старте игры. Проверяет если сохранения в базе или данже
        if (FileBasedPrefs.HasKey("bld_base"))
        {
            // The resume-dungeon warning appears only when a base exists, a loading flag is set
            // and Ultimate is on; every other combination goes to LoadNormal.
            if (FileBasedPrefs.GetInt("NeedLoading", 0) == 1 || FileBasedPrefs.GetInt("NeedLoadingAutosave", 0) == 1)
            {
                if (FileBasedPrefs.GetInt("Ultimate", 0) == 1)
                {
                    LoadDungWarn.SetActive(true);
                }
                else
                {
                    LoadNormal();
                }

            }
            else
            {
                LoadNormal();
            }
        }
        else
        {
            LoadNormal();
        }
        CheckInput.GetComponent<Animator>().SetBool("Show", false);
        CheckInput.SetActive(false);
    }

    /// <summary>
    /// Returns whether SavingData.GetDATA yields a save and caches it in data; an exception is
    /// logged and reported as false.
    /// </summary>
    public bool HasLocalSave()
    {
        try
        {
            SavingDataClass s = SavingData.GetDATA;
            if (s != null)
                data = s;
            return s != null;
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
        }
        return false;
    }

    private void LoadNormal()
    {
        // Clears per-run values, so the session starts at depth 1 with no cleared floors or run
        // gems.
        PlayerPrefs.SetInt("curGems", 0);
        PlayerPrefs.SetInt("NewItem", 0);
        FileBasedPrefs.SetInt("clearsList", 0);
        PlayerPrefs.SetInt("curDeep", 1);
        FileBasedPrefs.SetInt("clearFloors", 0);
        PlayerPrefs.SetInt("newDungeon", 0);
        FileBasedPrefs.SetInt("realDeep", 0);
        PlayerPrefs.DeleteKey("prevLocation");
        // Without a built base, the language picker opens with def_Lang selected so controller
        // input can navigate it.
        if (FileBasedPrefs.GetInt("bld_base", 0) > 0)
        {
            Fading.LoadScene("Base", true, true, true);
        }
        else
        {
            LangChange.SetBool("Show", true);
            EventSystem.current.SetSelectedGameObject(def_Lang);
        }
    }
    

    private bool loadFromCloud = true;
    private float timeWaitLogin;
    private bool tryLoadCloud;

    /// <summary>
    /// Waits for the PlayFab login for about 7 seconds of frame time, stopping early if the login
    /// reports a crash. With startGame, a timeout or a reply without a "Data" entry starts a fresh
    /// game, and a reply with one shows the save results. Without startGame, a successful login
    /// only requests the save data.
    /// </summary>
    IEnumerator WaitLogin(bool startGame)
    {
        timeWaitLogin = 0;
        if(startGame)
            PlayFabLogin.Instance.ShowDebug(FileBasedPrefs.GetInt("lang", 0) == 1? "Строим подземелье" : "Building a dungeon");
        while (!PlayFabLogin.Instance.login_success)
        {
            if (timeWaitLogin > 7 || PlayFabLogin.Instance.crash)//Время ожидания логина
            {
                tryLoadCloud = false;
                if (startGame)
                    NewGameStart(true);
                yield break;
            }
            timeWaitLogin += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        if (startGame)
        {
            if(PlayFabLogin.Instance.resTemp != null && PlayFabLogin.Instance.resTemp.Data.ContainsKey("Data"))
                PlayFabLogin.Instance.ShowGetSavingDataResults();
            else
                NewGameStart(true);
        }
        else
        {
            PlayFabLogin.Instance.GetSavingData(true);
        }
    }

    //LOAD - WARNING
    public void LoadDungConfirm()
    {
        // The previous location is read first and, after the "loc" scene load is called, copied
        // into PlayerPrefs.
        string loc = FileBasedPrefs.GetString("prevLocation", "");
        Debug.Log("loc: "+ FileBasedPrefs.GetString("loc", ""));
        Debug.Log("prevLoc: " + loc);
        Fading.LoadScene(FileBasedPrefs.GetString("loc", ""), false, true, false);
        PlayerPrefs.SetString("prevLocation", loc);
        Debug.Log("new prevLoc: " + PlayerPrefs.GetString("prevLocation"));
    }
    public void LoadDungCancel()
    {
        LoadDungWarn.SetActive(true);
        LoadNormal();
    }
    
    public void ButtonSkipTutorial()
    {
        FileBasedPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("Base", false, false, true);
    }
    public void ButtonStartTutorial()
    {
        PlayerPrefs.SetInt("Endless", 0);
        FileBasedPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("_tutorial_light", false, true, true);
    }
    public void ShowLoadWarning(bool show)
    {
        LoadWarning.SetActive(show);
    }

    public void LoadComplete()
    {
        // Disabled buttons keep further presses from starting the load again while the menu
        // reloads.
        foreach (Button b in LoadWarning.GetComponentsInChildren<Button>())
        {
            b.interactable = false;
        }
        ((SavingData)Resources.Load("Save")).LoadData();
        SettingsManager.StaticResetAllSettings();
        Fading.LoadScene("mainMenu", true, false, true);
    }

    IEnumerator checkInternetConnection(Action<bool> action)
    {
        WWW www = new WWW("http://google.com");
        yield return www;
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }
    /// <summary>
    /// With loadFromCloud, the cloud load is requested and polled every 0.05 s of real time until
    /// isCloudDataLoaded; otherwise the local save loads at once. Base is loaded in either case.
    /// </summary>
    private IEnumerator LoadCompleteCoroutine()
    {
        SavingData SD = ((SavingData)Resources.Load("Save"));
        if (loadFromCloud)
        {
            SD.LoadDataCloud(true);
            while (!SD.isCloudDataLoaded)
            {
                yield return new WaitForSecondsRealtime(0.05f);
            }
        }
        else
        {
            SD.LoadData();
        }
        FileBasedPrefs.SetInt("loadAds", 1);//Показываем рекламу после перехода в базу
        FileBasedPrefs.SetInt("dirArrow", 1);
        Fading.LoadScene("Base", false, false, true);
    }

    void Update () {
        // Controller Confirm and Cancel act only while the dungeon warning is visible; Confirm is
        // checked first, so it wins if both are pressed in one frame.
        if (LoadDungWarn.activeInHierarchy)
        {
            if (KeyBinding.Instance && KeyBinding.Instance.playerActions.Confirm.WasPressed)
            {
                LoadDungConfirm();
            }
            else
            {
                if (KeyBinding.Instance && KeyBinding.Instance.playerActions.Cancel.WasPressed)
                {
                    LoadDungCancel();
                }
            }
        }
    }


    /// <summary>
    /// Index 0 picks English and any other value Russian, matching the check in Start.
    /// </summary>
    public void LangButton(int index)
    {
        FileBasedPrefs.SetInt("lang", index);
        LanguageManager.Instance.ChangeLanguage(index == 0 ? "en-US" : "ru-RU");
        LangChange.SetBool("Show",false);
        FileBasedPrefs.SetInt("Autosave", 1);
        SettingsManager.UpdateCurrentLocalization();
        // Without a base, the input-choice panel opens, every SimpleTextLanguage text is refreshed
        // to the new language, and def_input is selected.
        if (FileBasedPrefs.HasKey("bld_base"))
        {
            Fading.LoadScene("Base", false, false, true); 
        }
        else
        {
            CheckInput.SetActive(true);
            CheckInput.GetComponent<Animator>().SetBool("Show", true);
            SimpleTextLanguage[] textsForRename = GameObject.FindObjectsOfType<SimpleTextLanguage>();
            foreach (SimpleTextLanguage a in textsForRename)
            {
                a.ChangeLanguage();
            }
            EventSystem.current.SetSelectedGameObject(def_input);
        }
        
    }

    public void NewGameButton()
    {
        // NewGameStart keeps this Autosave value through its prefs wipe.
        FileBasedPrefs.SetInt("Autosave", 0);
        NewGameStart(true);
    }


    public void ChoseInputButton(int i)
    {
        SettingsManager.StaticResetAllSettings();//Сброс до разрешения экрана + остылные русские штуки

        FileBasedPrefs.SetInt("Autosave", 0);

        // Choice 1 turns auto-targeting on with input mode 2; any other value turns it off with
        // mode 3.
        if (i == 1)
        {
            PlayerPrefs.SetInt("autoTarget", 1);
            PlayerPrefs.SetInt("input", 2);
        }
        else
        {
            PlayerPrefs.SetInt("autoTarget", 0);
            PlayerPrefs.SetInt("input", 3);
        }
        CheckInput.GetComponent<Animator>().SetBool("Show", false);
        // Settings were already reset above, and passing false also keeps existing dungeon saves
        // and the prefs file.
        NewGameStart(false);
    }

    /// <summary>
    /// With resetSettings, settings are reset and both kinds of dungeon save and the prefs file are
    /// deleted, keeping only Autosave, lang and Ultimate. Any exception in that step is swallowed,
    /// and the seeding below still runs.
    /// </summary>
    public void NewGameStart(bool resetSettings = true)
    {
        if (resetSettings)
        {
            SettingsManager.StaticResetAllSettings();//Сброс до разрешения экрана + остылные русские штуки
            try
            {
                if (DungeonSaving.HaveSave())
                {
                    DungeonSaving.RemoveSaves();
                }
                if (DungeonSaving.HaveStaticSave())
                {
                    DungeonSaving.RemoveStaticSaves();
                }
                int a = FileBasedPrefs.GetInt("Autosave", 0);
                int lang = FileBasedPrefs.GetInt("lang", 0);
                int ultim = FileBasedPrefs.GetInt("Ultimate", 0);
                if (FileBasedPrefs.DoesSaveFileExist())
                {
                    FileBasedPrefs.DeleteAll();
                }
                FileBasedPrefs.SetInt("Autosave", a);
                FileBasedPrefs.SetInt("lang", lang);
                FileBasedPrefs.SetInt("Ultimate", ultim);
            }
            catch { }
        }

        // Seeds the new save: war and base buildings, catacombs, 50 gems and the direction arrow,
        // then loads the light tutorial.
        FileBasedPrefs.SetInt("bld_war", 1);

        FileBasedPrefs.SetInt("bld_base", 1);

        FileBasedPrefs.SetInt("catacombs", 1);
        PlayerPrefs.SetInt("dirArrow", 1);
        FileBasedPrefs.SetInt("gems", 50);
        // The saved date is the current month, day and hour with the year set one earlier.
        PlayerPrefs.SetInt("year", System.DateTime.Now.Year - 1);
        PlayerPrefs.SetInt("month", System.DateTime.Now.Month);
        PlayerPrefs.SetInt("day", System.DateTime.Now.Day);
        PlayerPrefs.SetInt("hour", System.DateTime.Now.Hour);
        FileBasedPrefs.SetInt("invite", -1);
        FileBasedPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("_tutorial_light", false, true, true);
    }
}
