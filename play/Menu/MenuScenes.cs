// The scenes `mainMenu` (first start: language, input device, new game, local save, settings) and `_loadingScreen` (tip and progress).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Implements the partial hook that Scenes.Register calls, so these two scene names get their
    /// builders when that registration runs.
    /// </summary>
    static partial void RegisterMenu()
    {
        Add("mainMenu", MainMenu);
        Add("_loadingScreen", LoadingScreen);
    }

    /// <summary>
    /// Builds the main menu. The MainMenuManager root receives the GameObjects of four overlay
    /// groups (language, input device, load warning, dungeon warning) in its fields, so its button
    /// handlers can switch between them.
    /// </summary>
    static void MainMenu()
    {
        Transform canvas = Make.Go<Canvas>("Canvas").transform;
        MenuKit.Fading(canvas);
        GameObject root = Make.Go("MainMenu");
        root.AddComponent<KeyBinding>();
        MainMenuManager mm = root.AddComponent<MainMenuManager>();
        mm.CAMERA = MenuKit.Camera;
        Make.Go<EventSystem>("EventSystem");
        // Login and Services build their own roots rather than going under the canvas; Services is
        // given no parent here.
        OnlineKit.Login();
        OnlineKit.Services(null);
        Make.Text("Title", canvas, "POCKET ROGUES");
        GameObject ambience = Make.Go("Ambience", canvas);
        ambience.AddComponent<AudioSource>().clip = Make.Clip("ambience");
        ambience.AddComponent<AudioVolume>();
        SettingsManager settings = MenuKit.Settings(canvas, false);
        // The close button is added after the settings panel is built. It calls the same
        // ShowSettings as the language panel's SETTINGS button, but with false.
        Make.Button("SettingsClose", settings.transform, () => settings.ShowSettings(false), "CLOSE");

        // The language controls go under the first child of the panel MenuKit.ShowPanel returns,
        // so GetChild(0) expects that panel to have at least one child.
        mm.LangChange = MenuKit.ShowPanel("LangPanel", canvas);
        Transform lang = mm.LangChange.transform.GetChild(0);
        Make.Text("LangTitle", lang, "Choose your language");
        // def_Lang and def_input keep the GameObjects of the first option in each group: English
        // and keyboard. The numbers passed to LangButton and ChoseInputButton (0 and 1) tell the
        // options apart.
        mm.def_Lang = Make.Button("LangButton_en", lang, () => mm.LangButton(0), "English").gameObject;
        Make.Button("LangButton_ru", lang, () => mm.LangButton(1), "Русский");
        Make.Button("LoadSaveButton", lang, () => mm.ShowLoadWarning(true), "LOAD SAVE");
        Make.Button("SettingsButton", lang, () => settings.ShowSettings(true), "SETTINGS");

        mm.CheckInput = Make.Go("CheckInput", canvas);
        mm.CheckInput.AddComponent<Animator>();
        Transform input = mm.CheckInput.transform;
        // Only this title carries SimpleTextLanguage with both an English and a Russian string;
        // the other labels here are single fixed strings.
        SimpleTextLanguage inputTitle = Make.Text("InputTitle", input).gameObject.AddComponent<SimpleTextLanguage>();
        inputTitle.txt_EN = "Choose your input device";
        inputTitle.txt_RU = "Выберите устройство ввода";
        mm.def_input = Make.Button("InputButton_pc", input, () => mm.ChoseInputButton(0), "Keyboard and mouse").gameObject;
        Make.Button("InputButton_gamepad", input, () => mm.ChoseInputButton(1), "Gamepad");
        Make.Button("StartTutorialButton", input, mm.ButtonStartTutorial, "TUTORIAL");
        Make.Button("SkipTutorialButton", input, mm.ButtonSkipTutorial, "SKIP TUTORIAL");

        // LOAD, NEW GAME and CANCEL share this one warning group; CANCEL closes it with
        // ShowLoadWarning(false), the counterpart of the LOAD SAVE button's true.
        mm.LoadWarning = Make.Go("LoadWarning", canvas);
        Make.Text("LoadWarningText", mm.LoadWarning.transform, "Load the local save? Progress not saved will be lost.");
        Make.Button("LoadYesButton", mm.LoadWarning.transform, mm.LoadComplete, "LOAD");
        Make.Button("NewGameButton", mm.LoadWarning.transform, mm.NewGameButton, "NEW GAME");
        Make.Button("LoadNoButton", mm.LoadWarning.transform, () => mm.ShowLoadWarning(false), "CANCEL");

        // CONTINUE goes to LoadDungConfirm and CAMP to LoadDungCancel.
        mm.LoadDungWarn = Make.Go("LoadDungWarn", canvas);
        Make.Text("LoadDungText", mm.LoadDungWarn.transform, "Continue the dungeon?");
        Make.Button("LoadDungYes", mm.LoadDungWarn.transform, mm.LoadDungConfirm, "CONTINUE");
        Make.Button("LoadDungNo", mm.LoadDungWarn.transform, mm.LoadDungCancel, "CAMP");
    }

    /// <summary>
    /// Builds the loading screen: a LoadingManager root that also carries the Canvas, with a
    /// progress bar, two texts and a tip text as direct children.
    /// </summary>
    static void LoadingScreen()
    {
        LoadingManager lm = Make.Go<LoadingManager>("LoadingScreen");
        lm.gameObject.AddComponent<Canvas>();
        Transform t = lm.transform;
        lm.ProgressBar = Make.Image("ProgressBar", t);
        lm.loadingText = Make.Text("LoadingText", t);
        lm.loadingTextProgress = Make.Text("LoadingProgress", t);
        lm.TipsArrayText = Make.Text("Tip", t);
        // Holds five key strings, tip_0 through tip_4, rather than sentences.
        lm.TipsArrayString = new[] { "tip_0", "tip_1", "tip_2", "tip_3", "tip_4" };
    }
}
