/*
 * Runs the game's settings menu. On Awake the first instance becomes the static Instance and reads
 * every saved preference into its UI controls. CallAllFunctions then runs the change handlers once
 * so those values reach the live game systems. After that, each UI callback writes its control's
 * value to PlayerPrefs (the language goes to FileBasedPrefs) and applies it to singletons such as
 * GameManager, CameraController and SFXController when they exist. The `initialized` flag keeps
 * click sounds and warning dialogs quiet during loading. Resolution changes, key-binding reset and
 * full reset share one warning dialog, and curWarnType decides what confirming or closing it does.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using InControl;
using Crosstales.BWF;
using Crosstales.BWF.Model;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
	/// <summary>
	/// SelectTab sets this by casting its int argument to the tabs enum, so the enum order must
	/// match the order of tabs_buttons and tabs_objects.
	/// </summary>
	public tabs _tab;
	/// <summary>
	/// Set this before calling WarningShow. WarningClose and WarningConfirm both read it to choose
	/// what to revert or apply.
	/// </summary>
	public SettingsManager.warningType curWarnType = SettingsManager.warningType.resolution;

	[Header("Settings variables")]
	public GameObject warningGo;
	/// <summary>
	/// Dropdown index i maps to resolutions[i]. Saved set_resX/set_resY values are matched against
	/// these entries exactly.
	/// </summary>
	public Vector2[] resolutions;

	/// <summary>
	/// SelectTab indexes tabs_buttons and tabs_objects in parallel, so tabs_objects needs at least
	/// as many entries as tabs_buttons. Entry 2 of tabs_buttons gets focus again after a resolution
	/// dialog ends.
	/// </summary>
	public Image[] tabs_buttons;
	public GameObject[] tabs_objects;
	public Material mobs_material;
	public GameObject def_settings;

	/// <summary>
	/// The last accepted resolution dropdown index. WarningClose reverts to it and WarningConfirm
	/// moves it forward.
	/// </summary>
	private int oldResolutionIndex;

	/// <summary>
	/// Holds the running resolution countdown so that confirm, close or a new resolution change can
	/// stop it.
	/// </summary>
	private IEnumerator tempCoroutine;

    public PlayFabLogin PFL => PlayFabLogin.Instance;

    /// <summary>
    /// Stays false while Initialize loads saved values. While it is false, handlers skip the menu
    /// click sound and WarningShow does nothing.
    /// </summary>
    private bool initialized;
		
	[Header("Settings elements - main")]
	public Dropdown main_language;
	public Toggle main_vibration;
	public Toggle main_autoTarget;
	public Toggle main_countFPS;
	public Toggle main_autoGetDrop;
	public Toggle main_blood;
	public Toggle main_autoSave;
	public Toggle main_autoEquip;
	public Toggle main_destrWithoutWarn;
	public Toggle main_altCursor;
	public Toggle main_targetSelection;
	public Toggle main_hidePassEffs;
	public Texture2D defCursor;
	public Texture2D altCursor;

	[Header("Settings elements - input")]
	public GameObject inp_keyBindingScreen;
	public GameObject inp_keyBindingButton;
	public GameObject inp_keyResetButton;
	public GameObject inp_stickButSettings;
	public Button[] inp_types;
	public GameObject[] inp_typeScreens;
	public Slider inp_stickSens;
	public Slider inp_arrowsSize;
	public Toggle inp_stickFloat;
	public Toggle inp_stickRun;
	public Toggle inp_toggleHideUI;
	public Toggle inp_toggleMinUI;
	public Toggle inp_showTips;
	/// <summary>
	/// The index last passed to Inp_SetInputType. Main_OnChangeAutotarget reads it to decide
	/// whether the change-target button is shown.
	/// </summary>
	public GameManager.InputTypes input_type;

	/// <summary>
	/// Initialize fills UJ and MA from the root's children. The sensitivity and arrow-size handlers
	/// search again if they are still null.
	/// </summary>
	private UltimateJoystick UJ;
	private MovementArrows MA;

	[Header("Settings elements - video")]
	public Dropdown vid_resolutions;
	public Slider vid_brightness;
	public Slider vid_fps;
	public Toggle vid_fullscreen;
	public Toggle vid_vsync;
	public Toggle vid_light;
	public Toggle vid_otherLight;
	public Toggle vid_shadows;
	public Toggle vid_hdr;
	public Toggle vid_blur;
	public Toggle vid_efPoisn;
	public Toggle vid_efDmg;
	public Toggle vid_popups;
	public Toggle vid_otherEffects;
	public Toggle vid_pixelPerfect;

	[Header("Settings elements - camera")]
	public Slider cam_speed;
	public Toggle cam_offset;
	public Toggle cam_shake;

	[Header("Settings elements - sound")]
	public Slider sound_volSound;
	public Slider sound_volMusic;

	[Header("Settings elements - destroy filters")]
	public Toggle destr_enableFilters;
	public Color32 activeTextColor;
	public Color32 deaciveTextColor;
	public Toggle destr_filtEquip;
	public Toggle destr_filtEquipIfBad;
	public Dropdown destr_equipQuality;
	public Slider destr_equipPrice;
	public InputField destr_equipPriceValue;
	public Text[] destr_changeIfEquip;
	public Toggle destr_filtUnused;
	public Toggle destr_unusedArts;
	public Slider destr_unusedPrice;
	public InputField destr_unusedPriceValue;
	public Text[] destr_changeIfUnused;
	
	private List<Color> cols = new List<Color>();
	/// <summary>
	/// Makes SelectTab start UpdDestQuality only on the first visit to the destroy-filters tab.
	/// </summary>
	private bool qualityWasCalled;

	[Header("Settings elements - login")]
	public Toggle login_gpgs;
	public GameObject login_inAccount;
	public GameObject login_noAccount;
	public Button login_buttonChangeName;
	public Button login_buttonChangeNameFinish;
	public Button login_buttonSignUp;
	public InputField login_fieldNewNickname;
	public Text login_onChangeNicknameWarning;
	public Toggle login_CloudSync;
	public Toggle login_autosaveCloud;
	public Toggle login_autosaveLocal;
	
	/// <summary>
	/// Holds the focus for gamepad and keyboard navigation. Initialize and OnEnableMethod find it,
	/// and the dialog and key-binding code move its selection.
	/// </summary>
	private EventSystem ES;

	public static SettingsManager Instance;
	/// <summary>
	/// Only the first SettingsManager becomes Instance and runs Initialize; later copies do nothing
	/// here. Instance must be assigned before Initialize, because Initialize calls
	/// DefaultResoulution through Instance.
	/// </summary>
	public void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			Initialize();

			SelectTab(0);
		}
	}

	/// <summary>
	/// Maps the saved lang index to an I2 LocalizationManager code. 1 gives "ru"; any other value,
	/// including the default 0 for a missing key, gives "en".
	/// </summary>
	public static void UpdateCurrentLocalization()
	{
		int lang = FileBasedPrefs.GetInt("lang", 0);
		switch (lang)
		{
			default:
				LocalizationManager.CurrentLanguageCode = "en";
				break;
			case 1:
				LocalizationManager.CurrentLanguageCode = "ru";
				break;
		}
	}
	/// <summary>
	/// Refreshes ES and puts focus on def_settings so gamepad navigation starts on that element.
	/// </summary>
	public void OnEnableMethod()
	{
		ES = FindObjectOfType<EventSystem>();

		EventSystem.current.SetSelectedGameObject(def_settings);
	}

	/// <summary>
	/// Waits 0.02 s of unscaled time, so it still runs while the game is paused. It then sets the
	/// caption to the plain localized rarity name. value + 1 matches keys itemRare1..4; for
	/// example, value 2 reads "itemRare3_He".
	/// </summary>
	IEnumerator UpdDestQuality()
	{
		qualityWasCalled = true;
		yield return new WaitForSecondsRealtime(0.02f);
		destr_equipQuality.captionText.text = LanguageManager.Instance.GetTextValue("itemRare" + (destr_equipQuality.value + 1) + "_He").ToUpper();
	}
	
	public void ShowSettings(bool show)
	{
		gameObject.SetActive(show);
	}
	/// <summary>
	/// Order matters here. Every control gets its saved value first, then CallAllFunctions applies
	/// them all, and only then is initialized set to true. WarningConfirm calls this again after a
	/// full reset to reload the controls.
	/// </summary>
	void Initialize()
	{
		initialized = false;


		// The language index lives in FileBasedPrefs rather than PlayerPrefs, which is where
		// Main_OnChangeLang writes it.
		main_language.value = FileBasedPrefs.GetInt("lang", 0);
		// Flags are stored as ints, where 1 means on. The second argument applies only when the
		// key was never saved; vibration defaults to on, while autoTarget and fps default to off.
		main_vibration.isOn = PlayerPrefs.GetInt("vibration", 1) == 1;
		main_autoTarget.isOn = PlayerPrefs.GetInt("autoTarget") == 1;
		main_countFPS.isOn = PlayerPrefs.GetInt("fps") == 1;
		main_autoGetDrop.isOn = PlayerPrefs.GetInt("autoloot", 1) == 1;
		main_blood.isOn = PlayerPrefs.GetInt("blood", 1) == 1;
		main_autoEquip.isOn = PlayerPrefs.GetInt("autoEquip", 0) == 1;
		main_destrWithoutWarn.isOn = PlayerPrefs.GetInt("destrWithoutWarning", 0) == 1;
		main_hidePassEffs.isOn = PlayerPrefs.GetInt("hidePassEffs", 0) == 1;
		main_altCursor.isOn = PlayerPrefs.GetInt("aimCursor", 0) == 1;
		main_targetSelection.isOn = PlayerPrefs.GetInt("cursorSelection", 0) == 1;
		
		// main_autoSave and the login toggles are null-checked, so a menu prefab may leave them
		// unassigned.
		if (main_autoSave)
			main_autoSave.isOn = PlayerPrefs.GetInt("Autosave") == 1;
		
		// Defaults to 3 here, while StaticResetAllSettings writes 4.2. The 1.5–7 clamp is applied
		// only to the joystick in Inp_StickSensivity.
		inp_stickSens.value = PlayerPrefs.GetFloat("sens", 3);
		inp_arrowsSize.value = PlayerPrefs.GetFloat("arrows", 1);
		inp_stickFloat.isOn = PlayerPrefs.GetInt("stick", 1) == 1;
		inp_stickRun.isOn = PlayerPrefs.GetInt("run", 0) == 1;
		inp_toggleHideUI.isOn = PlayerPrefs.GetInt("uiHide", 0) == 1;
		inp_toggleMinUI.isOn = PlayerPrefs.GetInt("uiMin", 0) == 1;
		inp_showTips.isOn = PlayerPrefs.GetInt("showInpTips", 1) == 1;

		// GetComponentInChildren without arguments skips inactive objects, so these can be null
		// when the joystick or arrows are absent or disabled.
		UJ = transform.root.GetComponentInChildren<UltimateJoystick>();
		MA = transform.root.GetComponentInChildren<MovementArrows>();

		
		// Runs once per device, because the marker key is written right after. It seeds set_resX/Y
		// with the resolutions entry closest to defRes_X/Y or the current screen size.
		// DefaultResoulution also moves the dropdown, but InitResolutions sets it again next.
		if (!PlayerPrefs.HasKey("1.21.5_resetRes"))
		{
			int i = Instance.DefaultResoulution();
			PlayerPrefs.SetInt("set_resX", (int)Instance.resolutions[i].x);
			PlayerPrefs.SetInt("set_resY", (int)Instance.resolutions[i].y);
			
			PlayerPrefs.SetInt("1.21.5_resetRes", 1);
		}
		
		// Must run before CallAllFunctions, which ends with SetScreenResolution reading
		// vid_resolutions.value.
		InitResolutions();
		

		vid_brightness.value = PlayerPrefs.GetFloat("set_brightness", 5);
		// set_fps stores a choice index from 0 to 3, not a frame rate. Vid_SetFPS maps the index
		// to a rate.
		vid_fps.value = PlayerPrefs.GetInt("set_fps");
		vid_fullscreen.isOn = PlayerPrefs.GetInt("set_fullscreen", 1) == 1;
		vid_vsync.isOn = PlayerPrefs.GetInt("set_vsync") == 1;
		vid_light.isOn = PlayerPrefs.GetInt("set_light") == 1;
		vid_otherLight.isOn = PlayerPrefs.GetInt("set_otherLight") == 1;
		vid_shadows.isOn = PlayerPrefs.GetInt("set_shadows", 0) == 1;
		vid_hdr.isOn = PlayerPrefs.GetInt("set_hdr", 0) == 1;
		vid_blur.isOn = PlayerPrefs.GetInt("set_blur", 1) == 1;
		vid_efPoisn.isOn = PlayerPrefs.GetInt("set_efPoisn", 1) == 1;
		vid_efDmg.isOn = PlayerPrefs.GetInt("set_efDmg", 1) == 1;
		vid_popups.isOn = PlayerPrefs.GetInt("set_popups", 1) == 1;
		vid_otherEffects.isOn = PlayerPrefs.GetInt("set_otherEffs", 1) == 1;

		// The stored default 0.085 lies below the 0.2–1 range, so a fresh install shows 0.2.
		// Cam_OnChangeSpeed then saves the clamped value back.
		cam_speed.value = Mathf.Clamp(PlayerPrefs.GetFloat("CamSmooth", 0.085f), 0.2f, 1f);
		cam_offset.isOn = PlayerPrefs.GetInt("camSmart", 1) == 1;
		cam_shake.isOn = PlayerPrefs.GetInt("camShake", 1) == 1;

		sound_volSound.value = PlayerPrefs.GetFloat("sound", 1);
		sound_volMusic.value = PlayerPrefs.GetFloat("music", 0.8f);

		destr_enableFilters.isOn = PlayerPrefs.GetInt("set_destrFilters", 0) == 1;
		// Fills the four quality options before the saved quality index (0–3) is assigned, so that
		// index has an option to point at.
		Destr_Init();
		destr_filtEquip.isOn = PlayerPrefs.GetInt("set_destrFiltEquip", 0) == 1;
		destr_filtEquipIfBad.isOn = PlayerPrefs.GetInt("destr_filtEquipIfBad", 1) == 1;
		destr_equipPrice.value = PlayerPrefs.GetInt("set_destrFiltEquip_price", 50);
		// The text shows the raw saved price. Destr_InputEquipPrice, run later from
		// CallAllFunctions, clamps it to 50–1000.
		destr_equipPriceValue.text = PlayerPrefs.GetInt("set_destrFiltEquip_price", 50).ToString();
		destr_equipQuality.value = PlayerPrefs.GetInt("set_destrFiltEquip_quality", 0);
		destr_filtUnused.isOn = PlayerPrefs.GetInt("set_destrFiltUnused", 0) == 1;
		destr_unusedPrice.value = PlayerPrefs.GetInt("set_destrFiltUnused_price", 50);
		destr_unusedPriceValue.text = PlayerPrefs.GetInt("set_destrFiltUnused_price", 50).ToString();
		destr_unusedArts.isOn = PlayerPrefs.GetInt("destrUnusedArts", 0) == 1;

		if (login_gpgs)
			login_gpgs.isOn = PlayerPrefs.GetInt("set_logToGpgs", 1) == 1;

		if (login_CloudSync)
			login_CloudSync.isOn = PlayerPrefs.GetInt("set_CloudSync", 1) == 1;

		if (login_autosaveCloud)
			login_autosaveCloud.isOn = PlayerPrefs.GetInt("set_autosaveCloud", FileBasedPrefs.GetInt("guildLvl", 0) > 10 ? 1 : 0) == 1;

		if (login_autosaveLocal)
			login_autosaveLocal.isOn = PlayerPrefs.GetInt("set_autosaveLocal", FileBasedPrefs.GetInt("guildLvl", 0) > 10 ? 1 : 0) == 1;

		// Puts the nickname UI in its idle state: warning cleared, edit field and finish button
		// hidden, sign-up button shown.
		if (login_onChangeNicknameWarning)
			login_onChangeNicknameWarning.text = "";
		if (login_fieldNewNickname)
			login_fieldNewNickname.gameObject.SetActive(false);
		if (login_buttonChangeNameFinish)
			login_buttonChangeNameFinish.gameObject.SetActive(false);
		if (login_buttonSignUp)
			login_buttonSignUp.gameObject.SetActive(true);

		// Runs while initialized is still false, so no handler plays a sound. The resolution is
		// applied through SetScreenResolution, which opens no dialog.
		CallAllFunctions();

		warningGo.SetActive(false);
		
		inp_keyBindingScreen.SetActive(false);
		
		// From here on, handlers play the click sound and WarningShow can open the dialog.
		initialized = true;

		ES = FindObjectOfType<EventSystem>();
	}

	/// <summary>
	/// Runs the apply handlers group by group. Each one reads its control, saves the preference and
	/// pushes it to whatever game objects exist.
	/// </summary>
	public void CallAllFunctions()
	{
		Main_OnChangeLang();
		Main_OnChangeVibration();
		Main_OnChangeAutotarget();
		Main_OnChangeDirectionArrow();
		Main_OnChangeMonsterCounter();
		Main_OnChangeFPSCounter();
		Main_OnChangeAimCursor();
		Main_OnChangeHidePassEffs();
		
		Destr_EnableFilters();
		Destr_EquipToggle();
		Destr_DropdownEquipQuality();
		// The slider handler writes clamped text, then the input handler parses that text, clamps
		// it again and writes it back to the slider. The saved price therefore ends up within
		// 50–1000 after load.
		Destr_SliderEquipPrice();
		Destr_InputEquipPrice();
		Destr_EquipChangePrice();
		Destr_UnusedToggle();
		Destr_UnusedArtifacts();
		Destr_SliderUnusedPrice();
		Destr_InputUnusedPrice();

		// Passes the saved input index, which then equals PlayerPrefs "input". The branches that
		// force auto-target on or off are skipped, so the loaded autoTarget value stays.
		Inp_SetInputType(PlayerPrefs.GetInt("input"));
		// Inp_GamepadUI_hide already calls Inp_GamepadUI_min itself, so the minimise state is
		// applied twice here.
		Inp_GamepadUI_hide();
		Inp_GamepadUI_min();
		Inp_RotateToMouse();
		Inp_StickFloat();
		Inp_StickRun();
		Inp_StickSensivity();
		Inp_ArrowsSize();

		Vid_Brigtness();
		Vid_SetFPS();
		Vid_SetFullscreen();
		Vid_VSync();
		Vid_SetLight();
		Vid_SetOtherLight();
		Vid_SetCreaturesShadows();
		Vid_Blur();
		Vid_EfPois();
		Vid_EfDmg();
		Vid_Popups();
		Vid_OtherEffects();

		Cam_OnChangeSpeed();
		Cam_FollowDirection();
		Cam_Shake();

		Sound_ChangeVolumeSound();
		Sound_ChangeVolumeMusic();

		// Runs last so the resolution uses the dropdown value set in InitResolutions. It also
		// reloads the stick settings in GameManager.
		SetScreenResolution();
	}

	/// <summary>
	/// Applies resolutions[vid_resolutions.value] at once, with no confirmation. GameManager is
	/// found through Instance or, failing that, through the "GameController" tag.
	/// </summary>
	void SetScreenResolution()
	{
		Screen.SetResolution((int)resolutions[vid_resolutions.value].x, (int)resolutions[vid_resolutions.value].y, vid_fullscreen.isOn);
		if(GameManager.Instance || GameObject.FindGameObjectWithTag("GameController"))
			(GameManager.Instance ?? GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>()).LoadStickSettings();
	}
	/// <summary>
	/// Builds "WxH" labels and selects the entry equal to the saved set_resX/Y, falling back to the
	/// current screen size. If no entry matches, index 0 is chosen; if several match, the last one
	/// wins. For example, saved 1920x1080 with resolutions[3] = (1920,1080) selects 3.
	/// </summary>
	void InitResolutions()
	{
		List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();

		Vector2 res = Vector2.zero;
		res.x = PlayerPrefs.GetInt("set_resX", Screen.currentResolution.width);
		res.y = PlayerPrefs.GetInt("set_resY", Screen.currentResolution.height);

		int opt = 0;
		int newValue = 0;
		for (int i = 0; i < resolutions.Length; i++)
		{
			if (res == resolutions[i])
			{
				newValue = opt;
			}

			options.Add(new Dropdown.OptionData(resolutions[i].x + "x" + resolutions[i].y));
			opt++;
		}

		vid_resolutions.options = options;
		vid_resolutions.value = newValue;
		oldResolutionIndex = newValue;
	}

	/// <summary>
	/// Only opens the confirmation dialog. The reset itself happens in WarningConfirm.
	/// </summary>
	public void ResetAllSettings()
	{
		curWarnType = SettingsManager.warningType.main_reset;
		WarningShow();
	}

	/// <summary>
	/// Static, so it can run without a SettingsManager. It writes default values to PlayerPrefs
	/// only and leaves the UI controls unchanged; WarningConfirm calls Initialize afterwards to
	/// reload them. The FileBasedPrefs language and the login keys are not touched.
	/// </summary>
	public static void StaticResetAllSettings()
	{
		PlayerPrefs.SetInt("autoTarget", 0);
		PlayerPrefs.SetInt("input", 3);
		PlayerPrefs.SetInt("set_otherLight", 1);
		PlayerPrefs.SetInt("set_blur", 1);
		PlayerPrefs.SetInt("autoloot", 1);
		PlayerPrefs.SetInt("autoEquip", 0);
		PlayerPrefs.SetInt("autoDestroy", 0);
		PlayerPrefs.SetInt("set_vsync", 0);
		PlayerPrefs.GetInt("cursorSelection", 1);
		PlayerPrefs.SetInt("vibration", 1);
		PlayerPrefs.SetInt("dirArrow", 1);
		PlayerPrefs.SetInt("uiMobsC", 1);
		PlayerPrefs.SetInt("fps", 0);
		PlayerPrefs.SetInt("Autosave", 1);
		PlayerPrefs.SetInt("hidePassEffs", 0);
		PlayerPrefs.SetInt("set_destrFilters", 0);
		PlayerPrefs.SetInt("set_destrFiltEquip", 0);
		PlayerPrefs.SetInt("destr_filtEquipIfBad", 1);
		PlayerPrefs.SetInt("set_destrFiltEquip_price", 50);
		PlayerPrefs.SetInt("set_destrFiltEquip_quality", 0);
		PlayerPrefs.SetInt("set_destrFiltUnused", 0);
		PlayerPrefs.SetInt("set_destrFiltUnused_price", 50);
		PlayerPrefs.SetInt("destrUnusedArts", 0);
		PlayerPrefs.SetFloat("sens", 4.2f);
		PlayerPrefs.SetFloat("arrows", 1);
		PlayerPrefs.SetInt("stick", 1);
		PlayerPrefs.SetInt("run", 0);
		PlayerPrefs.SetInt("uiHide", 0);
		PlayerPrefs.SetInt("uiMin", 1);
		PlayerPrefs.SetInt("showInpTips", 1);
		

		// With i set to 1, the else branch runs. It takes the resolution from Instance's nearest
		// default, or 1920x1080 with HDR on when no instance exists.
		int i = 1;
		PlayerPrefs.SetInt("set_fps", 1);
		if (i == 0)
		{
			PlayerPrefs.SetInt("set_hdr", 0);
			PlayerPrefs.SetInt("set_light", 0);
			PlayerPrefs.SetInt("set_otherEffs", 0);
		}
		else
		{
			if (Instance)
			{
				// On a live instance this also moves the resolution dropdown and resets
				// TipOnSelect vectors, as DefaultResoulution does.
				int newI = Instance.DefaultResoulution();
				PlayerPrefs.SetInt("set_resX", (int)Instance.resolutions[newI].x);
				PlayerPrefs.SetInt("set_resY", (int)Instance.resolutions[newI].y);
			}
			else
			{
				PlayerPrefs.SetInt("set_resX", 1920);
				PlayerPrefs.SetInt("set_resY", 1080);
				PlayerPrefs.SetInt("set_hdr", 1);
			}

			PlayerPrefs.SetInt("set_otherEffs", 1);
			PlayerPrefs.SetInt("set_light", 1);
		}
		
		PlayerPrefs.SetInt("blood", 1);
		PlayerPrefs.SetInt("set_fullscreen", 1);
		
		PlayerPrefs.SetInt("set_efPoisn", 1);
		PlayerPrefs.SetInt("set_efDmg", 1);
		PlayerPrefs.SetInt("set_popups", 1);
		PlayerPrefs.SetInt("set_popFloat", 1);
		
		PlayerPrefs.SetFloat("CamSmooth", 0.085f);
		
		PlayerPrefs.SetInt("camSmart", 1);
		PlayerPrefs.SetInt("camShake", 1);
		
		PlayerPrefs.SetFloat("sound", 0.8f);
		PlayerPrefs.SetFloat("music", 0.65f);
		
		// Applies the resolution just written. The 1280x800 fallback applies only when those keys
		// are missing, and the branch above has just written them.
		Screen.SetResolution(PlayerPrefs.GetInt("set_resX", 1280), PlayerPrefs.GetInt("set_resY", 800), PlayerPrefs.GetInt("set_fullscreen", 1) == 1);
		
		Debug.Log("RESETED");
	}

	/// <summary>
	/// Finds the entry nearest to defRes_X/Y (or the current screen size) by the sum of absolute
	/// width and height differences. The loop runs from last to first with a strict &lt;, so on a
	/// tie the lower index wins. For example, a 1366x768 target scores 134 against 1280x720 and 366
	/// against 1600x900, so 1280x720 is chosen. curAspect is only logged.
	/// </summary>
	public int DefaultResoulution()
	{
		int index = 0;
		
		int resX = PlayerPrefs.GetInt("defRes_X", Screen.currentResolution.width);
		int resY = PlayerPrefs.GetInt("defRes_Y", Screen.currentResolution.height);
		float curAspect = resX / (float)resY;
		Debug.Log("Def Res - aspect: " + curAspect);
		float delta = 9999;
		for (int i = resolutions.Length - 1; i >= 0; i--)
		{
			Debug.Log("Def Res - curRes: " + resolutions[i]);
			if (Mathf.Abs(resX - resolutions[i].x) + Mathf.Abs(resY - resolutions[i].y) < delta)
			{
				delta = Mathf.Abs(resX - resolutions[i].x) + Mathf.Abs(resY - resolutions[i].y);
				index = i;
			}
		}

		Debug.Log(" - MIN RESOLUTION: " + resolutions[index]);
		vid_resolutions.value = index;

		// Calls ResetTempVector on every TipOnSelect in the scene after the dropdown selection
		// changes.
		foreach (var tip in FindObjectsOfType<TipOnSelect>())
		{
			tip.ResetTempVector();
		}
		
		return index;
	}

	/// <summary>
	/// Tints the chosen button white and the others grey, and activates only the matching panel.
	/// With the tabs enum, 5 is destroyFilters.
	/// </summary>
	public void SelectTab(int tab)
	{
		for (int i = 0; i < tabs_buttons.Length; i++)
		{
			tabs_buttons[i].color = i == tab ? Color.white : Color.grey;
			tabs_objects[i].SetActive(i == tab);
		}

		_tab = (tabs)tab;
		
		// The first visit to the destroy-filters tab starts UpdDestQuality, which rewrites the
		// quality caption after a short delay.
		if (_tab == tabs.destroyFilters && !qualityWasCalled)
			StartCoroutine(UpdDestQuality());
	}

	/// <summary>
	/// Index 1 selects Russian and anything else English in SmartLocalization. The index is saved
	/// to FileBasedPrefs, GameManager's text is refreshed, and I2 is synced last.
	/// UpdateCurrentLocalization reads the saved pref, so the save must come first.
	/// </summary>
	public void Main_OnChangeLang()
	{
		// Every handler with this guard plays the menu click only after Initialize has finished,
		// and only when an SFXController exists.
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		int i = main_language.value;
		if (i == 1)
		{
			LanguageManager.Instance.ChangeLanguage("ru-RU");
		}
		else
		{
			LanguageManager.Instance.ChangeLanguage("en-US");
		}

		FileBasedPrefs.SetInt("lang", main_language.value);
		if (GameManager.Instance)
			GameManager.Instance.UpdateTranslation();

		UpdateCurrentLocalization();
	}

	public void Main_OnChangeVibration()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("vibration", main_vibration.isOn ? 1 : 0);

		// Pushes the value just saved to PlayerInputManager, which exists only in some scenes.
		if (PlayerInputManager.Instance)
			PlayerInputManager.Instance.vibration = PlayerPrefs.GetInt("vibration", 1) == 1;
	}

	public void Main_OnChangeBlood()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("blood", main_blood.isOn ? 1 : 0);
		// Clears existing blood only when the toggle is turned off inside a game scene; turning it
		// on clears nothing. BloodManager.Instance is used without a check once GameManager
		// exists.
		if(GameManager.Instance && !main_blood.isOn)
			BloodManager.Instance.BloodListClear();
	}

	public void Main_OnChangeAutotarget()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		if (GameManager.Instance)
		{
			GameManager.Instance.autoTarget = main_autoTarget.isOn;
			// The change-target button appears only for GAMEPAD or ARROWS input with auto-target
			// off. The fallback branch without Instance sets only autoTarget.
			GameManager.Instance.sensChangeTargetButton.SetActive((input_type == GameManager.InputTypes.GAMEPAD || input_type == GameManager.InputTypes.ARROWS) && !main_autoTarget.isOn);
		}
		else if (FindObjectOfType<GameManager>())
		{
			FindObjectOfType<GameManager>().autoTarget = main_autoTarget.isOn;
		}

		PlayerPrefs.SetInt("autoTarget", main_autoTarget.isOn ? 1 : 0);
	}

	public void Main_OnChangeDirectionArrow()
	{
	}

	public void Main_OnChangeMonsterCounter()
	{
	}

	public void Main_OnChangeFPSCounter()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		if (GameManager.Instance)
		{
			GameManager.Instance.showFPS = main_countFPS.isOn;
		}
		else if(GameObject.FindGameObjectWithTag("GameController"))
		{
			// Without GameManager.Instance, looks up the object tagged "GameController" and reads
			// its GameManager component.
			GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().showFPS = main_countFPS.isOn;
		}

		PlayerPrefs.SetInt("fps", main_countFPS.isOn ? 1 : 0);
	}

	public void Main_OnChangeAutoloot()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("autoloot", main_autoGetDrop.isOn ? 1 : 0);
	}

	public void Main_OnChangeAutoSave()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("Autosave", main_autoSave.isOn ? 1 : 0);
	}
	public void Main_OnChangeAutoEquip()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("autoEquip", main_autoEquip.isOn ? 1 : 0);
	}
	public void Main_OnChangeAutoDestroy()
	{
	}
	public void Main_OnChangeDestroyWithoutWarning()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("destrWithoutWarning", main_destrWithoutWarn.isOn ? 1 : 0);
	}

	public void Main_OnChangeAimCursor()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("aimCursor", main_altCursor.isOn ? 1 : 0);
		// The alternate cursor gets a hotspot at (64,64) when it differs from the default cursor;
		// otherwise the hotspot is the top-left corner.
		Cursor.SetCursor(main_altCursor.isOn ? altCursor : defCursor, main_altCursor.isOn && altCursor != defCursor ? new Vector2(64, 64) : Vector2.zero, CursorMode.Auto);
	}

	public void Main_OnChangeCursorSelection()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("cursorSelection", main_targetSelection.isOn ? 1 : 0);
	}
	public void Main_OnChangeHidePassEffs()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("hidePassEffs", main_hidePassEffs.isOn ? 1 : 0);
		if (PlayerInputManager.Instance)
			PlayerInputManager.Instance.UpdateBuffsList();
	}

	public void Inp_StickFloat()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		// Searches the scene each time, rather than using the cached UJ, then calls
		// UpdatePositioning to apply dynamic positioning.
		UltimateJoystick UJ = FindObjectOfType<UltimateJoystick>();
		if (UJ)
		{
			UJ.dynamicPositioning = inp_stickFloat.isOn;
			UJ.UpdatePositioning();
		}

		PlayerPrefs.SetInt("stick", inp_stickFloat.isOn ? 1 : 0);
	}

	public void Inp_StickRun()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);
		
		// Uses the cached UJ. If none was found, only the preference is saved.
		if (UJ)
		{
			UJ.stickRun = inp_stickRun.isOn;
		}

		PlayerPrefs.SetInt("run", inp_stickRun.isOn ? 1 : 0);
	}

	/// <summary>
	/// Outside a game scene, where there is no GameManager, hides the stick-position settings
	/// button instead.
	/// </summary>
	public void Inp_StickPosSettings()
	{
		if (GameManager.Instance)
		{
			GameManager.Instance.StickSettings(true);
		}
		else
		{
			inp_stickButSettings.SetActive(false);
		}
	}

	/// <summary>
	/// The joystick gets the value clamped to 1.5–7, while the raw slider value is saved. For
	/// example, 8 gives radiusModifier 7 but stores 8.
	/// </summary>
	public void Inp_StickSensivity()
	{
		if (!UJ)
			UJ = transform.root.GetComponentInChildren<UltimateJoystick>();
		
		if (UJ)
		{
			UJ.radiusModifier = Mathf.Clamp(inp_stickSens.value, 1.5f, 7);
			UJ.UpdatePositioning();
		}

		PlayerPrefs.SetFloat("sens", inp_stickSens.value);
	}
	public void Inp_ArrowsSize()
	{
		if (!MA)
			MA = transform.root.GetComponentInChildren<MovementArrows>();
		
		// The arrows scale uniformly by the slider value clamped to 0.5–1.5; the raw value is
		// saved.
		if (MA)
			MA.transform.localScale = Vector3.one * Mathf.Clamp(inp_arrowsSize.value, 0.5f, 1.5f);

		PlayerPrefs.SetFloat("arrows", inp_arrowsSize.value);
	}
	
	/// <summary>
	/// Highlights button `index` and shows screen `index`. Indices 2 and 3 both also show screen 2,
	/// so inp_typeScreens needs at least three entries.
	/// </summary>
	public void Inp_SetInputType(int index)
	{
		for (int i = 0; i < inp_types.Length; i++)
		{
			inp_types[i].GetComponent<Image>().color = i == index ? new Color(1, 1, 1, 1) : new Color(0.6f, 0.6f, 0.5f, 1);
			inp_typeScreens[i].SetActive(i == index);
		}

		if (index == 2 || index == 3)
		{
			inp_typeScreens[2].SetActive(true);
		}

		// Only a change from the saved type forces auto-target: types 0–2 turn it on and type 3
		// turns it off. This comparison must run before "input" is overwritten below.
		if (index <= 2)
		{
			if (PlayerPrefs.GetInt("input") != index)
			{
				main_autoTarget.isOn = true;
			}
		}

		if (index == 3)
		{
			if (PlayerPrefs.GetInt("input") != index)
			{
				main_autoTarget.isOn = false;
			}
		}

		Main_OnChangeAutotarget();
		
		PlayerPrefs.SetInt("input", index);
		// Each ActiveIfGamepad has OnEnable called only after the new input type has been saved.
		foreach (var ag in FindObjectsOfType<ActiveIfGamepad>())
		{
			ag.OnEnable();
		}
		
		if (GameManager.Instance)
			GameManager.Instance.ChangeInputType(index);

		input_type = (GameManager.InputTypes)index;
		Inp_ControlTips();
	}
	/// <summary>
	/// In a game scene with input type above 1, hiding turns off both inputGO[2] and inputGO[3].
	/// While hiding is on, the minimise toggle is locked; calling the min handler afterwards
	/// restores the right panel when hiding is turned off.
	/// </summary>
	public void Inp_GamepadUI_hide()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		if (GameManager.Instance && PlayerPrefs.GetInt("input") > 1)
		{
			GameManager.Instance.inputGO[2].SetActive(!inp_toggleHideUI.isOn);
			GameManager.Instance.inputGO[3].SetActive(!inp_toggleHideUI.isOn);
		}
		
		PlayerPrefs.SetInt("uiHide", inp_toggleHideUI.isOn ? 1 : 0);

		if (inp_toggleHideUI.isOn)
			inp_toggleMinUI.interactable = false;
		else
			inp_toggleMinUI.interactable = true;

		Inp_GamepadUI_min();
	}
	public void Inp_GamepadUI_min()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		// When the UI is not hidden, exactly one of the two panels shows. For example, minimise on
		// leaves [2] off and [3] on.
		if (!inp_toggleHideUI.isOn && GameManager.Instance && PlayerPrefs.GetInt("input") > 1)
		{
			GameManager.Instance.inputGO[2].SetActive(!inp_toggleMinUI.isOn);
			GameManager.Instance.inputGO[3].SetActive(inp_toggleMinUI.isOn);
		}

		PlayerPrefs.SetInt("uiMin", inp_toggleMinUI.isOn ? 1 : 0);
	}

	public void Inp_ControlTips()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		if (ControlTips.Instance)
		{
			ControlTips.Instance.UpdateWithSettings();
		}

		PlayerPrefs.SetInt("showInpTips", inp_showTips.isOn ? 1 : 0);
	}
	
	public void Inp_RotateToMouse()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);
	}

	/// <summary>
	/// Opens the binding screen and gives focus to the first button under KeyBinding_UI's
	/// container.
	/// </summary>
	public void Inp_ButKeyBinding()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		inp_keyBindingScreen.SetActive(true);
		ES.SetSelectedGameObject(FindObjectOfType<KeyBinding_UI>().ContainerTransform.GetChild(0).gameObject.GetComponentInChildren<Button>().gameObject);
	}
	/// <summary>
	/// Closing the screen saves the bindings and returns focus to the binding button.
	/// </summary>
	public void Inp_CloseKeyBinding()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		inp_keyBindingScreen.SetActive(false);
		ES.SetSelectedGameObject(inp_keyBindingButton.GetComponentInChildren<Button>().gameObject);
		KeyBinding.Instance.SaveBindings();
	}

	public void Inp_ResetKeyBinding()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		// Removes the bindings, then rebuilds the KeyBinding_UI list to show the result.
		KeyBinding.Instance.Button_RemoveBinding();
		FindObjectOfType<KeyBinding_UI>().Initialize();
	}

	public void Inp_ResetBindingButton()
	{
		curWarnType = SettingsManager.warningType.input_reset;
		WarningShow();
	}

	/// <summary>
	/// Applies the new resolution right away but does not save it. The dialog's ten-second
	/// countdown then reverts to oldResolutionIndex unless WarningConfirm runs first.
	/// </summary>
	public void Vid_SetResolution()
	{
		Screen.SetResolution((int)resolutions[vid_resolutions.value].x, (int)resolutions[vid_resolutions.value].y, vid_fullscreen.isOn);
		curWarnType = SettingsManager.warningType.resolution;
		WarningShow();

		foreach (var tip in FindObjectsOfType<TipOnSelect>())
		{
			tip.ResetTempVector();
		}
	}

	public void Vid_Brigtness()
	{
		if (CameraController.Instance)
		{
			// A brightness of 0 disables the effect. Otherwise the intensity is 2 + value/10; for
			// example, the default 5 gives 2.5.
			if (vid_brightness.value == 0)
			{
				CameraController.Instance.brigtness.enabled = false;
			}
			else
			{
				CameraController.Instance.brigtness.enabled = true;
				CameraController.Instance.brigtness.intensity = 2 + vid_brightness.value/10f;
			}
		}

		PlayerPrefs.SetFloat("set_brightness", vid_brightness.value);
	}
	public void Vid_SetFPS()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		// Choice index to frame rate: 1 gives 60, 2 gives 144, 3 gives 240, and 0 or any other
		// value gives 30. The index, not the rate, is saved.
		int newFps = 30;
		if (vid_fps.value == 1)
			newFps = 60;
		else if (vid_fps.value == 2)
			newFps = 144;
		else if (vid_fps.value == 3)
			newFps = 240;
		
		PlayerPrefs.SetInt("set_fps", (int)vid_fps.value);
		Application.targetFrameRate = newFps;
	}
	public void Vid_SetFullscreen()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		Screen.fullScreen = vid_fullscreen.isOn;
		PlayerPrefs.SetInt("set_fullscreen", vid_fullscreen.isOn ? 1 : 0);
	}
	public void Vid_VSync()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_vsync", vid_vsync.isOn ? 1 : 0);
	}
	public void Vid_SetLight()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		if (CameraController.Instance && CameraController.Instance.GetComponent<SFRenderer>())
			CameraController.Instance.GetComponent<SFRenderer>().shadows = vid_light.isOn;
		PlayerPrefs.SetInt("set_light", vid_light.isOn ? 1 : 0);

		// When lighting is off, the other-light toggle is forced off and locked. When lighting is
		// on, the toggle shows the saved set_otherLight value again.
		vid_otherLight.isOn = vid_light.isOn ? PlayerPrefs.GetInt("set_otherLight") == 1 : false;
		vid_otherLight.interactable = vid_light.isOn;
	}
	public void Vid_SetOtherLight()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		if(GameManager.Instance)
		{
			// Enables or disables the SFLight under every object tagged "OtherLight", which only
			// happens inside a game scene.
			GameObject[] otherLights = GameObject.FindGameObjectsWithTag("OtherLight");
			if (otherLights != null && otherLights.Length > 0)
				foreach (var ol in otherLights)
				{
					if(ol.GetComponentInChildren<SFLight>())
						ol.GetComponentInChildren<SFLight>().enabled = vid_otherLight.isOn;
				}
			
			// The player is found through Player_Mine(true) or the "Player" tag. Its light is set
			// to 0.76 with other lights on and 0.9 with them off.
			GameObject playerGo = GameManager.Instance.Player_Mine(true) ? GameManager.Instance.Player_Mine(true).gameObject : GameObject.FindGameObjectWithTag("Player");
			if(playerGo)
				playerGo.GetComponentInChildren<SFLight>().intensity = vid_otherLight.isOn ? 0.76f : 0.9f;
		}

		PlayerPrefs.SetInt("set_otherLight", vid_otherLight.isOn ? 1 : 0);
	}
	public void Vid_SetCreaturesShadows()
	{
		// Applies only to Mob objects present now.
		foreach(var mob in FindObjectsOfType<Mob>())
		{
			mob.EnableShadows(vid_shadows.isOn);
		}

		PlayerPrefs.SetInt("set_shadows", vid_shadows.isOn ? 1 : 0);
	}
	public void Vid_HDR()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_hdr", vid_hdr.isOn ? 1 : 0);
		if (Camera.main)
			Camera.main.allowHDR = vid_hdr.isOn;
	}
	public void Vid_Blur()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_blur", vid_blur.isOn ? 1 : 0);
		if (CameraController.Instance)
		{
			CameraController.Instance.blur.enabled = vid_blur.isOn;
		}
		else if (FindObjectOfType<CameraController>())
		{
			FindObjectOfType<CameraController>().blur.enabled = vid_blur.isOn;
		}

		if (GameManager.Instance)
		{
			// BlackScreen is shown exactly when blur is off, so one of the two is always in use.
			GameManager.Instance.BlackScreen.SetActive(!vid_blur.isOn);
		}
		else if (FindObjectOfType<GameManager>())
		{
			FindObjectOfType<GameManager>().BlackScreen.SetActive(!vid_blur.isOn);
		}
	}
	public void Vid_EfPois()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_efPoisn", vid_efPoisn.isOn ? 1 : 0);
	}
	public void Vid_EfDmg()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_efDmg", vid_efDmg.isOn ? 1 : 0);
	}
	public void Vid_Popups()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_popups", vid_popups.isOn ? 1 : 0);
		
		if(FindObjectOfType<PopupTextManager>())
			FindObjectOfType<PopupTextManager>().showPopup = vid_popups.isOn;
	}
	public void Vid_PopFloat()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);
	}
	public void Vid_OtherEffects()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_otherEffs", vid_otherEffects.isOn ? 1 : 0);

	}
	
	public void Vid_PixelPerfect()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_pixelPerfect", vid_pixelPerfect.isOn ? 1 : 0);
	}
	
	public void Cam_OnChangeSpeed()
	{
		if (CameraController.Instance)
		{
			// Camera smoothing is clamped to 0.2–1 before it is applied and before it is saved.
			CameraController.Instance.smooth = Mathf.Clamp(cam_speed.value, 0.2f, 1f);
		}
		else if (FindObjectOfType<CameraController>())
		{
			FindObjectOfType<CameraController>().smooth = Mathf.Clamp(cam_speed.value, 0.2f, 1f);
		}
		
		PlayerPrefs.SetFloat("CamSmooth", Mathf.Clamp(cam_speed.value, 0.2f, 1f));
	}

	public void Cam_FollowDirection()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		if (CameraController.Instance)
		{
			CameraController.Instance.smartCamera = cam_offset.isOn;
		}
		else if (FindObjectOfType<CameraController>())
		{
			FindObjectOfType<CameraController>().smartCamera = cam_offset.isOn;
		}
		
		PlayerPrefs.SetInt("camSmart", cam_offset.isOn ? 1 : 0);
	}

	public void Cam_Shake()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		if (CameraController.Instance)
		{
			CameraController.Instance.shake = cam_shake.isOn;
		}
		else if (FindObjectOfType<CameraController>())
		{
			FindObjectOfType<CameraController>().shake = cam_shake.isOn;
		}

		PlayerPrefs.SetInt("camShake", cam_shake.isOn ? 1 : 0);
	}
	
	public void Sound_ChangeVolumeSound()
	{
		if (SFXController.Instance)
		{
			SFXController.Instance.ChangeVolumeSound(sound_volSound.value);
		}
		else if(FindObjectOfType<SFXController>())
		{
			FindObjectOfType<SFXController>().ChangeVolumeSound(sound_volSound.value);
		}

		PlayerPrefs.SetFloat("sound", sound_volSound.value);
	}
	public void Sound_ChangeVolumeMusic()
	{
		if (MusicController.Instance)
		{
			MusicController.Instance.ChangeVolumeMusic(sound_volMusic.value);
		}
		else if(FindObjectOfType<MusicController>())
		{
			FindObjectOfType<MusicController>().ChangeVolumeMusic(sound_volMusic.value);
		}
		
		PlayerPrefs.SetFloat("music", sound_volMusic.value);
	}


	/// <summary>
	/// Rebuilds the four rarity options on every Initialize. Each is the localized, upper-cased
	/// name in its own colour tag, and position 0–3 maps to key itemRare1..4.
	/// </summary>
	public void Destr_Init()
	{
		List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();

		options.Add(new Dropdown.OptionData("<color=#FF6D00>" + LanguageManager.Instance.GetTextValue("itemRare1_He").ToUpper() + "</color>"));
		options.Add(new Dropdown.OptionData("<color=#FF3100>" + LanguageManager.Instance.GetTextValue("itemRare2_He").ToUpper() + "</color>"));
		options.Add(new Dropdown.OptionData("<color=#FF00C5>" + LanguageManager.Instance.GetTextValue("itemRare3_He").ToUpper() + "</color>"));
		options.Add(new Dropdown.OptionData("<color=#007FFF>" + LanguageManager.Instance.GetTextValue("itemRare4_He").ToUpper() + "</color>"));

		destr_equipQuality.ClearOptions();
		destr_equipQuality.AddOptions(options);
	}

	public void Destr_EnableFilters()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_destrFilters", destr_enableFilters.isOn ? 1 : 0);

		destr_filtEquip.interactable = destr_enableFilters.isOn;
		destr_filtEquip.GetComponentInChildren<Text>().color = destr_enableFilters.isOn ? Color.white : Color.grey;
		destr_filtEquipIfBad.interactable = destr_enableFilters.isOn && destr_filtEquip.isOn;
		destr_equipPrice.interactable = destr_enableFilters.isOn && destr_filtEquip.isOn;
		destr_equipPriceValue.interactable = destr_enableFilters.isOn && destr_filtEquip.isOn;
		destr_equipQuality.interactable = destr_enableFilters.isOn && destr_filtEquip.isOn;
		destr_filtUnused.interactable = destr_enableFilters.isOn;
		destr_filtUnused.GetComponentInChildren<Text>().color = destr_enableFilters.isOn ? Color.white : Color.grey;
		destr_unusedPrice.interactable = destr_enableFilters.isOn && destr_filtUnused.isOn;
		destr_unusedPriceValue.interactable = destr_enableFilters.isOn && destr_filtUnused.isOn;
		destr_unusedArts.interactable = destr_enableFilters.isOn && destr_filtUnused.isOn;

		foreach (var text in destr_changeIfEquip)
		{
			text.color = destr_enableFilters.isOn && destr_filtEquip.isOn ? Color.white : Color.grey;
		}

		foreach (var text in destr_changeIfUnused)
		{
			text.color = destr_enableFilters.isOn && destr_filtUnused.isOn ? Color.white : Color.grey;
		}
	}
	public void Destr_EquipIfBad()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("destr_filtEquipIfBad", destr_filtEquipIfBad.isOn ? 1 : 0);
	}
	public void Destr_EquipToggle()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_destrFiltEquip", destr_filtEquip.isOn ? 1 : 0);

		destr_filtEquipIfBad.interactable = destr_enableFilters.isOn && destr_filtEquip.isOn;
		destr_equipPrice.interactable = destr_enableFilters.isOn && destr_filtEquip.isOn;
		destr_equipPriceValue.interactable = destr_enableFilters.isOn && destr_filtEquip.isOn;
		destr_equipQuality.interactable = destr_enableFilters.isOn && destr_filtEquip.isOn;
		destr_filtEquip.GetComponentInChildren<Text>().color = destr_enableFilters.isOn ? Color.white : Color.grey;

		foreach (var text in destr_changeIfEquip)
		{
			text.color = destr_enableFilters.isOn && destr_filtEquip.isOn ? Color.white : Color.grey;
		}
	}
	public void Destr_DropdownEquipQuality()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		string colorHex = "#FF6D00FF";
		
		// Uses the same four colours as Destr_Init's tags, with full alpha added. A value outside
		// 0–3 keeps the first colour.
		if (destr_equipQuality.value == 0)
			colorHex = "#FF6D00FF";
		else if (destr_equipQuality.value == 1)
			colorHex = "#FF3100FF";
		else if (destr_equipQuality.value == 2)
			colorHex = "#FF00C5FF";
		else if (destr_equipQuality.value == 3)
			colorHex = "#007FFFFF";

		Color newCol = Color.white;
		if (ColorUtility.TryParseHtmlString(colorHex, out newCol))
		{
			// The dropdown's background takes the rarity colour, and the caption is replaced by
			// the plain name without a colour tag.
			destr_equipQuality.targetGraphic.color = newCol;
		}
		
		destr_equipQuality.captionText.text = LanguageManager.Instance.GetTextValue("itemRare" + (destr_equipQuality.value + 1) + "_He").ToUpper();
		
		PlayerPrefs.SetInt("set_destrFiltEquip_quality", destr_equipQuality.value);
	}
	public void Destr_SliderEquipPrice()
	{
		// Shows the slider value clamped to 50–1000 and truncated to an int. For example, 1200.4
		// shows "1000". Destr_EquipChangePrice then saves the slider's own value truncated.
		destr_equipPriceValue.text = ((int)Mathf.Clamp(destr_equipPrice.value, 50, 1000)).ToString();

		Destr_EquipChangePrice();
	}
	public void Destr_InputEquipPrice()
	{
		// int.Parse throws on empty or non-numeric text. Valid input is clamped, shown again and
		// copied to the slider; for example, "20" becomes "50" and the slider becomes 50.
		destr_equipPriceValue.text = Mathf.Clamp(int.Parse(destr_equipPriceValue.text), 50, 1000).ToString();
		destr_equipPrice.value = int.Parse(destr_equipPriceValue.text);

		Destr_EquipChangePrice();
	}
	private void Destr_EquipChangePrice()
	{
		PlayerPrefs.SetInt("set_destrFiltEquip_price", (int)destr_equipPrice.value);
	}

	public void Destr_UnusedToggle()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("set_destrFiltUnused", destr_filtUnused.isOn ? 1 : 0);
		
		destr_unusedPrice.interactable = destr_enableFilters.isOn && destr_filtUnused.isOn;
		destr_unusedPriceValue.interactable = destr_enableFilters.isOn && destr_filtUnused.isOn;
		destr_unusedArts.interactable = destr_enableFilters.isOn && destr_filtUnused.isOn;
		destr_filtUnused.GetComponentInChildren<Text>().color = destr_enableFilters.isOn ? Color.white : Color.grey;

		foreach (var text in destr_changeIfUnused)
		{
			text.color = destr_enableFilters.isOn && destr_filtUnused.isOn ? Color.white : Color.grey;
		}
	}
	public void Destr_UnusedArtifacts()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);

		PlayerPrefs.SetInt("destrUnusedArts", destr_unusedArts.isOn ? 1 : 0);
	}
	public void Destr_SliderUnusedPrice()
	{
		// Follows the same clamping and saving as the equipment price handlers above.
		destr_unusedPriceValue.text = ((int) Mathf.Clamp(destr_unusedPrice.value, 50, 1000)).ToString();
		
		Destr_UnusedChangePrice();
	}
	public void Destr_InputUnusedPrice()
	{
		destr_unusedPriceValue.text = Mathf.Clamp(int.Parse(destr_unusedPriceValue.text), 50, 1000).ToString();
		destr_unusedPrice.value = int.Parse(destr_unusedPriceValue.text);

		Destr_UnusedChangePrice();
	}
	private void Destr_UnusedChangePrice()
	{
		PlayerPrefs.SetInt("set_destrFiltUnused_price", (int)destr_unusedPrice.value);
	}

	public void LoginButton_SignUp()
	{
		// Sign-up needs the PlayFabLogin singleton; without it the button does nothing.
		if (PFL)
			PFL.ShowSignInScreen();

	}
	
	/// <summary>
	/// Switches to edit mode and pre-fills the field with PlayerName. When that is empty, it uses
	/// the second line of the account panel's text, split on any line-break style; the [1] index
	/// throws if that text has only one line.
	/// </summary>
	public void LoginButton_ChangeNickname()
	{
		login_fieldNewNickname.gameObject.SetActive(true);
		login_buttonChangeNameFinish.gameObject.SetActive(true);
		login_buttonChangeName.gameObject.SetActive(false);
		login_buttonSignUp.gameObject.SetActive(false);

		if (!string.IsNullOrEmpty(PlayFabLogin.Instance.PlayerName))
		{
			login_fieldNewNickname.text = PlayFabLogin.Instance.PlayerName;
		}
		else
		{
			login_fieldNewNickname.text = login_inAccount.GetComponentInChildren<Text>().text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None)[1];
			Debug.LogError("PlayerName is empty!");
		}

		// Validates the pre-filled name at once, so the finish button starts in the correct state.
		LoginInputField_OnChangeNickname();
	}
	
	public void LoginButton_ChangeNicknameFinish()
	{
		// Sends the name through PlayFabLogin and returns to idle mode. The finish button is
		// interactable only after the validation below has passed.
		PFL.SetNickName(login_fieldNewNickname.text);
		login_fieldNewNickname.gameObject.SetActive(false);
		login_buttonChangeName.gameObject.SetActive(true);
		login_buttonChangeNameFinish.gameObject.SetActive(false);
		login_buttonSignUp.gameObject.SetActive(true);
	}

	/// <summary>
	/// Accepts names of 3 to 20 characters that BWFManager finds free of bad words. The message is
	/// in Russian when lang is 1 and in English otherwise.
	/// </summary>
	public void LoginInputField_OnChangeNickname()
	{
		login_buttonChangeNameFinish.interactable = false;


		if (login_fieldNewNickname.text.Length < 3)
		{
			login_onChangeNicknameWarning.text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Имя слишком короткое" : "Name is too short";
		}
		else if (login_fieldNewNickname.text.Length > 20)
		{
			login_onChangeNicknameWarning.text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Имя слишком длинное" : "Name is too long";
		}
		else if (BWFManager.Contains(login_fieldNewNickname.text, ManagerMask.BadWord))
		{
			login_onChangeNicknameWarning.text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "Имя содержит непристойный или недопустимый текст" : "Name contains obscene or inappropriate text";
		}
		else
		{
			login_onChangeNicknameWarning.text = "";
			login_buttonChangeNameFinish.interactable = true;
		}
	}

	public void Login_OnChangeGPGS()
	{
		// Each login toggle saves only when it is assigned in this menu.
		if (login_gpgs)
			PlayerPrefs.SetInt("set_logToGpgs", login_gpgs.isOn ? 1 : 0);
	}
	public void Login_OnChange_AutosaveLocal()
	{
		if(login_autosaveLocal)
			PlayerPrefs.SetInt("set_autosaveLocal", login_autosaveLocal.isOn ? 1 : 0);
	}
	public void Login_OnChange_AutosaveCloud()
	{
		if(login_autosaveCloud)
			PlayerPrefs.SetInt("set_autosaveCloud", login_autosaveCloud.isOn ? 1 : 0);
	}
	public void Login_OnChange_CloudSync()
	{
		if (login_CloudSync)
			PlayerPrefs.SetInt("set_CloudSync", login_CloudSync.isOn ? 1 : 0);
	}

	/// <summary>
	/// True while no dialog is pending. WarningShow ignores calls until WarningClose or
	/// WarningConfirm sets it back.
	/// </summary>
	private bool closed = true;
	/// <summary>
	/// Does nothing during Initialize or while another dialog is pending. The panel appears after
	/// 0.1 s through Invoker. Only the resolution type starts a countdown, stopping any earlier one
	/// first.
	/// </summary>
	public void WarningShow()
	{
		if (initialized && closed)
		{
			closed = false;
			Debug.Log("WarningShow");
			Invoker.InvokeDelayed(ShowWarningGoInvoke, 0.1f);
			Debug.Log("- ES obj: " + ES.currentSelectedGameObject);
			
			if (curWarnType == SettingsManager.warningType.resolution)
			{
				if (tempCoroutine != null)
					StopCoroutine(tempCoroutine);
				warningGo.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("settings_warning_resolution");
				tempCoroutine = WarningCoroutine();
				StartCoroutine(tempCoroutine);
			}
			else if (curWarnType == SettingsManager.warningType.input_reset)
			{
				warningGo.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("settings_warning_resetInput");
			}
			else if (curWarnType == SettingsManager.warningType.main_reset)
			{
				warningGo.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("settings_warning_resetMain");
			}
		}
	}

	/// <summary>
	/// Clears the focus so nothing behind the dialog stays selected.
	/// </summary>
	void ShowWarningGoInvoke()
	{
		warningGo.SetActive(true);
		ES.SetSelectedGameObject(null);

	}

	/// <summary>
	/// Counts ten steps of one real-time second each, showing 9 down to 0, then calls WarningClose
	/// to revert.
	/// </summary>
	IEnumerator WarningCoroutine()
	{
		int i = 10;
		while (i > 0)
		{
			i--;
			warningGo.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("settings_warning_resolution") + "\n" + "(" + i + "...)";
			yield return new WaitForSecondsRealtime(1);
		}
		WarningClose();
	}

	/// <summary>
	/// This is the cancel path. For a resolution change it restores the old dropdown index and
	/// screen size and stops the countdown. Each dialog type returns focus to its own element.
	/// </summary>
	public void WarningClose()
	{
		Debug.Log("WarningClose");
		if (curWarnType == SettingsManager.warningType.resolution)
		{
			vid_resolutions.value = oldResolutionIndex;
			Screen.SetResolution((int) resolutions[oldResolutionIndex].x, (int) resolutions[oldResolutionIndex].y, vid_fullscreen.isOn);

			if (tempCoroutine != null)
				StopCoroutine(tempCoroutine);
			ES.SetSelectedGameObject(tabs_buttons[2].gameObject);

			foreach (var tip in FindObjectsOfType<TipOnSelect>())
			{
				tip.ResetTempVector();
			}
		}
		else if (curWarnType == SettingsManager.warningType.input_reset)
		{
			ES.SetSelectedGameObject(inp_keyResetButton);
		}
		else if (curWarnType == SettingsManager.warningType.main_reset)
		{
			ES.SetSelectedGameObject(def_settings);
		}
		
		warningGo.SetActive(false);
		closed = true;
	}

	/// <summary>
	/// This is the accept path. A resolution is saved and becomes the new oldResolutionIndex. Input
	/// reset removes the bindings, and main reset writes the defaults and reloads every control
	/// through Initialize.
	/// </summary>
	public void WarningConfirm()
	{
		Debug.Log("WarningConfirm");
		if (curWarnType == SettingsManager.warningType.resolution)
		{
			PlayerPrefs.SetInt("set_resX", (int)resolutions[vid_resolutions.value].x);
			PlayerPrefs.SetInt("set_resY", (int)resolutions[vid_resolutions.value].y);
			Debug.Log("set_resX UPDATED: " + PlayerPrefs.GetInt("set_resX", Screen.currentResolution.width));
			Debug.Log("set_resY UPDATED: " + PlayerPrefs.GetInt("set_resY", Screen.currentResolution.height));
			
			if (tempCoroutine != null)
				StopCoroutine(tempCoroutine);
			oldResolutionIndex = vid_resolutions.value;
			if(GameManager.Instance)
				GameManager.Instance.StickSettingsReset();
			ES.SetSelectedGameObject(tabs_buttons[2].gameObject);
		}
		else if (curWarnType == SettingsManager.warningType.input_reset)
		{
			Inp_ResetKeyBinding();
			ES.SetSelectedGameObject(inp_keyResetButton);
		}
		else if (curWarnType == SettingsManager.warningType.main_reset)
		{
			StaticResetAllSettings();
			Initialize();
			ES.SetSelectedGameObject(def_settings);
		}
		warningGo.SetActive(false);

		closed = true;
	}

	/// <summary>
	/// The values 0–6 are the indices SelectTab receives, in the same order as tabs_buttons and
	/// tabs_objects.
	/// </summary>
	public enum tabs { main, input, video, camera, sound, destroyFilters, account }

	/// <summary>
	/// Chooses the dialog text in WarningShow and the actions in WarningClose and WarningConfirm.
	/// </summary>
	public enum warningType { resolution, input_reset, main_reset}
}
