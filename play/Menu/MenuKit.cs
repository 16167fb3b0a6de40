// Builder pieces of the menus, shared with the gameplay scenes: the CAMERA prefab (music, sounds), Fading, the settings screen, key rows.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class MenuKit
{
    /// <summary>
    /// Cache for the CAMERA prefab, built once on first access of Camera.
    /// </summary>
    static GameObject camera;

    /// <summary>Art stand-in for a window's show/hide clips: the state's enter sets the animator's object (or its first child) active or not.</summary>
    public class PanelState : StateMachineBehaviour
    {
        /// <summary>
        /// When true, the animator's first child is switched instead of its own object. That object
        /// must then have at least one child, or GetChild(0) throws.
        /// </summary>
        public bool content;
        /// <summary>
        /// The state set on enter. With content true, the opposite state is set on exit. For
        /// example, ShowPanel sets both fields true: entering Shown turns Content on and leaving it
        /// turns Content off.
        /// </summary>
        public bool active;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            (content ? animator.transform.GetChild(0).gameObject : animator.gameObject).SetActive(active);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Exit only acts on content panels; a self-hiding panel that has switched itself off
            // stays off.
            if (content)
                animator.transform.GetChild(0).gameObject.SetActive(!active);
        }
    }

    /// <summary>The CAMERA prefab MainMenuManager makes once: MusicController under its parent (kept across scenes), SFXController, Brightness.</summary>
    public static GameObject Camera
    {
        get
        {
            // Like the shop's BuyButton, the prefab is rebuilt if the cache is null or the asset
            // has been destroyed.
            if (camera == null)
                camera = Make.Prefab("CAMERA", BuildCamera);
            return camera;
        }
    }

    /// <summary>
    /// Brightness sits on the root, while music and sound effects each get their own child with an
    /// AudioSource beside the controller.
    /// </summary>
    static void BuildCamera(GameObject root)
    {
        root.AddComponent<Brightness>();
        GameObject music = Make.Go("Music", root.transform);
        music.AddComponent<AudioSource>();
        MusicController mc = music.AddComponent<MusicController>();
        mc.musicList_MENU = Clips("menu");
        mc.musicList_DUNGEON = Clips("dungeon");
        mc.musicList_DUNGEON_CATACOMBS = Clips("catacombs");
        mc.musicList_DUNGEON_PRISON = Clips("prison");
        mc.musicList_DUNGEON_CRYPT = Clips("crypt");
        mc.musicList_DUNGEON_HILL = Clips("hill");
        mc.musicList_DUNGEON_GARDEN = Clips("garden");
        mc.musicList_DUNGEON_BORDERLANDS = Clips("borderlands");
        mc.musicList_DUNGEON_GROTTO = Clips("grotto");
        mc.musicList_DUNGEON_AMBUSH = Clips("ambush");
        mc.musicList_BOSS = Clips("boss");
        mc.musicList_BOSS_CATACOMBS = Clips("boss_catacombs");
        mc.musicList_BOSS_PRISON = Clips("boss_prison");
        mc.musicList_BOSS_GARDEN = Clips("boss_garden");
        mc.musicList_MINIBOSS = Clips("miniboss");
        mc.musicList_CAMP = Clips("camp");
        // The event tracks take element 0 of the single-clip list that Clips returns.
        mc.musicList_EVENTS_OnDie = Clips("onDie")[0];
        mc.musicList_EVENTS_tutorial = Clips("tutorial")[0];
        GameObject sfx = Make.Go("SFX", root.transform);
        sfx.AddComponent<AudioSource>();
        sfx.AddComponent<SFXController>().DefMenuSound = Make.Clip("menuClick");
    }

    /// <summary>
    /// Each playlist holds one placeholder clip named music_ plus the given name, with its length
    /// set to 120.
    /// </summary>
    static List<AudioClip> Clips(string name)
    {
        AudioClip clip = Make.Clip("music_" + name);
        clip.length = 120f;
        return new List<AudioClip> { clip };
    }

    /// <summary>The scene's Fading: a black image it fades in and out, and the static LoadScene of the scripts.</summary>
    public static Fading Fading(Transform parent)
    {
        Fading f = Make.Go<Fading>("Fading", parent);
        f.fadeImage = Make.Image("FadeImage", f.transform);
        // Only a duration of 10 is set here; its unit depends on how Fading uses it.
        f.duration = 10;
        return f;
    }

    /// <summary>A panel whose Animator bool ("Show") shows or hides its first child (the language and input panels, the dialogue window).</summary>
    public static Animator ShowPanel(string name, Transform parent, bool active = true, string show = "Show")
    {
        GameObject go = Make.Go(name, parent, active);
        Animator a = go.AddComponent<Animator>();
        // The bool named by the show parameter leads into the Shown state; the default bool is
        // "Show".
        a.MapBool(show, "Shown");
        PanelState state = ScriptableObject.CreateInstance<PanelState>();
        // Both fields are true, so Shown switches the first child on while it lasts and off when
        // left.
        state.content = state.active = true;
        a.AddStateBehaviour("Shown", state);
        // Content is created inactive and as the only child, so it is child 0, the one PanelState
        // toggles. Later children must be added after it.
        Make.Go("Content", go.transform, false);
        return a;
    }

    /// <summary>The settings screen (SettingsManager on a PRUI window with its "SaveLoad" part), all tabs and widgets wired as saved.</summary>
    public static SettingsManager Settings(Transform parent, bool active = true)
    {
        // The window stays inactive while it is wired and is only activated at the end. Because of
        // this, SettingsManager's Awake sees every field already assigned.
        GameObject go = Make.Go("Settings", parent, false);
        Animator anim = go.AddComponent<Animator>();
        anim.MapTrigger("OnDisable", "Hide");
        // This PanelState keeps its defaults, so entering Hide deactivates the Settings object
        // itself.
        PanelState hide = ScriptableObject.CreateInstance<PanelState>();
        anim.AddStateBehaviour("Hide", hide);
        go.AddComponent<PRUI_Controller>();
        SettingsManager sm = go.AddComponent<SettingsManager>();
        Transform t = go.transform;
        Make.Go("SaveLoad", t);
        // The position in this array is the index passed to SelectTab, and the code below reaches
        // each tab by it: Main 0, Input 1, Video 2, Camera 3, Sound 4, Filters 5, Account 6.
        string[] tabs = { "Main", "Input", "Video", "Camera", "Sound", "Filters", "Account" };
        sm.tabs_buttons = new Image[tabs.Length];
        sm.tabs_objects = new GameObject[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            int index = i;
            // GetComponent finds the Image that Make.Button added before the Button.
            sm.tabs_buttons[i] = Make.Button("Tab" + tabs[i], t, () => sm.SelectTab(index), tabs[i].ToUpper()).GetComponent<Image>();
            sm.tabs_objects[i] = Make.Go(tabs[i] + "Tab", t);
        }
        // The first tab button is the default selection.
        sm.def_settings = sm.tabs_buttons[0].gameObject;
        // Three fixed resolutions, in ascending order.
        sm.resolutions = new[] { new Vector2(1280, 720), new Vector2(1600, 900), new Vector2(1920, 1080) };
        sm.defCursor = new Texture2D(1, 1);
        sm.altCursor = new Texture2D(1, 1);
        Make.Button("ResetSettingsButton", t, sm.ResetAllSettings, "RESET");
        // The hint image carries ActiveIfGamepad in addition to its Image.
        Make.Image("ResetHint_Y", t).gameObject.AddComponent<ActiveIfGamepad>();
        // The YES and NO buttons are children of the warning text object, so they appear and hide
        // together with it.
        sm.warningGo = Make.Text("SettingsWarning", t).gameObject;
        Make.Button("WarningYes", sm.warningGo.transform, sm.WarningConfirm, "YES");
        Make.Button("WarningNo", sm.warningGo.transform, sm.WarningClose, "NO");

        Transform main = sm.tabs_objects[0].transform;
        // Option order gives the dropdown values: English 0, Russian 1.
        sm.main_language = Drop("Language", main, new List<string> { "English", "Русский" }, sm.Main_OnChangeLang);
        sm.main_vibration = Toggle("Vibration", main, sm.Main_OnChangeVibration);
        sm.main_autoTarget = Toggle("AutoTarget", main, sm.Main_OnChangeAutotarget);
        sm.main_countFPS = Toggle("CountFPS", main, sm.Main_OnChangeFPSCounter);
        sm.main_autoGetDrop = Toggle("AutoLoot", main, sm.Main_OnChangeAutoloot);
        sm.main_blood = Toggle("Blood", main, sm.Main_OnChangeBlood);
        sm.main_autoSave = Toggle("AutoSave", main, sm.Main_OnChangeAutoSave);
        sm.main_autoEquip = Toggle("AutoEquip", main, sm.Main_OnChangeAutoEquip);
        sm.main_destrWithoutWarn = Toggle("DestroyWithoutWarning", main, sm.Main_OnChangeDestroyWithoutWarning);
        sm.main_altCursor = Toggle("AimCursor", main, sm.Main_OnChangeAimCursor);
        sm.main_targetSelection = Toggle("CursorSelection", main, sm.Main_OnChangeCursorSelection);
        sm.main_hidePassEffs = Toggle("HidePassiveEffects", main, sm.Main_OnChangeHidePassEffs);

        Transform inp = sm.tabs_objects[1].transform;
        // This order sets the index passed to Inp_SetInputType: stick 0, arrows 1, gamepad 2, pc
        // 3. Screens 0, 1 and 2 receive widgets below; the pc screen stays empty.
        string[] types = { "stick", "arrows", "gamepad", "pc" };
        sm.inp_types = new Button[types.Length];
        sm.inp_typeScreens = new GameObject[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            int index = i;
            sm.inp_types[i] = Make.Button("InputType_" + types[i], inp, () => sm.Inp_SetInputType(index), types[i].ToUpper());
            sm.inp_typeScreens[i] = Make.Go("InputScreen_" + types[i], inp);
        }
        Transform stick = sm.inp_typeScreens[0].transform;
        // A continuous range from 1.5 to 7, because whole numbers are off.
        sm.inp_stickSens = Slider("StickSensitivity", stick, 1.5f, 7f, false, sm.Inp_StickSensivity);
        sm.inp_stickFloat = Toggle("StickFloat", stick, sm.Inp_StickFloat);
        sm.inp_stickRun = Toggle("StickRun", stick, sm.Inp_StickRun);
        sm.inp_stickButSettings = Make.Button("StickPosition", stick, sm.Inp_StickPosSettings, "STICK").gameObject;
        sm.inp_arrowsSize = Slider("ArrowsSize", sm.inp_typeScreens[1].transform, 0.5f, 1.5f, false, sm.Inp_ArrowsSize);
        Transform keys = sm.inp_typeScreens[2].transform;
        sm.inp_toggleHideUI = Toggle("HideUI", keys, sm.Inp_GamepadUI_hide);
        sm.inp_toggleMinUI = Toggle("MinUI", keys, sm.Inp_GamepadUI_min);
        sm.inp_showTips = Toggle("ShowTips", keys, sm.Inp_ControlTips);
        sm.inp_keyBindingButton = Make.Button("KeyBindingButton", keys, sm.Inp_ButKeyBinding, "KEYS").gameObject;
        // The key binding screen is a child of the settings window itself, not of the Input tab.
        sm.inp_keyBindingScreen = KeyScreen(t, sm);

        Transform vid = sm.tabs_objects[2].transform;
        // Starts with no options.
        sm.vid_resolutions = Drop("Resolution", vid, new List<string>(), sm.Vid_SetResolution);
        // With whole numbers on, brightness takes the eleven values from 0 to 10.
        sm.vid_brightness = Slider("Brightness", vid, 0f, 10f, true, sm.Vid_Brigtness);
        // A whole range of 0 to 3 gives four FPS positions.
        sm.vid_fps = Slider("FPS", vid, 0f, 3f, true, sm.Vid_SetFPS);
        sm.vid_fullscreen = Toggle("Fullscreen", vid, sm.Vid_SetFullscreen);
        sm.vid_vsync = Toggle("VSync", vid, sm.Vid_VSync);
        sm.vid_light = Toggle("Light", vid, sm.Vid_SetLight);
        sm.vid_otherLight = Toggle("OtherLight", vid, sm.Vid_SetOtherLight);
        sm.vid_shadows = Toggle("Shadows", vid, sm.Vid_SetCreaturesShadows);
        sm.vid_hdr = Toggle("HDR", vid, sm.Vid_HDR);
        sm.vid_blur = Toggle("Blur", vid, sm.Vid_Blur);
        sm.vid_efPoisn = Toggle("PoisonEffect", vid, sm.Vid_EfPois);
        sm.vid_efDmg = Toggle("DamageEffect", vid, sm.Vid_EfDmg);
        sm.vid_popups = Toggle("Popups", vid, sm.Vid_Popups);
        sm.vid_otherEffects = Toggle("OtherEffects", vid, sm.Vid_OtherEffects);
        sm.vid_pixelPerfect = Toggle("PixelPerfect", vid, sm.Vid_PixelPerfect);

        Transform cam = sm.tabs_objects[3].transform;
        sm.cam_speed = Slider("CameraSpeed", cam, 0f, 1f, false, sm.Cam_OnChangeSpeed);
        sm.cam_offset = Toggle("CameraOffset", cam, sm.Cam_FollowDirection);
        sm.cam_shake = Toggle("CameraShake", cam, sm.Cam_Shake);

        Transform snd = sm.tabs_objects[4].transform;
        // The Sound tab object carries its own SoundManager, which is given the same two sliders
        // as the SettingsManager.
        SoundManager sound = snd.gameObject.AddComponent<SoundManager>();
        sm.sound_volSound = sound.soundSlider = Slider("SoundVolume", snd, 0f, 1f, false, sm.Sound_ChangeVolumeSound);
        sm.sound_volMusic = sound.musicSlider = Slider("MusicVolume", snd, 0f, 1f, false, sm.Sound_ChangeVolumeMusic);
        sound.sound = Make.Clip("volumeTick");
        // Each volume slider has two listeners. The SettingsManager handler added by Slider comes
        // first, and ChangeVolume is added after it.
        sm.sound_volSound.onValueChanged.AddListener(_ => sound.ChangeVolume());
        sm.sound_volMusic.onValueChanged.AddListener(_ => sound.ChangeVolume());

        Transform dst = sm.tabs_objects[5].transform;
        sm.destr_enableFilters = Toggle("DestroyFilters", dst, sm.Destr_EnableFilters);
        sm.destr_filtEquip = Toggle("DestroyEquip", dst, sm.Destr_EquipToggle);
        sm.destr_filtEquipIfBad = Toggle("DestroyEquipIfBad", dst, sm.Destr_EquipIfBad);
        sm.destr_equipQuality = Drop("DestroyEquipQuality", dst, new List<string>(), sm.Destr_DropdownEquipQuality);
        // The dropdown's Image, added by Drop, becomes its target graphic.
        sm.destr_equipQuality.targetGraphic = sm.destr_equipQuality.GetComponent<Image>();
        // Each price has a whole-number slider from 50 to 1000 and a paired input field that
        // reports only when editing ends.
        sm.destr_equipPrice = Slider("DestroyEquipPrice", dst, 50f, 1000f, true, sm.Destr_SliderEquipPrice);
        sm.destr_equipPriceValue = Field("DestroyEquipPriceValue", dst, sm.Destr_InputEquipPrice);
        // The label array holds a single text for this filter.
        sm.destr_changeIfEquip = new[] { Make.Text("DestroyEquipPriceLabel", dst, "Price") };
        sm.destr_filtUnused = Toggle("DestroyUnused", dst, sm.Destr_UnusedToggle);
        sm.destr_unusedArts = Toggle("DestroyUnusedArtifacts", dst, sm.Destr_UnusedArtifacts);
        sm.destr_unusedPrice = Slider("DestroyUnusedPrice", dst, 50f, 1000f, true, sm.Destr_SliderUnusedPrice);
        sm.destr_unusedPriceValue = Field("DestroyUnusedPriceValue", dst, sm.Destr_InputUnusedPrice);
        sm.destr_changeIfUnused = new[] { Make.Text("DestroyUnusedPriceLabel", dst, "Price") };

        Transform acc = sm.tabs_objects[6].transform;
        sm.login_gpgs = Toggle("LoginGPGS", acc, sm.Login_OnChangeGPGS);
        sm.login_inAccount = Make.Go("InAccount", acc);
        Make.Text("AccountText", sm.login_inAccount.transform, "Account:\nPlayer");
        sm.login_noAccount = Make.Go("NoAccount", acc);
        sm.login_buttonChangeName = Make.Button("ChangeNameButton", acc, sm.LoginButton_ChangeNickname, "CHANGE NAME");
        sm.login_fieldNewNickname = Make.Go<InputField>("NewNickname", acc);
        sm.login_fieldNewNickname.onValueChanged.AddListener(_ => sm.LoginInputField_OnChangeNickname());
        sm.login_buttonChangeNameFinish = Make.Button("ChangeNameFinish", acc, sm.LoginButton_ChangeNicknameFinish, "FINISH");
        sm.login_buttonSignUp = Make.Button("SignUpButton", acc, sm.LoginButton_SignUp, "SIGN UP");
        sm.login_onChangeNicknameWarning = Make.Text("NicknameWarning", acc);
        sm.login_CloudSync = Toggle("CloudSync", acc, sm.Login_OnChange_CloudSync);
        // SetIsOnWithoutNotify changes the toggle without firing Login_OnChange_CloudSync.
        sm.login_CloudSync.SetIsOnWithoutNotify(true); // saved on: an unset set_CloudSync shows on and writes nothing
        sm.login_autosaveCloud = Toggle("AutosaveCloud", acc, sm.Login_OnChange_AutosaveCloud);
        sm.login_autosaveLocal = Toggle("AutosaveLocal", acc, sm.Login_OnChange_AutosaveLocal);
        // The requested active state is applied only after all wiring is done.
        go.SetActive(active);
        return sm;
    }

    /// <summary>The key binding screen: KeyBinding_UI over one KeyContainer row a PlayerActions action (the rows the saved scene holds).</summary>
    static GameObject KeyScreen(Transform parent, SettingsManager sm)
    {
        GameObject screen = Make.Go("KeyBindingScreen", parent);
        KeyBinding_UI ui = screen.AddComponent<KeyBinding_UI>();
        ui.ContainerTransform = Make.Go("KeyRows", screen.transform).transform;
        ui.VerticalScroll = Make.Go<Scrollbar>("KeyScroll", screen.transform);
        // The prefab row and the scene rows are both filled by KeyRow, so both have the same title
        // and three buttons.
        ui.KeyContainer_Prefab = Make.Prefab("KeyRow", g => KeyRow(g));
        // One row per action of a fresh PlayerActions; a count of zero leaves the container empty.
        int count = new PlayerActions().Actions.Count;
        for (int i = 0; i < count; i++)
            KeyRow(Make.Go("KeyRow", ui.ContainerTransform));
        sm.inp_keyResetButton = Make.Button("KeyResetButton", screen.transform, sm.Inp_ResetBindingButton, "RESET").gameObject;
        Make.Button("KeyCloseButton", screen.transform, sm.Inp_CloseKeyBinding, "CLOSE");
        return screen;
    }

    static void KeyRow(GameObject go)
    {
        KeyContainer row = go.AddComponent<KeyContainer>();
        row.title = Make.Text("Title", go.transform);
        // The button for key slot k calls SetNewKey(k) on its own row, for k from 0 to 2. The
        // empty labels still create Text children.
        row.but1 = Make.Button("Key1", go.transform, () => row.SetNewKey(0), "");
        row.but2 = Make.Button("Key2", go.transform, () => row.SetNewKey(1), "");
        row.but3 = Make.Button("Key3", go.transform, () => row.SetNewKey(2), "");
    }

    /// <summary>
    /// The label shows the widget name; the listener drops the new bool and calls onChange with no
    /// argument.
    /// </summary>
    static Toggle Toggle(string name, Transform parent, UnityAction onChange)
    {
        Toggle t = Make.Go<Toggle>(name, parent);
        Make.Text("Label", t.transform, name);
        t.onValueChanged.AddListener(_ => onChange());
        return t;
    }

    /// <summary>
    /// The listener drops the new value; handlers read the slider themselves.
    /// </summary>
    static Slider Slider(string name, Transform parent, float min, float max, bool whole, UnityAction onChange)
    {
        Slider s = Make.Go<Slider>(name, parent);
        s.minValue = min;
        s.maxValue = max;
        s.wholeNumbers = whole;
        s.onValueChanged.AddListener(_ => onChange());
        return s;
    }

    static Dropdown Drop(string name, Transform parent, List<string> options, UnityAction onChange)
    {
        GameObject go = Make.Go(name, parent);
        // The Image is added before the Dropdown; the Filters tab later makes it the target
        // graphic of one dropdown.
        go.AddComponent<Image>();
        Dropdown d = go.AddComponent<Dropdown>();
        d.captionText = Make.Text("Label", go.transform);
        // An empty options list leaves the dropdown with no entries.
        d.AddOptions(options);
        d.onValueChanged.AddListener(_ => onChange());
        return d;
    }

    /// <summary>
    /// Only onEndEdit is wired, and the typed string is dropped, so the handler must read the
    /// field.
    /// </summary>
    static InputField Field(string name, Transform parent, UnityAction onEndEdit)
    {
        InputField f = Make.Go<InputField>(name, parent);
        f.textComponent = Make.Text("Text", f.transform);
        f.onEndEdit.AddListener(_ => onEndEdit());
        return f;
    }
}
