/*
 * Drives the character-selection screen, using FileBasedPrefs as the store it reads from and
 * writes back to. AwakeLoad reads each class's chosen skills, coin and gem counts and building
 * levels, hides or locks classes and skills, builds skillsDB, and then calls SelectClass, which
 * repaints attributes, the details panel and the skill grid through UpdateAttributes, DrawDetails
 * and Load. Shared state is classIndex (the shown class), skillIndex (the skill in the details
 * panel, -100 for none), curPoints and curPrice. In each class's skill list, indices 0–2, 3–5 and
 * 6–8 form the speed, strength and special groups. Purchases, resets and attribute upgrades write
 * to prefs first and then redraw; Back and Next call SaveAll before changing scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;

public class ChoseCharsManager : MonoBehaviour
{
	public TutorialManager Tutor;
	/// <summary>
	/// Jagged table built in AwakeLoad from the six per-class arrays and indexed
	/// [classIndex][skillIndex]. It must exist before SelectClass or Load run, because both read
	/// it.
	/// </summary>
	public Skill[][] skillsDB;
	public Skill[] skillsWarrior;
	public Skill[] skillsArcher;
	public Skill[] skillsWizard;
	public Skill[] skillsHunter;
	public Skill[] skillsBerserker;
	public Skill[] skillsNecromancer;
	/// <summary>
	/// Localisation keys, indexed by classIndex, for the building that unlocks each class's skills;
	/// DrawDetails shows the translated name in its "needs building upgrade" text.
	/// </summary>
	public string[] buildingNames;
	/// <summary>
	/// One skill panel per class. SelectClass activates only the entry at classIndex.
	/// </summary>
	public GameObject[] SkillsGoDb;
	/// <summary>
	/// The atr_ arrays below are indexed 0 endurance, 1 strength, 2 agility and 3 intelligence,
	/// matching the cases in UpgradeAttribute and UpdateAttributes.
	/// </summary>
	[Header("Attributes")]
	public GridLayoutGroup atr_grid;
	public Text[] atr_Titles;
	public Text[] atr_Values;
	public Text[] atr_SliderValues;
	public Slider[] atr_Sliders;
	public Button[] atr_buttons;
	/// <summary>
	/// Background sprites for the skill grid and tint colours for the Select button; the "selected"
	/// variants mark the skill currently chosen in its group.
	/// </summary>
	[Header("Skills")]
	public Sprite skillBG_def;
	public Sprite skillBG_selected;
	public Color skillColor_def;
	public Color skillColor_selected;
	/// <summary>
	/// Right-hand panel that DrawDetails fills for skillIndex; the *Points texts show the skill
	/// points of each of the six classes.
	/// </summary>
	[Header("Details")]
	public Image icon;
	public Text title;
	public Text description;
	public Text upgrade;
	public Text warPoints;
	public Text archPoints;
	public Text wizPoints;
	public Text huntPoints;
	public Text bersPoints;
	public Text necrPoints;
	
	/// <summary>
	/// Buy stays hidden for locked or maxed skills. Select is disabled for locked or unbought ones,
	/// and SelectSkill returns early when Select is not interactable.
	/// </summary>
	public Button BuyButton;
	public Button SelectButton;

	public Button NextButton;

	public GameObject WarningWindow;
	public Sprite defaultIcon;


	/// <summary>
	/// Backgrounds of the six points panels. Load gives the shown class its Enabled colour and the
	/// other five their Disabled colour.
	/// </summary>
	[Header("Colors")]
	public Color WarriorEnabled = new Color(0.9f, 0.1f, 0.1f);
	public Color WarriorDisabled = new Color(0.2f, 0.1f, 0.1f);
	public Color ArcherEnabled = new Color(0.1f, 0.9f, 0.1f);
	public Color ArcherDisabled = new Color(0.1f, 0.2f, 0.1f);
	public Color WizardEnabled = new Color(0.1f, 0.1f, 0.9f);
	public Color WizardDisabled = new Color(0.1f, 0.1f, 0.2f);
	public Color HunterEnabled = new Color(0.5f, 0.25f, 0.05f);
	public Color HunterDisabled = new Color(0.3f, 0.15f, 0.05f);
	public Color BerserkerEnabled = new Color(0.6f, 0.45f, 0.1f);
	public Color BerserkerDisabled = new Color(0.4f, 0.25f, 0.05f);
	public Color NecromancerEnabled;
	public Color NecromancerDisabled;

	/// <summary>
	/// Each class has a button plus three enum fields holding the chosen skill's position inside
	/// its speed, strength and special group; the skill's index in skillsDB is 0, 3 or 6 plus the
	/// enum value.
	/// </summary>
	[Header("Warrior's skills")]
	public Button WarriorButton;
	public WarriorSkillsSpeed warriorSkill_Speed;
	public WarriorSkillsStrength warriorSkill_Strength;
	public WarriorSkillsSpecial warriorSkill_Special;
	[Header("Archer's skills")]
	public Button ArcherButton;
	public ArcherSkillsSpeed archerSkill_Speed;
	public ArcherSkillsStrength archerSkill_Strength;
	public ArcherSkillsSpecial archerSkill_Special;
	[Header("Wizard's skills")]
	public Button WizardButton;
	public WizardSkillsSpeed wizardSkill_Speed;
	public WizardSkillsStrength wizardSkill_Strength;
	public WizardSkillsSpecial wizardSkill_Special;
	[Header("Hunter's skills")]
	public Button HunterButton;
	public HunterSkillsSpeed hunterSkill_Speed;
	public HunterSkillsStrength hunterSkill_Strength;
	public HunterSkillsSpecial hunterSkill_Special;
	[Header("Berserker's skills")]
	public Button BerserkerButton;
	public BerserkerSkillsSpeed bersSkill_Speed;
	public BerserkerSkillsStrength bersSkill_Strength;
	public BerserkerSkillsSpecial bersSkill_Special;
	[Header("Necromancer's skills")]
	public Button NecromButton;
	public NecromSkillSpeed necrSkill_Speed;
	public NecromSkillStrength necrSkill_Strength;
	public NecromSkillSpecial necrSkill_Special;
	
	/// <summary>
	/// Coin and gem counters are filled once in LoadDefault. lockIcon is the sprite CreateLockIcon
	/// lays over skills that the building level locks.
	/// </summary>
	[Header("Header UI")]
	public Text CoinsText;
	public Text GemsText;
	public Sprite lockIcon;

	[Header("Sounds")]
	public AudioClip UI_effect;

	[HideInInspector]
	public int classIndex; //0 - warrior, 1 - archer, 2 - wizard, 3 - hunter, 4 - berserker, 5 - necromancer

	/// <summary>
	/// Index into skillsDB[classIndex]. SelectClass sets it to -100, which DrawDetails treats as
	/// "no skill chosen" and Update treats as "no buy or select input".
	/// </summary>
	int skillIndex;
	/// <summary>
	/// Skill points per class, mirrored from the "curPoints0".."curPoints5" keys. UpdateSkillPoints
	/// reloads it from prefs, so any change must be written to prefs before that call or it is
	/// lost.
	/// </summary>
	int[] curPoints;
	/// <summary>
	/// Per-class counter read from "curPrice"+i with a default of 1. Each bought level adds 1,
	/// ResetSkills sets it back to 1, and SaveAll persists it.
	/// </summary>
	int[] curPrice;

	/// <summary>
	/// Building level per class. 0 hides the class, 1 locks every skill except the first of each
	/// group, and DrawDetails uses it as the level cap for upgrades.
	/// </summary>
	int [] maxLvls;

	/// <summary>
	/// Stays false through the startup SelectClass calls so they play no UI sound; Start sets it
	/// once it is done.
	/// </summary>
	bool initialized = false;

	void Awake()
	{
		AwakeLoad();
	}

	/// <summary>
	/// Loads everything and is also the full reload path ResetSkills uses. LoadDefault must run
	/// first so classIndex and the chosen skills come from prefs, and skillsDB must be built before
	/// SelectClass because Load indexes it.
	/// </summary>
	void AwakeLoad()
	{
		LoadDefault();

		skillsDB = new Skill[6][];
		skillsDB[0] = skillsWarrior;
		skillsDB[1] = skillsArcher;
		skillsDB[2] = skillsWizard;
		skillsDB[3] = skillsHunter;
		skillsDB[4] = skillsBerserker;
		skillsDB[5] = skillsNecromancer;
		// A "lang" of 0 selects English and any other value Russian. The language is set before
		// UpdateTranslation so the texts come out in the saved language.
		if (FileBasedPrefs.GetInt("lang", 0) == 0)
			LanguageManager.Instance.ChangeLanguage("en-US");
		else
			LanguageManager.Instance.ChangeLanguage("ru-RU");
		SelectClass(classIndex);
		UpdateTranslation();
		// Load runs after UpdateTranslation, so the Next-button label Load sets stays on screen
		// even if that Text's name is also a localisation key.
		Load();
		WarningWindow.SetActive (false);
	}

	/// <summary>
	/// Repeats SelectClass once the scene has started, then sets initialized so later class, skill
	/// and level-up actions play their sounds.
	/// </summary>
	void Start()
	{
		SelectClass(classIndex);
		initialized = true;
		// A lobby object left over from an earlier scene is destroyed here.
		if (LobbyManager.Instance)
			Destroy(LobbyManager.Instance.gameObject);
	}

	/// <summary>
	/// Handles keyboard and gamepad shortcuts. Escape/B closes the topmost layer first: shop
	/// warnings, then the help box, the crystal shop, the shop, and finally the screen itself
	/// through Back.
	/// </summary>
	void Update()
	{
		// Computed once at the start of the frame. A frame where X confirms a warning therefore
		// still sees warningOpen true, and the same press cannot also buy a skill below.
		bool warningOpen = ItemsShopManager.Instance.BuyWarning.activeInHierarchy || ItemsShopManager.Instance.BuyGoldWarning.activeInHierarchy || ItemsShopManager.Instance.BuyGoldByGemsWarning.activeInHierarchy;
		if (warningOpen)
		{
			if (Input.GetKeyUp(KeyCode.Escape) || KeyBinding.GetButtonUp_B())
				FindObjectOfType<ItemsShopManager>().CloseWarning();
			// On a gamepad, X confirms whichever warning is open: the gold one buys gold, the
			// gems-by-gold one calls BuyGemsByGold, and any other calls WarningComplete.
			if (KeyBinding.GetButtonUp_X() && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
			{
				if (ItemsShopManager.Instance.BuyGoldWarning.activeInHierarchy)
					ItemsShopManager.Instance.BuyGold();
				else if (ItemsShopManager.Instance.BuyGoldByGemsWarning.activeInHierarchy)
					ItemsShopManager.Instance.BuyGemsByGold();
				else
					ItemsShopManager.Instance.WarningComplete();
			}
		}
		else if (Input.GetKeyUp(KeyCode.Escape) || KeyBinding.GetButtonUp_B())
		{
			if (Help.Instance.TextBox.activeInHierarchy)
				Help.Instance.HelpClose();
			else if (ItemsShopManager.Instance.CrystalShop.activeInHierarchy)
			{
				ItemsShopManager.Instance.ShowShop(false);
				ItemsShopManager.Instance.CrystalShop.GetComponent<PRUI_Controller>().Hide();
			}
			else if (ItemsShopManager.Instance.Shop.activeInHierarchy)
			{
				ItemsShopManager.Instance.ShowShop(false);
				ItemsShopManager.Instance.Shop.GetComponent<PRUI_Controller>().Hide();
			}
			else if (GameObject.Find("ButtonBack").GetComponent<Button>().interactable)
				ButBack();
		}
		// Gamepad button 10 acts as Next whenever NextButton is interactable.
		if (KeyBinding.GetButtonUp(10) && NextButton.interactable)
		{
			LoadNext();
		}
		// X buys and Y equips the skill in the details panel. Both are skipped while skillIndex is
		// -100 or a warning is open.
		if (skillIndex >= 0 && !warningOpen)
		{
			if (KeyBinding.GetButtonUp_X())
				BuySkillButton();
			if (KeyBinding.GetButtonUp_Y())
				SelectSkill();
		}
	}

	/// <summary>
	/// Reads the saved state. Each chosen-skill enum defaults to 0, the first skill of its group,
	/// and classIndex defaults to 0 (warrior).
	/// </summary>
	void LoadDefault()
	{
		classIndex = FileBasedPrefs.GetInt("curChar", 0);
		warriorSkill_Speed = (WarriorSkillsSpeed)FileBasedPrefs.GetInt("curSkill0_spd", 0);
		warriorSkill_Strength = (WarriorSkillsStrength)FileBasedPrefs.GetInt("curSkill0_str", 0);
		warriorSkill_Special = (WarriorSkillsSpecial)FileBasedPrefs.GetInt("curSkill0_spc", 0);
		archerSkill_Speed = (ArcherSkillsSpeed)FileBasedPrefs.GetInt("curSkill1_spd", 0);
		archerSkill_Strength = (ArcherSkillsStrength)FileBasedPrefs.GetInt("curSkill1_str", 0);
		archerSkill_Special = (ArcherSkillsSpecial)FileBasedPrefs.GetInt("curSkill1_spc", 0);
		wizardSkill_Speed = (WizardSkillsSpeed)FileBasedPrefs.GetInt("curSkill2_spd", 0);
		wizardSkill_Strength = (WizardSkillsStrength)FileBasedPrefs.GetInt("curSkill2_str", 0);
		wizardSkill_Special = (WizardSkillsSpecial)FileBasedPrefs.GetInt("curSkill2_spc", 0);
		hunterSkill_Speed = (HunterSkillsSpeed)FileBasedPrefs.GetInt("curSkill3_spd", 0);
		hunterSkill_Strength = (HunterSkillsStrength)FileBasedPrefs.GetInt("curSkill3_str", 0);
		hunterSkill_Special = (HunterSkillsSpecial)FileBasedPrefs.GetInt("curSkill3_spc", 0);
		bersSkill_Speed = (BerserkerSkillsSpeed)FileBasedPrefs.GetInt("curSkill4_spd", 0);
		bersSkill_Strength = (BerserkerSkillsStrength)FileBasedPrefs.GetInt("curSkill4_str", 0);
		bersSkill_Special = (BerserkerSkillsSpecial)FileBasedPrefs.GetInt("curSkill4_spc", 0);
		necrSkill_Speed = (NecromSkillSpeed)FileBasedPrefs.GetInt("curSkill5_spd", 0);
		necrSkill_Strength = (NecromSkillStrength)FileBasedPrefs.GetInt("curSkill5_str", 0);
		necrSkill_Special = (NecromSkillSpecial)FileBasedPrefs.GetInt("curSkill5_spc", 0);

		// The "0,0" custom format would pad single digits ("5" would become "05"), so values under
		// 10 are printed as they are. For example 12345 becomes "12,345", with the separator
		// depending on the current culture.
		CoinsText.text = FileBasedPrefs.GetInt("money", 0) < 10 ? FileBasedPrefs.GetInt("money", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("money", 0));
		GemsText.text = FileBasedPrefs.GetInt("gems", 0) < 10 ? FileBasedPrefs.GetInt("gems", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0));

		maxLvls = new int[6];
		maxLvls[0] = FileBasedPrefs.GetInt("bld_war", 0);
		maxLvls[1] = FileBasedPrefs.GetInt("bld_arch", 0);
		maxLvls[2] = FileBasedPrefs.GetInt("bld_wzrd", 0);
		maxLvls[3] = FileBasedPrefs.GetInt("bld_hunt", 0);
		maxLvls[4] = FileBasedPrefs.GetInt("bld_bers", 0);
		maxLvls[5] = FileBasedPrefs.GetInt("bld_necr", 0);

		// The same hide/lock pattern repeats for each of the six classes. Indices 0, 3 and 6 are
		// the first skill of the speed, strength and special groups, and they stay usable.
		if (maxLvls[0] == 0) //building not built: hide class
			WarriorButton.gameObject.SetActive(false);
		else if (maxLvls[0] == 1) //first building level: lock all but the base skills
		{
			for (int i = 0; i < skillsWarrior.Length; i++)
			{
				if (i == 0 || i == 3 || i == 6)
					continue;
				// A level of -1 marks a skill as locked. Load darkens it, and DrawDetails hides
				// Buy and disables Select for it.
				skillsWarrior[i].lvl = -1;
				CreateLockIcon(skillsWarrior[i].transform);
			}
		}

		if (maxLvls[1] == 0) //building not built: hide class
			ArcherButton.gameObject.SetActive(false);
		else if (maxLvls[1] == 1) //first building level: lock all but the base skills
		{
			for (int i = 0; i < skillsArcher.Length; i++)
			{
				if (i == 0 || i == 3 || i == 6)
					continue;
				skillsArcher[i].lvl = -1;
				CreateLockIcon(skillsArcher[i].transform);
			}
		}

		if (maxLvls[2] == 0) //building not built: hide class
			WizardButton.gameObject.SetActive(false);
		else if (maxLvls[2] == 1) //first building level: lock all but the base skills
		{
			for (int i = 0; i < skillsWizard.Length; i++)
			{
				if (i == 0 || i == 3 || i == 6)
					continue;
				skillsWizard[i].lvl = -1;
				CreateLockIcon(skillsWizard[i].transform);
			}
		}

		if (maxLvls[3] == 0) //building not built: hide class
			HunterButton.gameObject.SetActive(false);
		else if (maxLvls[3] == 1) //first building level: lock all but the base skills
		{
			for (int i = 0; i < skillsHunter.Length; i++)
			{
				if (i == 0 || i == 3 || i == 6)
					continue;
				skillsHunter[i].lvl = -1;
				CreateLockIcon(skillsHunter[i].transform);
			}
		}

		if (maxLvls[4] == 0) //building not built: hide class
			BerserkerButton.gameObject.SetActive(false);
		else if (maxLvls[4] == 1) //first building level: lock all but the base skills
		{
			for (int i = 0; i < skillsBerserker.Length; i++)
			{
				if (i == 0 || i == 3 || i == 6)
					continue;
				skillsBerserker[i].lvl = -1;
				CreateLockIcon(skillsBerserker[i].transform);
			}
		}

		if (maxLvls[5] == 0) //building not built: hide class
			NecromButton.gameObject.SetActive(false);
		else if (maxLvls[5] == 1) //first building level: lock all but the base skills
		{
			for (int i = 0; i < skillsNecromancer.Length; i++)
			{
				if (i == 0 || i == 3 || i == 6)
					continue;
				skillsNecromancer[i].lvl = -1;
				CreateLockIcon(skillsNecromancer[i].transform);
			}
		}
	}

	/// <summary>
	/// Puts a 50×50 lock sprite, tinted dark and half transparent, over a skill button. It is a new
	/// child placed at the button's world position with no rotation.
	/// </summary>
	void CreateLockIcon(Transform parent)
	{
		GameObject go = new GameObject("lockImage");
		go.transform.SetParent(parent);
		go.AddComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 50);
		go.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 50);
		go.GetComponent<RectTransform>().SetPositionAndRotation(parent.GetComponent<RectTransform>().position, Quaternion.identity);
		go.AddComponent<Image>().sprite = lockIcon;
		go.GetComponent<Image>().color = new Color(0.15f, 0.15f, 0.15f, 0.5f);
	}

	/// <summary>
	/// Repaints the grid of the current class, re-reads points and prices, tints the points panels
	/// and refreshes the attribute, pet and points displays. SelectClass, SelectSkill,
	/// BuySkillButton and AwakeLoad call it after any change.
	/// </summary>
	void Load()
	{
		// Shows a hard-coded START / НАЧАТЬ while both the "catacombsBoss" and "cryptEndless" keys
		// are 0; otherwise it shows the localised "ui_next" text.
		NextButton.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt("catacombsBoss", 0) == 0 && FileBasedPrefs.GetInt("cryptEndless", 0) == 0 ? FileBasedPrefs.GetInt("lang", 0) == 1 ? "НАЧАТЬ" : "START" : LanguageManager.Instance.GetTextValue("ui_next"); //Language change

		for (int i = 0; i < skillsDB[classIndex].Length; i++)
		{
			//ресетим умения
			skillsDB[classIndex][i].ReloadSkill();


			// ReloadSkill runs first on each skill, so the level-1-building lock is set again
			// afterwards. It then holds whatever ReloadSkill put into lvl; base skills 0, 3 and 6
			// are left alone.
			if ((classIndex == 0 && FileBasedPrefs.GetInt("bld_war", 0) == 1) ||
				(classIndex == 1 && FileBasedPrefs.GetInt("bld_arch", 0) == 1) ||
				(classIndex == 2 && FileBasedPrefs.GetInt("bld_wzrd", 0) == 1) ||
				(classIndex == 3 && FileBasedPrefs.GetInt("bld_hunt", 0) == 1) ||
				(classIndex == 4 && FileBasedPrefs.GetInt("bld_bers", 0) == 1) ||
				(classIndex == 5 && FileBasedPrefs.GetInt("bld_necr", 0) == 1))
				if (i != 0 && i != 3 && i != 6)
					skillsDB[classIndex][i].lvl = -1;



			// Makes sure child 0 is the icon image. The tint CreateChildImage sets is replaced a
			// few lines below by the level-based colour.
			CreateChildImage (skillsDB[classIndex][i].transform, skillsDB[classIndex][i].icon);
			//background
			skillsDB[classIndex][i].GetComponent<Image>().sprite = IsSkillSelected(i) ? skillBG_selected : skillBG_def;
			//Text level/lock
			skillsDB[classIndex][i].GetComponentInChildren<Text>().text = "";
			//icon
			if (skillsDB[classIndex][i].lvl == -1)
				skillsDB[classIndex][i].transform.GetChild(0).GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
			else if (skillsDB[classIndex][i].lvl == 0)
				skillsDB[classIndex][i].transform.GetChild(0).GetComponent<Image>().color = new Color(0.05f, 0.05f, 0.05f, 0.7f);
			else
			{
				skillsDB[classIndex][i].transform.GetChild(0).GetComponent<Image>().color = new Color(0.55f, 0.55f, 0.55f, 0.7f);
				skillsDB[classIndex][i].GetComponentInChildren<Text>().text = skillsDB[classIndex][i].lvl.ToString();
			}
			skillsDB[classIndex][i].GetComponentInChildren<Text>().fontSize = IsSkillSelected(i) ? 30 : 25;

		}

		// Sets the chosen skill of each group to full white, for all six classes and not only the
		// shown one; the index is the group offset (0, 3, 6) plus the saved enum value. This runs
		// after the loop, so it overrides that loop's dim tint.
		skillsDB[0][(int)warriorSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[0][3 + (int)warriorSkill_Strength].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[0][6 + (int)warriorSkill_Special].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[1][(int)archerSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[1][3 + (int)archerSkill_Strength].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[1][6 + (int)archerSkill_Special].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[2][(int)wizardSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[2][3 + (int)wizardSkill_Strength].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[2][6 + (int)wizardSkill_Special].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[3][(int)hunterSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[3][3 + (int)hunterSkill_Strength].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[3][6 + (int)hunterSkill_Special].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[4][(int)bersSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[4][3 + (int)bersSkill_Strength].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[4][6 + (int)bersSkill_Special].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[5][(int)necrSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[5][3 + (int)necrSkill_Strength].transform.GetChild(0).GetComponent<Image>().color = Color.white;
		skillsDB[5][6 + (int)necrSkill_Special].transform.GetChild(0).GetComponent<Image>().color = Color.white;

		curPoints = new int[6];
		for (int i = 0; i < curPoints.Length; i++)
			curPoints[i] = FileBasedPrefs.GetInt("curPoints" + i, 0);

		// Exactly one points panel gets its class's Enabled colour. A classIndex outside 0–5
		// leaves all six colours unchanged.
		if (classIndex == 0)
		{
			warPoints.transform.parent.GetComponent<Image>().color = WarriorEnabled;
			archPoints.transform.parent.GetComponent<Image>().color = ArcherDisabled;
			wizPoints.transform.parent.GetComponent<Image>().color = WizardDisabled;
			huntPoints.transform.parent.GetComponent<Image>().color = HunterDisabled;
			bersPoints.transform.parent.GetComponent<Image>().color = BerserkerDisabled;
			necrPoints.transform.parent.GetComponent<Image>().color = NecromancerDisabled;
		}
		else if (classIndex == 1)
		{
			warPoints.transform.parent.GetComponent<Image>().color = WarriorDisabled;
			archPoints.transform.parent.GetComponent<Image>().color = ArcherEnabled;
			wizPoints.transform.parent.GetComponent<Image>().color = WizardDisabled;
			huntPoints.transform.parent.GetComponent<Image>().color = HunterDisabled;
			bersPoints.transform.parent.GetComponent<Image>().color = BerserkerDisabled;
			necrPoints.transform.parent.GetComponent<Image>().color = NecromancerDisabled;
		}
		else if (classIndex == 2)
		{
			warPoints.transform.parent.GetComponent<Image>().color = WarriorDisabled;
			archPoints.transform.parent.GetComponent<Image>().color = ArcherDisabled;
			wizPoints.transform.parent.GetComponent<Image>().color = WizardEnabled;
			huntPoints.transform.parent.GetComponent<Image>().color = HunterDisabled;
			bersPoints.transform.parent.GetComponent<Image>().color = BerserkerDisabled;
			necrPoints.transform.parent.GetComponent<Image>().color = NecromancerDisabled;
		}
		else if (classIndex == 3)
		{
			warPoints.transform.parent.GetComponent<Image>().color = WarriorDisabled;
			archPoints.transform.parent.GetComponent<Image>().color = ArcherDisabled;
			wizPoints.transform.parent.GetComponent<Image>().color = WizardDisabled;
			huntPoints.transform.parent.GetComponent<Image>().color = HunterEnabled;
			bersPoints.transform.parent.GetComponent<Image>().color = BerserkerDisabled;
			necrPoints.transform.parent.GetComponent<Image>().color = NecromancerDisabled;
		}
		else if (classIndex == 4)
		{
			warPoints.transform.parent.GetComponent<Image>().color = WarriorDisabled;
			archPoints.transform.parent.GetComponent<Image>().color = ArcherDisabled;
			wizPoints.transform.parent.GetComponent<Image>().color = WizardDisabled;
			huntPoints.transform.parent.GetComponent<Image>().color = HunterDisabled;
			bersPoints.transform.parent.GetComponent<Image>().color = BerserkerEnabled;
			necrPoints.transform.parent.GetComponent<Image>().color = NecromancerDisabled;
		}
		else if (classIndex == 5)
		{
			warPoints.transform.parent.GetComponent<Image>().color = WarriorDisabled;
			archPoints.transform.parent.GetComponent<Image>().color = ArcherDisabled;
			wizPoints.transform.parent.GetComponent<Image>().color = WizardDisabled;
			huntPoints.transform.parent.GetComponent<Image>().color = HunterDisabled;
			bersPoints.transform.parent.GetComponent<Image>().color = BerserkerDisabled;
			necrPoints.transform.parent.GetComponent<Image>().color = NecromancerEnabled;
		}

		// UpdateSkillPoints reads curPoints from prefs again, so the values just loaded above are
		// replaced by the same stored numbers.
		UpdateSkillPoints();
		UpdatePetsPoints();
		UpdateAttributes();

		curPrice = new int[6];
		for (int i = 0; i < curPrice.Length; i++)
			curPrice[i] = FileBasedPrefs.GetInt("curPrice" + i, 1);
	}

	/// <summary>
	/// Reuses the parent's first child if it has any children. Otherwise it adds a child image
	/// stretched over the parent's anchors and turned -45°. A null icon makes the image fully
	/// transparent and keeps the old sprite.
	/// </summary>
	void CreateChildImage(Transform parent, Sprite icon)
	{
		GameObject childImage;

		if (parent.childCount == 0)
		{
			childImage = new GameObject();
			childImage.transform.SetParent(parent);
			childImage.AddComponent<RectTransform>();
			childImage.GetComponent<RectTransform>().anchorMin = Vector2.zero;
			childImage.GetComponent<RectTransform>().anchorMax = Vector2.one;
			childImage.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, -45);
			childImage.AddComponent<Image>();
		}
		else
		{
			childImage = parent.GetChild(0).gameObject;
		}

		if (icon == null)
		{
			childImage.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
			return;
		}
		childImage.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f, 0.8f);
		childImage.GetComponent<Image>().sprite = icon;
	}

	/// <summary>
	/// Fills the details panel for skillIndex. The cost of the next level is always lvl + 1 points:
	/// buying (0→1) costs 1, and 2→3 costs 3. skillIndex -100 shows the tutorial text, and any
	/// other negative value leaves the panel unchanged.
	/// </summary>
	void DrawDetails()
	{
		if (skillIndex >= 0)
		{
			icon.gameObject.SetActive(true);
			icon.sprite = skillsDB[classIndex][skillIndex].icon;
			title.text = skillsDB[classIndex][skillIndex].Name;
			description.text = skillsDB[classIndex][skillIndex].Description;
			upgrade.text = "";

			SelectButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_slctBut");
			BuyButton.gameObject.SetActive(true);
			SelectButton.gameObject.SetActive(true);
			//Select
			if (IsSkillSelected(skillIndex))
				SelectButton.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt("lang", 0) == 0 ? "SELECTED" : "ВЫБРАНО";
			SelectButton.image.color = IsSkillSelected(skillIndex) ? skillColor_selected : skillColor_def;
			SelectButton.interactable = true;

			//buy
			if (skillsDB[classIndex][skillIndex].lvl == -1)
			{
				BuyButton.gameObject.SetActive(false);
				SelectButton.interactable = false;
				upgrade.text = "<color=RED>" + LanguageManager.Instance.GetTextValue("ui_skillNeedUpdateBuilding") + " \n'" + LanguageManager.Instance.GetTextValue(buildingNames[classIndex]) + "'</color>\n";
			}
			else
			{
				// An unbought skill can be bought but not equipped. The points check only turns
				// the cost red here; BuySkillButton does the actual check.
				if (skillsDB[classIndex][skillIndex].lvl == 0)
				{
					BuyButton.interactable = true;
					SelectButton.interactable = false;
					bool f = curPoints[classIndex] >= (skillsDB[classIndex][skillIndex].lvl + 1); //Check points amount
					//Buy/upgrade txt
					BuyButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_buyBut");
					Text t = BuyButton.GetComponentInChildren<Text>();
					t.text += (f ? "" : "<color=red>") +  " (" + (skillsDB[classIndex][skillIndex].lvl + 1) + 
						" " + LanguageManager.Instance.GetTextValue("ui_skills_pointsShort") + ")" + (f ? "" : "</color>");
				}
				else if (skillsDB[classIndex][skillIndex].lvl < maxLvls[classIndex] || (maxLvls[classIndex] <= 3 && skillsDB[classIndex][skillIndex].lvl < 3 && (skillIndex == 0 || skillIndex == 3 || skillIndex == 6)))
				{
					BuyButton.interactable = true;
					bool f = curPoints[classIndex] >= (skillsDB[classIndex][skillIndex].lvl + 1); //Check points amount
					//Buy/upgrade txt
					BuyButton.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt("lang", 0) == 0 ? "UPGRADE" : "УЛУЧШИТЬ";
					Text t = BuyButton.GetComponentInChildren<Text>();
					t.text += (f ? "" : "<color=red>") +  " (" + (skillsDB[classIndex][skillIndex].lvl + 1) + 
						" " + LanguageManager.Instance.GetTextValue("ui_skills_pointsShort") + ")" + (f ? "" : "</color>");
				}
				else
				{
					// Capped skill: if it is below 25 the text asks for a building upgrade,
					// otherwise it shows the localised "max" message. Select keeps its earlier
					// interactable = true.
					BuyButton.gameObject.SetActive(false);
					if (skillsDB[classIndex][skillIndex].lvl < 25)
						upgrade.text = "<color=RED>" + LanguageManager.Instance.GetTextValue("ui_skillNeedUpdateBuilding") + " '" + LanguageManager.Instance.GetTextValue(buildingNames[classIndex]) + "'</color>\n";
					else
					{
						upgrade.text = upgrade.text = LanguageManager.Instance.GetTextValue("ui_skills_max");
					}
				}
			}
			// The skill's own upgrade text is always appended after any status line.
			upgrade.text += skillsDB[classIndex][skillIndex].Upgrage;
		}
		else if (skillIndex == -100)
		{
			icon.gameObject.SetActive(false);
			title.text = "";
			description.text = LanguageManager.Instance.GetTextValue("tutorial_baseChars");
			upgrade.text = "";
			BuyButton.gameObject.SetActive(false);
			SelectButton.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Replaces the text of every Text whose GameObject name is a localisation key.
	/// FindObjectsOfType without includeInactive returns only active objects, so Texts that are
	/// inactive at that moment keep their old text.
	/// </summary>
	void UpdateTranslation()
	{
		foreach (Text go in FindObjectsOfType<Text>())
		{
			if (LanguageManager.Instance.HasKey(go.name))
				go.text = LanguageManager.Instance.GetTextValue(go.name);
		}
	}

	/// <summary>
	/// Persists the shown class, all points and prices, and the chosen skills of all six classes.
	/// Skill levels themselves are written by Skill.SaveSkill, not here.
	/// </summary>
	void SaveAll()
	{
		FileBasedPrefs.SetInt("curChar", classIndex);
		FileBasedPrefs.SetInt("curPoints0", curPoints[0]);
		FileBasedPrefs.SetInt("curPoints1", curPoints[1]);
		FileBasedPrefs.SetInt("curPoints2", curPoints[2]);
		FileBasedPrefs.SetInt("curPoints3", curPoints[3]);
		FileBasedPrefs.SetInt("curPoints4", curPoints[4]);
		FileBasedPrefs.SetInt("curPoints5", curPoints[5]);
		FileBasedPrefs.SetInt("curPrice0", curPrice[0]);
		FileBasedPrefs.SetInt("curPrice1", curPrice[1]);
		FileBasedPrefs.SetInt("curPrice2", curPrice[2]);
		FileBasedPrefs.SetInt("curPrice3", curPrice[3]);
		FileBasedPrefs.SetInt("curPrice4", curPrice[4]);
		FileBasedPrefs.SetInt("curPrice5", curPrice[5]);
		FileBasedPrefs.SetInt("curSkill0_spd", (int)warriorSkill_Speed);
		FileBasedPrefs.SetInt("curSkill0_str", (int)warriorSkill_Strength);
		FileBasedPrefs.SetInt("curSkill0_spc", (int)warriorSkill_Special);
		FileBasedPrefs.SetInt("curSkill1_spd", (int)archerSkill_Speed);
		FileBasedPrefs.SetInt("curSkill1_str", (int)archerSkill_Strength);
		FileBasedPrefs.SetInt("curSkill1_spc", (int)archerSkill_Special);
		FileBasedPrefs.SetInt("curSkill2_spd", (int)wizardSkill_Speed);
		FileBasedPrefs.SetInt("curSkill2_str", (int)wizardSkill_Strength);
		FileBasedPrefs.SetInt("curSkill2_spc", (int)wizardSkill_Special);
		FileBasedPrefs.SetInt("curSkill3_spd", (int)hunterSkill_Speed);
		FileBasedPrefs.SetInt("curSkill3_str", (int)hunterSkill_Strength);
		FileBasedPrefs.SetInt("curSkill3_spc", (int)hunterSkill_Special);
		FileBasedPrefs.SetInt("curSkill4_spd", (int)bersSkill_Speed);
		FileBasedPrefs.SetInt("curSkill4_str", (int)bersSkill_Strength);
		FileBasedPrefs.SetInt("curSkill4_spc", (int)bersSkill_Special);
		FileBasedPrefs.SetInt("curSkill5_spd", (int)necrSkill_Speed);
		FileBasedPrefs.SetInt("curSkill5_str", (int)necrSkill_Strength);
		FileBasedPrefs.SetInt("curSkill5_spc", (int)necrSkill_Special);
		SaveRealLvl();
	}

	/// <summary>
	/// Stores "realLvl_"+classIndex for the shown class: the four attributes plus the levels of its
	/// three chosen skills, minus 2. Example: attributes 3, 2, 0 and 1 with chosen skills at levels
	/// 1, 1 and 1 give 6 + 3 - 2 = 7.
	/// </summary>
	public void SaveRealLvl()
	{
		int s1 = 0;
		int s2 = 0;
		int s3 = 0;
		// Attribute keys are the CharacterClasses enum name plus a suffix. UpdateAttributes and
		// UpgradeAttribute use the same spelling, "_intelegence" included.
		int attr1 = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_endurance", 0); 
		int attr2 = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_strength", 0); 
		int attr3 = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_agility", 0); 
		int attr4 = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_intelegence", 0); 

		switch (classIndex)
		{
		case (int)CharacterClasses.warrior: //"Warrior"
			s1 = (int)warriorSkill_Speed;
			s2 = (int)warriorSkill_Strength;
			s3 = (int)warriorSkill_Special;
			break;
		case (int)CharacterClasses.archer: //Archer
			s1 = (int)archerSkill_Speed;
			s2 = (int)archerSkill_Strength;
			s3 = (int)archerSkill_Special;
			break;
		case (int)CharacterClasses.wizard: //Wizard
			s1 = (int)wizardSkill_Speed;
			s2 = (int)wizardSkill_Strength;
			s3 = (int)wizardSkill_Special;
			break;
		case (int)CharacterClasses.hunter: //Hunter
			s1 = (int)hunterSkill_Speed;
			s2 = (int)hunterSkill_Strength;
			s3 = (int)hunterSkill_Special;
			break;
		case (int)CharacterClasses.berserk: //Berserker
			s1 = (int)bersSkill_Speed;
			s2 = (int)bersSkill_Strength;
			s3 = (int)bersSkill_Special;
			break;
		case (int)CharacterClasses.necromancer: //Necromancer
			s1 = (int)necrSkill_Speed;
			s2 = (int)necrSkill_Strength;
			s3 = (int)necrSkill_Special;
			break;
		}
		FileBasedPrefs.SetInt("realLvl_" + classIndex, attr1 + attr2 + attr4 + attr3 + skillsDB[classIndex][s1].lvl + skillsDB[classIndex][3 + s2].lvl + skillsDB[classIndex][6 + s3].lvl - 2);
	}

	/// <summary>
	/// Resets the shown class's skills and, when returnPoints is set, refunds what the levels cost.
	/// Attributes are neither refunded nor reset. The prefs writes must come before AwakeLoad,
	/// because AwakeLoad reloads every selection and count from prefs.
	/// </summary>
	public void ResetSkills(AudioClip AudioPotion, bool returnPoints)
	{
		if (returnPoints)
		{
			foreach (Skill skill in skillsDB[classIndex])
			{
				// Refunds each level at the price it was bought for. A non-default skill at level
				// 3 returns 3 + 2 + 1 = 6 and ends at 0. A default skill stops at level 1, so at
				// level 3 it returns 3 + 2 = 5.
				while ((skill._default && skill.lvl > 1) || (!skill._default && skill.lvl > 0))
				{
					curPoints[classIndex] += skill.lvl;
					skill.lvl--;
				}
				skill.SaveSkill();
			}
		}
		
		// Sets this class's three chosen skills back to the first of each group. LoadDefault,
		// called through AwakeLoad, picks these values up.
		FileBasedPrefs.SetInt("curSkill" + classIndex + "_spd", 0);
		FileBasedPrefs.SetInt("curSkill" + classIndex + "_str", 0);
		FileBasedPrefs.SetInt("curSkill" + classIndex + "_spc", 0);

		curPrice[classIndex] = 1;

		//Save curpoints
		FileBasedPrefs.SetInt("curPoints0", curPoints[0]);
		FileBasedPrefs.SetInt("curPoints1", curPoints[1]);
		FileBasedPrefs.SetInt("curPoints2", curPoints[2]);
		FileBasedPrefs.SetInt("curPoints3", curPoints[3]);
		FileBasedPrefs.SetInt("curPoints4", curPoints[4]);
		FileBasedPrefs.SetInt("curPoints5", curPoints[5]);
		FileBasedPrefs.SetInt("curPrice0", curPrice[0]);
		FileBasedPrefs.SetInt("curPrice1", curPrice[1]);
		FileBasedPrefs.SetInt("curPrice2", curPrice[2]);
		FileBasedPrefs.SetInt("curPrice3", curPrice[3]);
		FileBasedPrefs.SetInt("curPrice4", curPrice[4]);
		FileBasedPrefs.SetInt("curPrice5", curPrice[5]);

		// AwakeLoad runs SelectClass, so with initialized already true the UI click sound plays
		// here as well as the potion sound below.
		AwakeLoad();
		
		UpdateSkillPoints();
		UpdatePetsPoints();
		UpdateAttributes();
		//SFX
		if (SFXController.Instance && AudioPotion)
			SFXController.Instance.PlaySFX(AudioPotion, SFXController.Instance.transform.position);
	}

	/// <summary>
	/// Grants one skill point to the shown class and saves it before the UI refresh, which re-reads
	/// points from prefs. The sound is skipped during startup.
	/// </summary>
	public void AddLvl(AudioClip AudioLvlUp)
	{
		//Add skillpoints
		curPoints[classIndex] += 1;
		FileBasedPrefs.SetInt("curPoints" + classIndex, curPoints[classIndex]);
		//Update UI
		UpdateSkillPoints();
		UpdatePetsPoints();
		UpdateAttributes();
		//SFX
		if (SFXController.Instance && AudioLvlUp && initialized)
			SFXController.Instance.PlaySFX(AudioLvlUp, SFXController.Instance.transform.position);
	}

	/// <summary>
	/// Same as AddLvl but grants 10 points.
	/// </summary>
	public void AddLvlGreat(AudioClip AudioLvlUp)
	{
		//Add skillpoints
		curPoints[classIndex] += 10;
		FileBasedPrefs.SetInt("curPoints" + classIndex, curPoints[classIndex]);
		//Update UI
		UpdateSkillPoints();
		UpdatePetsPoints();
		UpdateAttributes();
		//SFX
		if (SFXController.Instance && AudioLvlUp && initialized)
			SFXController.Instance.PlaySFX(AudioLvlUp, SFXController.Instance.transform.position);
	}

	/// <summary>
	/// Reloads every class's points from prefs and shows them. Callers must have saved any
	/// in-memory change to curPoints first.
	/// </summary>
	public void UpdateSkillPoints()
	{
		for (int i = 0; i < curPoints.Length; i++)
			curPoints[i] = FileBasedPrefs.GetInt("curPoints" + i, 0);
		
		warPoints.text = curPoints[0].ToString();
		archPoints.text = curPoints[1].ToString();
		wizPoints.text = curPoints[2].ToString();
		huntPoints.text = curPoints[3].ToString();
		bersPoints.text = curPoints[4].ToString();
		necrPoints.text = curPoints[5].ToString();
	}

	/// <summary>
	/// Needs a PetUI_controller somewhere in the scene, because the result of FindObjectOfType is
	/// used directly.
	/// </summary>
	void UpdatePetsPoints()
	{
		//UpdatePets
		FindObjectOfType<PetUI_controller>().CheckUPD();
	}

	/// <summary>
	/// Shows the four attributes of the shown class with their bonus text, upgrade cost and button
	/// state. Points are read from prefs here, not from curPoints.
	/// </summary>
	public void UpdateAttributes() //Update GO Attributes
	{
		int a = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_endurance", 0);
		int s = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_strength", 0);
		int agi = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_agility", 0);
		int i = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_intelegence", 0);

		UpdateColorsForMainAtr(classIndex);

		//GridLayout cell sizes
		float height = atr_grid.GetComponent<RectTransform>().rect.width;
		Vector2 size = new Vector2(height/3 + 80, 100);
		atr_grid.cellSize = size;


		//Endurance
		if (a > 0)
		{
			// Warriors get 1.5 and 0.02 per endurance point, other classes 1 and 0.01. Example:
			// warrior a = 4 shows "+6.0 / +0.08".
			if (classIndex == (int)CharacterClasses.warrior)
				atr_SliderValues[0].text = "+" + (a * 1.5f).ToString("F1") + " / +" + (a * 0.02f).ToString("F2");
			else
				atr_SliderValues[0].text = "+" + a + " / +" + (a * 0.01f).ToString("F2");
		}
		else
			atr_SliderValues[0].text = "";
		//UpgradeValues
		atr_buttons[0].transform.GetChild(0).GetComponentInChildren<Text>().text = a < 50 ? (a + 1).ToString() : "";
		// The button works only if the class has at least a + 1 points and a is below the
		// attribute-building cap of (bld_attributes + 1) × 10. bld_attributes 0 caps at 10, and 2
		// caps at 30.
		atr_buttons[0].interactable = FileBasedPrefs.GetInt("curPoints" + classIndex, 0) >= (a + 1) && a < ((FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10);
		atr_buttons[0].transform.GetChild(1).GetComponentInChildren<Text>().text = atr_buttons[0].interactable ? "+" : ""; //INFO GameObject
		// At 50 the attribute is maxed: the button is hidden and the cost label above is empty.
		atr_buttons[0].gameObject.SetActive(a < 50);
		//UI
		atr_Values[0].text = a.ToString();
		atr_Sliders[0].value = a;


		//Strength
		if (s > 0)
		{
			// Berserkers get 0.75 and 1.5 per strength point, other classes 0.5 and 1. Example: s
			// = 4 on a berserker shows "+3.00 / +6.0".
			if (classIndex == (int)CharacterClasses.berserk)
				atr_SliderValues[1].text = "+" + (s * 0.75f).ToString("F2") + " / +" + (s * 1.5f).ToString("F1");
			else
				atr_SliderValues[1].text = "+" + (s * 0.5f).ToString("F1") + " / +" + s;
		}
		else
			atr_SliderValues[1].text = "";
		//UpgradeValues
		atr_buttons[1].transform.GetChild(0).GetComponentInChildren<Text>().text = s < 50 ? (s + 1).ToString() : "";
		atr_buttons[1].interactable = FileBasedPrefs.GetInt("curPoints" + classIndex, 0) >= (s + 1) && s < ((FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10);
		atr_buttons[1].transform.GetChild(1).GetComponentInChildren<Text>().text = atr_buttons[1].interactable ? "+" : "";
		//Check if maxed
		atr_buttons[1].gameObject.SetActive(s < 50);
		//UI
		atr_Values[1].text = s.ToString();
		atr_Sliders[1].value = s;

		//Agility
		if (agi > 0)
		{
			// Archers and hunters use 0.7%, 0.6% and 1.5 per agility point, other classes 0.5%,
			// 0.4% and 1.
			if (classIndex == (int)CharacterClasses.archer || classIndex == (int)CharacterClasses.hunter)
				atr_SliderValues[2].text = "+" + (agi * 0.7f).ToString("F1") + "% / +" + (agi * 0.6f).ToString("F1") + "% / +" + (agi * 1.5f).ToString("F1");
			else
				atr_SliderValues[2].text = "+" + (agi * 0.5f).ToString("F1") + "% / +" + (agi * 0.4f).ToString("F1") + "% / +" + agi;
		}
		else
			atr_SliderValues[2].text = "";
		//UpgradeValues
		atr_buttons[2].transform.GetChild(0).GetComponentInChildren<Text>().text = agi < 50 ? (agi + 1).ToString() : "";
		atr_buttons[2].interactable = FileBasedPrefs.GetInt("curPoints" + classIndex, 0) >= (agi + 1) && agi < ((FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10);
		atr_buttons[2].transform.GetChild(1).GetComponentInChildren<Text>().text = atr_buttons[2].interactable ? "+" : ""; //INFO GameObject
		//Check if maxed
		atr_buttons[2].gameObject.SetActive(agi < 50);
		//UI
		atr_Values[2].text = agi.ToString();
		atr_Sliders[2].value = agi;

		//Intelligence
		if (i > 0)
		{
			// Wizards and necromancers use 1.5, 0.03 and 1 per intelligence point, other classes
			// 1, 0.02 and 0.5.
			if (classIndex == (int)CharacterClasses.wizard || classIndex == (int)CharacterClasses.necromancer)
				atr_SliderValues[3].text = "+" + (i * 1.5f).ToString("F1") + " / +" + (i * 0.03f).ToString("F2") + " / +" + i.ToString("F0");
			else
				atr_SliderValues[3].text = "+" + i + " / +" + (i * 0.02f).ToString("F2") + " / +" + (i * 0.5f).ToString("F1");
		}
		else
			atr_SliderValues[3].text = "";
		//UpgradeValues
		atr_buttons[3].transform.GetChild(0).GetComponentInChildren<Text>().text = i < 50 ? (i + 1).ToString() : "";
		atr_buttons[3].interactable = FileBasedPrefs.GetInt("curPoints" + classIndex, 0) >= (i + 1) && i < ((FileBasedPrefs.GetInt("bld_attributes", 0) + 1) * 10);
		atr_buttons[3].transform.GetChild(1).GetComponentInChildren<Text>().text = atr_buttons[3].interactable ? "+" : ""; //INFO GameObject
		//Check if maxed
		atr_buttons[3].gameObject.SetActive(i < 50);
		//UI
		atr_Values[3].text = i.ToString();
		atr_Sliders[3].value = i;


		// When nothing is focused, or focus sits on a button that is no longer interactable (often
		// an attribute button just disabled), focus returns to the EventSystem's first selected
		// object, so keyboard or gamepad navigation can continue.
		if (EventSystem.current.currentSelectedGameObject == null || (EventSystem.current.currentSelectedGameObject.GetComponent<Button>() != null && !EventSystem.current.currentSelectedGameObject.GetComponent<Button>().interactable))
			EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
	}

	/// <summary>
	/// The parameter shadows the classIndex field. All titles and bonus texts are reset to white,
	/// then the class's main attribute turns orange; an index outside 0–5 leaves all four white.
	/// </summary>
	public void UpdateColorsForMainAtr(int classIndex)
	{
		atr_Titles[0].color = Color.white;
		atr_SliderValues[0].color = Color.white;
		atr_Titles[1].color = Color.white;
		atr_SliderValues[1].color = Color.white;
		atr_Titles[2].color = Color.white;
		atr_SliderValues[2].color = Color.white;
		atr_Titles[3].color = Color.white;
		atr_SliderValues[3].color = Color.white;
		switch (classIndex)
		{
			case 0: //warrior - endurance
				atr_Titles[0].color = new Color(1f, 0.6f, 0f, 1f);
				atr_SliderValues[0].color = new Color(1f, 0.6f, 0f, 1f);
				break;
			case 1: //archer - agility
			atr_Titles[2].color = new Color(1f, 0.6f, 0f, 1f);
			atr_SliderValues[2].color = new Color(1f, 0.6f, 0f, 1f);
				break;
			case 2: //wizard - int
			atr_Titles[3].color = new Color(1f, 0.6f, 0f, 1f);
			atr_SliderValues[3].color = new Color(1f, 0.6f, 0f, 1f);
				break;
			case 3: //hunter - agility
			atr_Titles[2].color = new Color(1f, 0.6f, 0f, 1f);
			atr_SliderValues[2].color = new Color(1f, 0.6f, 0f, 1f);
				break;
			case 4: //berserker - str
			atr_Titles[1].color = new Color(1f, 0.6f, 0f, 1f);
			atr_SliderValues[1].color = new Color(1f, 0.6f, 0f, 1f);
				break;
			case 5: //necro - int
			atr_Titles[3].color = new Color(1f, 0.6f, 0f, 1f);
			atr_SliderValues[3].color = new Color(1f, 0.6f, 0f, 1f);
				break;
			default: //orig - none
				break;
		}
	}

	/// <summary>
	/// Spends value + 1 points to raise one attribute by 1, up to 50. Example: endurance 4 with 12
	/// points leaves endurance 5 and 7 points. The building cap is not checked here; it is only
	/// enforced through the buttons' interactable state in UpdateAttributes.
	/// </summary>
	public void UpgradeAttribute(int index)
	{
		int points = FileBasedPrefs.GetInt("curPoints" + classIndex, 0);
		int a = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_endurance", 0);
		int s = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_strength", 0);
		int agi = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_agility", 0);
		int i = FileBasedPrefs.GetInt(((CharacterClasses)classIndex).ToString() + "_intelegence", 0);

		switch (index)
		{
			case 0: //Endurance
				if (points >= a + 1 && a < 50)
				{	
					points -= a + 1;
					a += 1;
					//Animation
					atr_Values[0].GetComponent<Animator>().SetTrigger("Up");
				}
				break;
			case 1: //Strength
				if (points >= s + 1 && s < 50)
				{	
					points -= s + 1;
					s += 1;
					//Animation
					atr_Values[1].GetComponent<Animator>().SetTrigger("Up");
				}
				break;
			case 2: //Agility
				if (points >= agi + 1 && agi < 50)
				{	
					points -= agi + 1;
					agi += 1;
					//Animation
					atr_Values[2].GetComponent<Animator>().SetTrigger("Up");
				}
				break;
			case 3: //Intelegence
				if (points >= i + 1 && i < 50)
				{	
					points -= i + 1;
					i += 1;
					//Animation
					atr_Values[3].GetComponent<Animator>().SetTrigger("Up");
				}
				break;

		}

		// All four attributes and the points are written back on every call, so an unknown index,
		// or a case that fails its check, rewrites the same values.
		FileBasedPrefs.SetInt("curPoints" + classIndex, points);
		FileBasedPrefs.SetInt(((CharacterClasses)classIndex).ToString() + "_endurance", a);
		FileBasedPrefs.SetInt(((CharacterClasses)classIndex).ToString() + "_strength", s);
		FileBasedPrefs.SetInt(((CharacterClasses)classIndex).ToString() + "_agility", agi);
		FileBasedPrefs.SetInt(((CharacterClasses)classIndex).ToString() + "_intelegence", i);
		UpdateSkillPoints();
		UpdateAttributes();
	}

	/// <summary>
	/// FileBasedPrefs.ManualySave is called when the application quits.
	/// </summary>
	void OnApplicationQuit ()
	{
		FileBasedPrefs.ManualySave();
	}

	//	UI		//
	//-------------------------------------------------
	//SelectClassUI
	public void SelectClass(int index)
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
		classIndex = index;

		FileBasedPrefs.SetInt("curChar", classIndex);
		skillIndex = -100;
		for (int i = 0; i < SkillsGoDb.Length; i++)
			if (i == classIndex)
				SkillsGoDb[i].gameObject.SetActive(true);
			else
				SkillsGoDb[i].gameObject.SetActive(false);

		//UpdateShop
		ItemsShopManager.Instance.UpdateSlotsScreen();
		//UpdatePets
		FindObjectOfType<PetUI_controller>().CheckMyPet();

		UpdateAttributes ();
		DrawDetails();
		// Load comes last, so the grid and points panels are repainted for the new classIndex
		// after the details panel has been cleared.
		Load();
	}
	//ChoseSkillButtonUI
	public void ChoseSkillButton(int index)
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
		skillIndex = index;
		DrawDetails();
	}
	//SelectSkillUI
	public void SelectSkill()
	{
		if (!SelectButton.interactable)
			return;
		//SelectSkillButton
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
		if (classIndex == (int)CharacterClasses.warrior)
		{ //warrior
			if (skillIndex < 3)
				warriorSkill_Speed = (WarriorSkillsSpeed)skillIndex;
			else if (skillIndex < 6)
				warriorSkill_Strength = (WarriorSkillsStrength)(skillIndex - 3);
			else if (skillIndex < 9)
				warriorSkill_Special = (WarriorSkillsSpecial)(skillIndex - 6);
		}
		else if (classIndex == (int)CharacterClasses.archer)
		{ //archer
			if (skillIndex < 3)
				archerSkill_Speed = (ArcherSkillsSpeed)skillIndex;
			else if (skillIndex < 6)
				archerSkill_Strength = (ArcherSkillsStrength)(skillIndex - 3);
			else if (skillIndex < 9)
				archerSkill_Special = (ArcherSkillsSpecial)(skillIndex - 6);
		}
		else if (classIndex == (int)CharacterClasses.wizard)
		{ //wizard
			if (skillIndex < 3)
				wizardSkill_Speed = (WizardSkillsSpeed)skillIndex;
			else if (skillIndex < 6)
				wizardSkill_Strength = (WizardSkillsStrength)(skillIndex - 3);
			else if (skillIndex < 9)
				wizardSkill_Special = (WizardSkillsSpecial)(skillIndex - 6);
		}
		else if (classIndex == (int)CharacterClasses.hunter)
		{ //hunter
			if (skillIndex < 3)
				hunterSkill_Speed = (HunterSkillsSpeed)skillIndex;
			else if (skillIndex < 6)
				hunterSkill_Strength = (HunterSkillsStrength)(skillIndex - 3);
			else if (skillIndex < 9)
				hunterSkill_Special = (HunterSkillsSpecial)(skillIndex - 6);
		}
		else if (classIndex == (int)CharacterClasses.berserk)
		{ //berserk
			if (skillIndex < 3)
				bersSkill_Speed = (BerserkerSkillsSpeed)skillIndex;
			else if (skillIndex < 6)
				bersSkill_Strength = (BerserkerSkillsStrength)(skillIndex - 3);
			else if (skillIndex < 9)
				bersSkill_Special = (BerserkerSkillsSpecial)(skillIndex - 6);
		}
		else if (classIndex == (int)CharacterClasses.necromancer)
		{ //necromancer
			if (skillIndex < 3)
				necrSkill_Speed = (NecromSkillSpeed)skillIndex;
			else if (skillIndex < 6)
				necrSkill_Strength = (NecromSkillStrength)(skillIndex - 3);
			else if (skillIndex < 9)
				necrSkill_Special = (NecromSkillSpecial)(skillIndex - 6);
		}

		// Load moves the white highlight and selected background to the new choice.
		DrawDetails();
		Load();

	}

	/// <summary>
	/// Reverses the group mapping: below 3 is speed, 3–5 strength, and anything from 6 up counts as
	/// special. A class index other than 0–4 is handled as necromancer.
	/// </summary>
	bool IsSkillSelected(int index)
	{
		if (classIndex == (int)CharacterClasses.warrior)
		{ //warrior
			if (index < 3)
				return index == (int)warriorSkill_Speed;
			if (index < 6)
				return index == (int)warriorSkill_Strength + 3;
			return index == (int)warriorSkill_Special + 6;
		}
		else if (classIndex == (int)CharacterClasses.archer)
		{ //archer
			if (index < 3)
				return index == (int)archerSkill_Speed;
			if (index < 6)
				return index == (int)archerSkill_Strength + 3;
			return index == (int)archerSkill_Special + 6;
		}
		else if (classIndex == (int)CharacterClasses.wizard)
		{ //wizard
			if (index < 3)
				return index == (int)wizardSkill_Speed;
			if (index < 6)
				return index == (int)wizardSkill_Strength + 3;
			return index == (int)wizardSkill_Special + 6;
		}
		else if (classIndex == (int)CharacterClasses.hunter)
		{ //hunter
			if (index < 3)
				return index == (int)hunterSkill_Speed;
			if (index < 6)
				return index == (int)hunterSkill_Strength + 3;
			return index == (int)hunterSkill_Special + 6;
		}
		else if (classIndex == (int)CharacterClasses.berserk)
		{ //berserk
			if (index < 3)
				return index == (int)bersSkill_Speed;
			if (index < 6)
				return index == (int)bersSkill_Strength + 3;
			return index == (int)bersSkill_Special + 6;
		}
		else
		{ //necromancer
			if (index < 3)
				return index == (int)necrSkill_Speed;
			if (index < 6)
				return index == (int)necrSkill_Strength + 3;
			return index == (int)necrSkill_Special + 6;
		}
	}

	/// <summary>
	/// Buys or upgrades the skill in the details panel for lvl + 1 points. Example: level 2 with 5
	/// points leaves level 3 and 2 points. After a purchase the skill is equipped.
	/// </summary>
	public void BuySkillButton()
	{
		// A hidden Buy button means the skill is locked or capped; this guard also covers the
		// gamepad X path in Update.
		if (!BuyButton.gameObject.activeSelf)
			return;
		//Change skill lvl
		if (curPoints[classIndex] >= skillsDB[classIndex][skillIndex].lvl + 1)
		{	
			curPoints[classIndex] -= skillsDB[classIndex][skillIndex].lvl + 1;
			skillsDB[classIndex][skillIndex].lvl += 1;
			// The level is saved first, then SaveAll persists points and prices. That must happen
			// before Load, which re-reads points from prefs.
			skillsDB[classIndex][skillIndex].SaveSkill();
			curPrice[classIndex] += 1;
			SaveAll();
			Load();
			// DrawDetails runs before SelectSkill so the Select button's interactable state
			// reflects the new level; a first purchase therefore equips the skill, even though
			// Select was disabled at level 0.
			DrawDetails();
			SelectSkill();
		}
		else
		{
			// When there are not enough points, time scale is set to 1 and the class button's
			// Animation plays.
			Time.timeScale = 1f;
			GetCharacterButton().GetComponent<Animation>().Play();
		}
	}

	/// <summary>
	/// Maps classIndex to its class button, falling back to the warrior button for any other value.
	/// </summary>
	Button GetCharacterButton()
	{
		switch (classIndex)
		{
			case 0: return WarriorButton;
			case 1: return ArcherButton;
			case 2: return WizardButton;
			case 3: return HunterButton;
			case 4: return BerserkerButton;
			case 5: return NecromButton;
			default: return WarriorButton;
		}
	}

	public void WarningCancel ()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
		WarningWindow.SetActive (false);
	}

	public void ButNext()
	{
		if (SFXController.Instance && initialized)
			SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
		LoadNext();
	}

	/// <summary>
	/// Works only while the button named ButtonBack is interactable. It saves, disables that button
	/// so the fade cannot start twice, and loads "Base".
	/// </summary>
	public void ButBack() //UIbut>back
	{
		if (GameObject.Find("ButtonBack").GetComponent<Button>().interactable)
		{	
			if (SFXController.Instance && initialized)
				SFXController.Instance.PlaySFX(UI_effect, SFXController.Instance.transform.position);
			SaveAll(); 
			GameObject.Find("ButtonBack").GetComponent<Button>().interactable = false;
			// The third argument is true only when the "set_CloudSync" key is 1 and "needSync" is
			// not -1; both keys are read from Unity's PlayerPrefs, not FileBasedPrefs.
			Fading.LoadScene("Base", false, PlayerPrefs.GetInt("set_CloudSync") == 1 && !(PlayerPrefs.GetInt("needSync", 0) == -1), true);
		}
	}

	/// <summary>
	/// Saves everything, then disables the button named ButtonNext so repeat presses on it cannot
	/// start a second load of "world".
	/// </summary>
	public void LoadNext() //UIbut>next
	{
		SaveAll();
		GameObject.Find("ButtonNext").GetComponent<Button>().interactable = false;
		Fading.LoadScene("world", false, false, true);
	}

}
