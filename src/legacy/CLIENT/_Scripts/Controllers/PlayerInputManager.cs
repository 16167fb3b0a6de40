/*
 * Drives the local player's in-game HUD and turns keyboard, gamepad and on-screen button input
 * into character actions. Update reads bindings each frame and calls Attack, AttackStr, Block,
 * Roll and the usable-slot methods, which forward to the character's controller reached through
 * GameManager.Instance.Player_Mine(). LateUpdate first runs the deferred Init once a player
 * exists, then mirrors HP, stamina, XP, poison, petrification and the current target onto bars and
 * texts, each damage bar trailed by a lagging "old" bar. The selected usable slot, curUsableIndex,
 * is shared by Init, Update, UseSlotButton and UpdateSlots and is saved to FileBasedPrefs whenever
 * it changes. FixedUpdate tracks network idle time and starts the red low-health screen pulse that
 * GetDamageScreen also uses.
 */
using Kingdom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene-wide singleton registered in Awake; other code reaches it through Instance.
/// </summary>
public class PlayerInputManager : MonoBehaviour {
	private Animation HP_anim;
	public Image HP_bar, ST_bar, HP_barOld, ST_barOld, HP_barInd, ST_barInd, XP_bar;
    public Slider PoisonBar, PertificationBar;
    public Text itemTitleText;
	public Button[] usSlots;
	public Text HP_text, ST_text, XP_text, LVL_text;
	public Image pointBg;
	public Sprite pointBgWar, pointBgArch, pointBgWiz, pointBgHunt, pointBgBers, pointBgNecr;
    /// <summary>
    /// Indexed by the integer value of a targeted mob's mobPriority in LateUpdate, so it needs one
    /// entry per priority that can reach the normal mob panel.
    /// </summary>
    public Color[] mobNameColor = new Color[3];
	public Image mobHp1, mobHp2, mobHp1_old, mobHp2_old;
	public Text mobStatsText, mobClassText;
	public Image bossHp1, bossHp2;
    public Text bossNameText;
	[Header ("Skills icons")]
	public Image SpeedAttack;
	public Image StrengthAttack;
	public Image SpecialAttack, SpeedAttackMin, StrengthAttackMin, SpecialAttackMin;
    public Button JerkButton;
    public Sprite[] warriorSkills, archerSkills, wizardSkills, hunterSkills, bersSkills, necrSkills;
	/// <summary>
	/// Built in Init as six rows in class order warrior, archer, wizard, hunter, berserker,
	/// necromancer; each row holds speed icons from index 0, strength icons from 3 and special
	/// icons from 6.
	/// </summary>
	private Sprite[][] skillsIcons;
    public UltimateJoystick joystick;
    public Toggle togVibr, togStick, togStickRun;
    /// <summary>
    /// -1 means no usable slot is selected; otherwise an index into the player's usables array,
    /// kept in step with the "curUsableIndex" pref.
    /// </summary>
    public bool vibration;

    public Image RedScreen;
    [Header ("Buffs")]
    public GameObject Buff;
    public Transform buffsParent;
    private List<EffectIcon> buffsObjects = new List<EffectIcon> ();
    private int curUsableIndex = -1;

	/// <summary>
	/// Set by Init; UpdateSkillsIcons and UpdateBarsSize do nothing until it is true, and
	/// LateUpdate keeps calling Init until it is.
	/// </summary>
	private bool initialized;
	public static PlayerInputManager Instance;
	public Color warCol, arhcCol, wizCol, huntCol, bersCol, necrCol;

    private UI_RightTopBar RightTopBar;

    /// <summary>
    /// Seconds the HP "old" bar has waited since it last matched the live bar; the trailing bar
    /// starts catching up after 0.65 s.
    /// </summary>
    private bool oncePerUpdate;
    private float hpOld_time;
    private float stOld_time;
    /// <summary>
    /// Delay timer for the target's trailing HP bars, with a threshold of 0.3 s.
    /// </summary>
    private float enemyOld;
    /// <summary>
    /// Pixel width of the HP and stamina bars from UpdateBarsSize; LateUpdate multiplies them by
    /// the fill amount to place the end markers.
    /// </summary>
    private float sizeHP;
    private float sizeST;
    /// <summary>
    /// Last target drawn; when it changes the trailing target bars snap rather than animate from
    /// the old mob's health.
    /// </summary>
    private Creature oldTarget;
    /// <summary>
    /// Lets Attack write the "normalAttack" pref only on the first attack after Awake reset it to
    /// 0.
    /// </summary>
    private bool normalAttack;
    public bool spdAtck;
    public bool blockWasPressed;
    /// <summary>
    /// True while RedScreenImpulse is fading, so FixedUpdate does not restart the low-health pulse
    /// every physics step.
    /// </summary>
    private bool colored;
    /// <summary>
    /// Seconds of no input while connected; past 35 s the player is reported as sleeping.
    /// </summary>
    private float sleepTime;
    public bool PlayerIsSleeped;

    /// <summary>
    /// Registers the singleton, resets the first-attack pref and makes the red overlay fully
    /// transparent before any pulse runs.
    /// </summary>
    void Awake () {
		Instance = this;
		FileBasedPrefs.SetInt ("normalAttack", 0);
        RedScreen.color = new Color (1, 1, 1, 0);
    }

    /// <summary>
    /// Deferred setup, retried from LateUpdate, because the local player may not exist yet when
    /// this component wakes, and it is skipped on the death screen.
    /// </summary>
    void Init()
    {
        if (initialized || GameManager.Instance.Player_Mine() == null)
            return;
        if (GameManager.Instance.screenState == GameManager.ScreenStates.DEATHSCREEN)
            return;

        RightTopBar = this.GetComponentInChildren<UI_RightTopBar>();
        // Restores the saved slot only if it is above 0, below the last index and still holds an
        // item; otherwise the nearest filled slot from 0 is picked (possibly -1) and saved.
        if (GameManager.Instance.Player_Mine().usables.Length != 0)
        {
            if (FileBasedPrefs.GetInt("curUsableIndex", 0) > 0 && FileBasedPrefs.GetInt("curUsableIndex", 0) < GameManager.Instance.Player_Mine().usables.Length - 1 && GameManager.Instance.Player_Mine().usables[FileBasedPrefs.GetInt("curUsableIndex", 0)] != null)
                curUsableIndex = FileBasedPrefs.GetInt("curUsableIndex", 0);
            else
            {
                curUsableIndex = UsableGetNeighbour(0);
                FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
            }
        }

		// The low-health pulse animation sits on a parent of the HP bar; it may be missing, which
		// LateUpdate checks.
		HP_anim = HP_bar.GetComponentInParent<Animation>();

		UpdateSlots();
		UpdateBuffsList();

        // The icon table must exist and initialized must be true before UpdateSkillsIcons and
        // UpdateBarsSize run, or both return at once.
        skillsIcons = new Sprite[6][];
        skillsIcons[0] = warriorSkills;
        skillsIcons[1] = archerSkills;
        skillsIcons[2] = wizardSkills;
        skillsIcons[3] = hunterSkills;
        skillsIcons[4] = bersSkills;
        skillsIcons[5] = necrSkills;
        initialized = true;

        UpdateSkillsIcons();
        UpdateBarsSize();
    }

    /// <summary>
    /// Shows or hides the three mobile skill buttons as whole objects, through the parents of their
    /// icon images.
    /// </summary>
    public void ChangeSkillsMobileInteractable(bool interactable)
    {
        SpeedAttack.transform.parent.gameObject.SetActive(interactable);
        SpecialAttack.transform.parent.gameObject.SetActive(interactable);
        StrengthAttack.transform.parent.gameObject.SetActive(interactable);
    }

    /// <summary>
    /// Recolours the three skill button backgrounds with the class colour and picks each icon from
    /// the class row of skillsIcons by the chosen skill's enum value plus its group offset. Custom
    /// skills then replace icons, and the small "Min" buttons copy the result.
    /// </summary>
    public void UpdateSkillsIcons()
    {
        if (!GameManager.Instance.Player_Mine() || !initialized)
            return;

        // Each class colour takes its alpha from the current strength button background, so the
        // buttons keep whatever transparency they already have.
        warCol = new Color(0.6F, 0.06F, 0.06F, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        arhcCol = new Color(0.08F, 0.4F, 0.08F, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        wizCol = new Color(0.15F, 0.15F, 0.5F, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        huntCol = new Color(0.5F, 0.25F, 0.1F, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        bersCol = new Color(0.75F, 0.15F, 0.15F, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        necrCol = new Color(0.5F, 0.25F, 0.5F, StrengthAttack.transform.parent.GetComponent<Image>().color.a);

        if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.WARRIOR)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = warCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = warCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = warCol;
            // Speed icon index is the skill enum value itself; strength adds 3 and special adds 6.
            // For example a strength enum value of 1 picks sprite 4 of the row.
            SpeedAttack.sprite = skillsIcons[0][(int)GameManager.Instance.Player_Mine().ctrl.warriorSkill_Speed];
            StrengthAttack.sprite = skillsIcons[0][3 + (int)GameManager.Instance.Player_Mine().ctrl.warriorSkill_Strength];
            SpecialAttack.sprite = skillsIcons[0][6 + (int)GameManager.Instance.Player_Mine().ctrl.warriorSkill_Special];
            pointBg.sprite = pointBgWar;
        }
        else if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.ARCHER)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = arhcCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = arhcCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = arhcCol;
            SpeedAttack.sprite = skillsIcons[1][(int)GameManager.Instance.Player_Mine().ctrl.archerSkill_Speed];
            StrengthAttack.sprite = skillsIcons[1][3 + (int)GameManager.Instance.Player_Mine().ctrl.archerSkill_Strength];
            SpecialAttack.sprite = skillsIcons[1][6 + (int)GameManager.Instance.Player_Mine().ctrl.archerSkill_Special];
            pointBg.sprite = pointBgArch;
        }
        else if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.WIZARD)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = wizCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = wizCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = wizCol;
            SpeedAttack.sprite = skillsIcons[2][(int)GameManager.Instance.Player_Mine().ctrl.wizardSkill_Speed];
            StrengthAttack.sprite = skillsIcons[2][3 + (int)GameManager.Instance.Player_Mine().ctrl.wizardSkill_Strength];
            SpecialAttack.sprite = skillsIcons[2][6 + (int)GameManager.Instance.Player_Mine().ctrl.wizardSkill_Special];
            pointBg.sprite = pointBgWiz;
        }
        else if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.HUNTER)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = huntCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = huntCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = huntCol;
            SpeedAttack.sprite = skillsIcons[3][(int)GameManager.Instance.Player_Mine().ctrl.hunterSkill_Speed];
            StrengthAttack.sprite = skillsIcons[3][3 + (int)GameManager.Instance.Player_Mine().ctrl.hunterSkill_Strength];
            SpecialAttack.sprite = skillsIcons[3][6 + (int)GameManager.Instance.Player_Mine().ctrl.hunterSkill_Special];
            pointBg.sprite = pointBgHunt;
        }
        else if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.BERSERKER)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = bersCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = bersCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = bersCol;
            SpeedAttack.sprite = skillsIcons[4][(int)GameManager.Instance.Player_Mine().ctrl.bersSkill_Speed];
            StrengthAttack.sprite = skillsIcons[4][3 + (int)GameManager.Instance.Player_Mine().ctrl.bersSkill_Strength];
            SpecialAttack.sprite = skillsIcons[4][6 + (int)GameManager.Instance.Player_Mine().ctrl.bersSkill_Special];
            pointBg.sprite = pointBgBers;
        }
        else if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.NECROM)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = necrCol;
            SpecialAttack.transform.parent.GetComponent<Image>().color = necrCol;
            StrengthAttack.transform.parent.GetComponent<Image>().color = necrCol;
            SpeedAttack.sprite = skillsIcons[5][(int)GameManager.Instance.Player_Mine().ctrl.NecroSPD];
            StrengthAttack.sprite = skillsIcons[5][3 + (int)GameManager.Instance.Player_Mine().ctrl.NecroSTR];
            SpecialAttack.sprite = skillsIcons[5][6 + (int)GameManager.Instance.Player_Mine().ctrl.NecroSPEC];
            pointBg.sprite = pointBgNecr;
        }

        // A custom skill set on the controller overrides the class icon for that slot, whatever
        // class branch ran above.
        if (GameManager.Instance.Player_Mine().ctrl.customSkill_Spd != null)
            SpeedAttack.sprite = GameManager.Instance.Player_Mine().ctrl.customSkill_Spd.icon;
        if (GameManager.Instance.Player_Mine().ctrl.customSkill_Str != null)
            StrengthAttack.sprite = GameManager.Instance.Player_Mine().ctrl.customSkill_Str.icon;
        if (GameManager.Instance.Player_Mine().ctrl.customSkill_Spec != null)
            SpecialAttack.sprite = GameManager.Instance.Player_Mine().ctrl.customSkill_Spec.icon;

        // The compact buttons are not set up on their own; they mirror the colour and sprite just
        // chosen for the large ones.
        SpeedAttackMin.transform.parent.GetComponent<Image>().color = SpeedAttack.transform.parent.GetComponent<Image>().color;
        SpecialAttackMin.transform.parent.GetComponent<Image>().color = SpecialAttack.transform.parent.GetComponent<Image>().color;
        StrengthAttackMin.transform.parent.GetComponent<Image>().color = StrengthAttack.transform.parent.GetComponent<Image>().color;

        SpeedAttackMin.sprite = SpeedAttack.sprite;
        StrengthAttackMin.sprite = StrengthAttack.sprite;
        SpecialAttackMin.sprite = SpecialAttack.sprite;
    }

    /// <summary>
    /// Sets bar widths from max HP and max stamina: 100 px for the first ten points, then 5 px each
    /// up to 20, 6 up to 30, 4 up to 40, 3 up to 50, 2 up to 75, and nothing past that. For HP_max
    /// 25 the loop gives 100 + 50 + 30 = 180 px; the top width is 330 px, and a maximum of 0 or
    /// less leaves 0.
    /// </summary>
    public void UpdateBarsSize()
    {
        float sizeHP = 0f;
        if (!initialized || !GameManager.Instance?.Player_Mine()) return;

        // Assigning 100 while i is below 10 means the first ten iterations together give a flat
        // 100, not 10 increments.
        float sizeST = 0f; for (int i = 0; i < GameManager.Instance.Player_Mine().HP_max; i++) { if (i < 10) sizeHP = 100; else if (i < 20) sizeHP += 5; else if (i < 30) sizeHP += 6; else if (i < 40) sizeHP += 4; else if (i < 50) sizeHP += 3; else if (i < 75) sizeHP += 2; else break; }
        this.sizeHP = sizeHP;
        HP_bar.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeHP, HP_bar.transform.parent.GetComponent<RectTransform>().sizeDelta.y);
        // Captures the marker's resting position; LateUpdate only rewrites x, so the y stored here
        // is kept.
        tempHp.x = HP_barInd.rectTransform.localPosition.x;
        tempHp.y = HP_barInd.rectTransform.localPosition.y;

        // Same width table as HP, applied to max stamina.
        for (int i = 0; i < GameManager.Instance.Player_Mine().ST_max; i++) { if (i < 10) sizeST = 100; else if (i < 20) sizeST += 5; else if (i < 30) sizeST += 6; else if (i < 40) sizeST += 4; else if (i < 50) sizeST += 3; else if (i < 75) sizeST += 2; else break; }
        this.sizeST = sizeST;
        ST_bar.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeST, ST_bar.transform.parent.GetComponent<RectTransform>().sizeDelta.y);
        tempSt.x = HP_barInd.rectTransform.localPosition.x;
        tempSt.y = ST_barInd.rectTransform.localPosition.y;
    }

    /// <summary>
    /// Redraws every usable slot button. A slot is shown if its index is below the player's
    /// usablesSize, or below the "bld_pockets" pref when no player exists. Child 0 is a text turned
    /// on only for filled slots, child 1 the item icon, child 2 the count text and child 3 the
    /// selection highlight.
    /// </summary>
    public void UpdateSlots () {
		for (int i = 0; i < usSlots.Length; i++) {
            if (usSlots[i] == null) continue;
			usSlots[i].gameObject.SetActive (i < (GameManager.Instance.Player_Mine() ? GameManager.Instance.Player_Mine().usablesSize : FileBasedPrefs.GetInt ("bld_pockets", 0)));
			// Highlight and label are cleared on every slot first, so a slot that stops being
			// selected or filled loses them even if the branches below skip it.
			usSlots[i].transform.GetChild (3).GetComponentInChildren<Image> ().color = Color.clear;
			usSlots[i].transform.GetChild (0).GetComponentInChildren<Text> ().enabled = false;

			if (usSlots[i].gameObject.activeInHierarchy && GameManager.Instance.Player_Mine()) {

				if (GameManager.Instance.Player_Mine().usables[i] != null)
                {
					// The white selection highlight is drawn only when the "input" PlayerPrefs
					// value is 2, read from PlayerPrefs here rather than FileBasedPrefs.
					if (curUsableIndex == i && PlayerPrefs.GetInt ("input", 0) == 2) {
						usSlots[i].transform.GetChild (3).GetComponentInChildren<Image> ().color = Color.white;
					}
					usSlots[i].transform.GetChild (0).GetComponentInChildren<Text> ().enabled = true;
					usSlots[i].transform.GetChild (1).GetComponentInChildren<Image> ().color = Color.white;
					usSlots[i].transform.GetChild (1).GetComponentInChildren<Image> ().sprite = GameManager.Instance.Player_Mine().usables[i].Icon;
					// Filled slots get a half-transparent background; empty ones drop to alpha
					// 0.05 and show no icon or count.
					usSlots[i].GetComponentInChildren<Image> ().color = new Color (1, 1, 1, 0.5f);
					usSlots[i].transform.GetChild (2).GetComponentInChildren<Text> ().text = GameManager.Instance.Player_Mine().usables[i].count.ToString ();
				} else {
					
					usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.clear;
					usSlots[i].GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.05f);
					usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = "";
				}
			}
		}
	}

    /// <summary>
    /// Consumes one use of the item in the given slot. Dead players (HP_cur exactly 0) and passive
    /// items are ignored; the slot display is redrawn afterwards in every other case.
    /// </summary>
    public void UseSlotButton (int index) {
        if (GameManager.Instance.Player_Mine().HP_cur == 0) return;

        if (GameManager.Instance.Player_Mine().usables[index] != null)
        {
            if (!GameManager.Instance.Player_Mine().usables[index].passive)
            {
                // The item's effect is applied to the player with the flag true; its sound plays
                // only if an SFX controller exists and the item has one.
                GameManager.Instance.Player_Mine().AddEffect(GameManager.Instance.Player_Mine().usables[index].effect, true);
                if (SFXController.Instance && GameManager.Instance.Player_Mine().usables[index].useSound != null)
                {
                    SFXController.Instance.PlaySFX(GameManager.Instance.Player_Mine().usables[index].useSound);
                }
                // A per-item-name counter in FileBasedPrefs is decremented only while above 1, so
                // it never drops below 1 this way.
                if (FileBasedPrefs.GetInt(GameManager.Instance.Player_Mine().usables[index].Name, 0) > 1)
                    FileBasedPrefs.SetInt(GameManager.Instance.Player_Mine().usables[index].Name, FileBasedPrefs.GetInt(GameManager.Instance.Player_Mine().usables[index].Name, 0) - 1);
                GameManager.Instance.Player_Mine().usables[index].count--;

                // At zero the item leaves the inventory and the slot; if a slot was selected,
                // selection moves to the nearest filled slot around the emptied index, or -1 when
                // none is within reach.
                if (GameManager.Instance.Player_Mine().usables[index].count <= 0)
                {
                    GameManager.Instance.Player_Mine().inventory.Remove(GameManager.Instance.Player_Mine().usables[index]);
                    GameManager.Instance.Player_Mine().usables[index] = null;
                    if (curUsableIndex != -1)
                    {
                        curUsableIndex = UsableGetNeighbour(index);
                        FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                    }
                }
            }
        }
        if (GameManager.Instance.Player_Mine())
			UpdateSlots();
	}

	/// <summary>
	/// Per-frame input read, skipped while paused (timeScale 0), with no player, or outside the
	/// normal screen state. Attack, strength and special inputs need a living player and, in the
	/// tutorial, the matching permission flag; roll, tab switching, gamepad slot handling and
	/// retargeting do not check alive.
	/// </summary>
	void Update () {
        if (!GameManager.Instance || Time.timeScale == 0 || GameManager.Instance.Player_Mine() == null)
            return;

        if (Time.time > 0 && GameManager.Instance.screenState == GameManager.ScreenStates.NONE)
        {
            if (GameManager.Instance.Player_Mine().alive)
            {
                if (GameManager.Instance.inputType == GameManager.InputTypes.PC || GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
                {
                    if (GameManager.Instance.location != Locations.tutorial || LocationManager_TutorialLight.CanUse_AttackSpd)
                    {
                        // Speed attack ignores clicks over UI elements so pressing HUD buttons
                        // does not also attack.
                        if (!EventSystem.current.IsPointerOverGameObject())
                        {
                            // Held button 6 calls Attack(true) every frame; the controller's
                            // nextAttack time in Attack limits the real rate.
                            if (KeyBinding.GetButton(6, false))
                                Attack(true);
                            else if (KeyBinding.GetButtonUp(6, false))
                                Attack(false);
                        }
                    }
                    if (GameManager.Instance.location != Locations.tutorial || LocationManager_TutorialLight.CanUse_AttackStr)
                    {
                        // Strength attack fires on press, but hunters keep triggering it each
                        // frame while the button is held.
                        if (KeyBinding.GetButtonDown(7, false) || (GameManager.Instance.Player_Mine().charClass == CharacterClasses.HUNTER && KeyBinding.GetButton(7, false)))
                            AttackStr(true);
                        if (KeyBinding.GetButtonUp(7, false))
                            AttackStr(false);
                    }

                    if (GameManager.Instance.location != Locations.tutorial || LocationManager_TutorialLight.CanUse_AttackSpec)
                    {
                        if (KeyBinding.GetButtonDown(8, false))
                            Block(true);
                        if (KeyBinding.GetButtonUp(8, false))
                            Block(false);
                    }
                }
                else
                {
                    // On touch input the speed attack is driven by the spdAtck flag that
                    // SpdAttackPress sets from the on-screen button.
                    if (spdAtck)
                        Attack(true);
                }
            }
            if (KeyBinding.GetButtonDown(13, false))
            {
                Roll();
            }
            if (KeyBinding.GetButtonUp(5, false))
            {
                // Button 5 cycles the top-right bar to the next tab number.
                RightTopBar.ChangeTab((int)RightTopBar.cur_state + 1);
            }

            Vector2 moveVector = Vector2.zero;

            // On gamepad the right stick chooses targets, and buttons 2, 3 and 4 browse and use
            // the usable slots.
            if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
            {
                moveVector.x = KeyBinding.Instance.playerActions.ActiveDevice.RightStick.X;
                moveVector.y = KeyBinding.Instance.playerActions.ActiveDevice.RightStick.Y;
                // Stick input is clamped to length 1 so diagonals are no stronger than straight
                // pushes.
                if (moveVector.magnitude > 1) moveVector.Normalize();
                
                // If nothing is selected but an item now sits within reach of index 0, select it;
                // UsableGetNeighbour(-1) with both directions checks indices 0 to 3.
                if (curUsableIndex == -1 && UsableGetNeighbour(-1) != -1)
                {
                    curUsableIndex = UsableGetNeighbour(-1);
                    FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                    UpdateSlots();
                }

                if (curUsableIndex != -1 && KeyBinding.GetButtonDown(4, false))
                {
                    // After using the current item, selection jumps to the filled slot nearest
                    // index 0, not the one next to the slot just used.
                    UseSlotButton(curUsableIndex);
                    curUsableIndex = UsableGetNeighbour(0);
                    FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                    UpdateSlots();
                }
                if (GameManager.Instance.Player_Mine().usables.Length != 0 && KeyBinding.GetButtonDown(3, false))
                {
                    // Button 3 steps left only; nothing changes if no filled slot lies within four
                    // places, though the slots are still redrawn.
                    if (UsableGetNeighbour(curUsableIndex, true, false) != -1)
                    {
                        curUsableIndex = UsableGetNeighbour(curUsableIndex, true, false);
                        if (curUsableIndex < 0)
                            curUsableIndex = GameManager.Instance.Player_Mine().usables.Length - 1;
                        FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                    }
                    UpdateSlots();
                }
                if (GameManager.Instance.Player_Mine().usables.Length != 0 && KeyBinding.GetButtonDown(2, false))
                {
                    // Button 2 is the rightward counterpart of the step above.
                    if (UsableGetNeighbour(curUsableIndex, false, true) != -1)
                    {
                        curUsableIndex = UsableGetNeighbour(curUsableIndex, false, true);
                        if (curUsableIndex > GameManager.Instance.Player_Mine().usables.Length - 1)
                            curUsableIndex = 0;
                        FileBasedPrefs.SetInt("curUsableIndex", curUsableIndex);
                    }
                    UpdateSlots();
                }

                // A stick push only shifts an existing target; with no target the stick does
                // nothing here.
                if (moveVector != Vector2.zero && GameManager.Instance.Player_Mine().ctrl.playerTarget != null)
                {
                    GameManager.Instance.Player_Mine().ctrl.SetTarget(moveVector);
                }
            }

            if (KeyBinding.GetButtonUp(12, false))
                UpdateTarget();

			if (GameManager.Instance.inputType == GameManager.InputTypes.PC && Input.anyKey && !DialogueSystem.Instance.show) {
				// Number keys 1 to 5 use slots 0 to 4, so usSlots needs at least five entries on
				// PC; hidden slots and open dialogue block this.
				for (int i = 0; i < 5; i++) {
					if (usSlots[i].gameObject.activeInHierarchy && Input.GetKeyDown (KeyCode.Alpha1 + i))
						UseSlotButton (i);
				}
			}
            // The dash button is toggled only when its wanted visibility differs from its current
            // state: it needs veterans of at least 1 and a non-zero movement direction.
            if ((GameManager.Instance && GameManager.Instance.veterans >= 1 && GameManager.Instance.Player_Mine().ctrl._direction != Vector2.zero) != JerkButton.gameObject.activeInHierarchy)
            {
                JerkButton.gameObject.SetActive((GameManager.Instance && GameManager.Instance.veterans >= 1 && GameManager.Instance.Player_Mine().ctrl.Direction != Vector2.zero));
            }
        }
	}
    /// <summary>
    /// Asks the controller to re-pick a target with no offset.
    /// </summary>
    public void UpdateTarget() {
        GameManager.Instance.Player_Mine().ctrl.UpdTarget(Vector2.zero);
    }
    /// <summary>
    /// Re-picks a target shifted by the given offset, passed straight to the controller.
    /// </summary>
    public void UpdateTarget(Vector2 offset)
    {
        GameManager.Instance.Player_Mine().ctrl.UpdTarget(offset);
    }
    /// <summary>
    /// Searches for a filled usable slot up to four places from index. With both directions it
    /// checks index itself first, then index+1, index-1, index+2 and so on; with one direction it
    /// skips distance 0. For usables [A, null, null, null, B] and index 2 it returns 4. It returns
    /// -1 when nothing is found, and always does when both flags are false.
    /// </summary>
    public int UsableGetNeighbour(int index, bool left = true, bool right = true)
    {
        int max = GameManager.Instance.Player_Mine().usables.Length;
        for (int i = 0; i < 5; i++)
        {
            if (left == right || i != 0)
            {
                // Bounds are checked on each side, so index -1 or values past the end are accepted
                // and simply yield no match on that side.
                if (right && index + i >= 0 && index + i < max && GameManager.Instance.Player_Mine().usables[index + i] != null)
                {
                    return index + i;
                }
                if (left && index - i >= 0 && index - i < max && GameManager.Instance.Player_Mine().usables[index - i] != null)
                {
                    return index - i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Runs after Update so the HUD shows this frame's values; it also performs the deferred Init.
    /// </summary>
    void LateUpdate()
	{
        if (!GameManager.Instance || Time.timeScale == 0 || GameManager.Instance.Player_Mine() == null)
            return;
        
        if (!initialized) Init();
		// Init may have returned early on the death screen, so that state and a missing player are
		// checked again here before any HUD work.
		if (!GameManager.Instance || GameManager.Instance.screenState == GameManager.ScreenStates.DEATHSCREEN || GameManager.Instance.Player_Mine() == null)
			return;
		
			// Fill amounts are current over maximum values read straight from the player each
			// frame.
			HP_bar.fillAmount = GameManager.Instance.Player_Mine().HP_cur / GameManager.Instance.Player_Mine().HP_max;
			ST_bar.fillAmount = GameManager.Instance.Player_Mine().ST_cur / GameManager.Instance.Player_Mine().ST_max;
			XP_bar.fillAmount = GameManager.Instance.Player_Mine().xp_cur / GameManager.Instance.Player_Mine().xp_max;

            // The end marker sits at bar width times fill; with a 180 px bar at half health it
            // moves to x = 90.
            tempHp.x = sizeHP * HP_bar.fillAmount;
            HP_barInd.rectTransform.localPosition = tempHp;

            if (HP_bar.fillAmount == 0 && HP_barInd.gameObject.activeInHierarchy) HP_barInd.gameObject.SetActive(false);
            else if (HP_bar.fillAmount > 0 && !HP_barInd.gameObject.activeInHierarchy) HP_barInd.gameObject.SetActive(true);

            // The trailing HP bar waits 0.65 s after a drop, then eases toward the live value; it
            // moves at once if HP hits 0 and snaps to the live bar when health rises or holds.
            if (HP_barOld.fillAmount > HP_bar.fillAmount)
            {
                if (hpOld_time > 0.65f || HP_bar.fillAmount == 0)
                {
                    HP_barOld.fillAmount = Mathf.Lerp(HP_barOld.fillAmount, HP_bar.fillAmount, Time.unscaledDeltaTime * 2);
                }
                else
                    hpOld_time += Time.deltaTime;
            }
            else
            {
                hpOld_time = 0;
                HP_barOld.fillAmount = HP_bar.fillAmount;
            }

            if (HP_anim)
            {
                // The warning animation runs at or below 23% of max HP; stopping it also sets the
                // bar colour and text scale back to fixed values.
                if (GameManager.Instance.Player_Mine().HP_cur <= GameManager.Instance.Player_Mine().HP_max * 0.23f && !HP_anim.isPlaying)
                {
                    HP_anim.Play();
                }
                else if (GameManager.Instance.Player_Mine().HP_cur > GameManager.Instance.Player_Mine().HP_max * 0.23f && HP_anim.isPlaying)
                {
                    HP_anim.Stop();
                    HP_bar.color = new Color(0.75f, 0f, 0f, 1f);
                    HP_text.transform.localScale = Vector3.one;
                }
            }
            tempSt.x = sizeST * ST_bar.fillAmount;
            ST_barInd.rectTransform.localPosition = tempSt;
            // Stamina trails the same way but starts after 0.35 s and eases faster.
            if (ST_barOld.fillAmount > ST_bar.fillAmount)
            {
                if (stOld_time > 0.35f || ST_bar.fillAmount == 0)
                {
                    ST_barOld.fillAmount = Mathf.Lerp(ST_barOld.fillAmount, ST_bar.fillAmount, Time.unscaledDeltaTime * 3.5f);
                }
                else
                    stOld_time += Time.deltaTime;
            }
            else
            {
                stOld_time = 0;
                ST_barOld.fillAmount = ST_bar.fillAmount;
            }

            // Poison and petrification bars appear only while the value is positive and show it as
            // a share of the full amount.
            if (GameManager.Instance.Player_Mine().PoisonCur > 0)
            {
                PoisonBar.gameObject.SetActive(true);
                PoisonBar.value = GameManager.Instance.Player_Mine().PoisonCur / GameManager.Instance.Player_Mine().PoisonMaxFull;
            }
            else if (PoisonBar.gameObject.activeInHierarchy)
                PoisonBar.gameObject.SetActive(false);

            if (GameManager.Instance.Player_Mine().PertificationCur > 0)
            {
                PertificationBar.gameObject.SetActive(true);
                PertificationBar.value = GameManager.Instance.Player_Mine().PertificationCur / GameManager.Instance.Player_Mine().PertificationMaxFull;
            }
            else if (PertificationBar.gameObject.activeInHierarchy)
                PertificationBar.gameObject.SetActive(false);

            // Values are rounded up, so 0.2 HP remaining still shows as 1 rather than 0.
            HP_text.text = Mathf.CeilToInt(GameManager.Instance.Player_Mine().HP_cur) + "/" + Mathf.CeilToInt(GameManager.Instance.Player_Mine().HP_max);
			ST_text.text = Mathf.CeilToInt(GameManager.Instance.Player_Mine().ST_cur) + "/" + Mathf.CeilToInt(GameManager.Instance.Player_Mine().ST_max);

			XP_text.text = (int)GameManager.Instance.Player_Mine().xp_cur + "/" + (int)GameManager.Instance.Player_Mine().xp_max;
			LVL_text.text = GameManager.Instance.Player_Mine().lvl.ToString();

            // The normal target panel is used for any target that is not a boss or mini-boss mob;
            // non-mob targets show no level and an empty class line, and with no target or a boss
            // the panel is hidden.
            if (GameManager.Instance.Player_Mine().ctrl.playerTarget != null)
			{
				if (!(GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob) || (((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget).mobPriority != Mob.MobPriority.boss && ((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget).mobPriority != Mob.MobPriority.miniBoss))
				{
					mobStatsText.transform.parent.gameObject.SetActive(true);
				    if (mobNameColor.Length > 0 && GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob)
				        mobStatsText.color = mobNameColor[(int) ((Mob) GameManager.Instance.Player_Mine().ctrl.playerTarget)
				            .mobPriority];				
					mobStatsText.text = "";
					// Hero-priority mobs take their name from "mobMiniBoss_" keys instead of the
					// usual "mobName_" ones.
					if (GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob && ((Mob)GameManager.Instance.Player_Mine().ctrl.playerTarget).mobPriority == Mob.MobPriority.hero)
					{
						mobStatsText.text += SmartLocalization.LanguageManager.Instance.GetTextValue("mobMiniBoss_" + GameManager.Instance.Player_Mine().ctrl.playerTarget.creatureID) + " " + (GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob ? SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short") + " " + GameManager.Instance.Player_Mine().ctrl.playerTarget.lvl : "");
					}
					else
					{
					    if (GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob mob)
					    {
					        // Mobs with a non-normal upper get a prefix text first, using a "fem_"
					        // variant key when the mob's _fem flag is set.
					        if (mob.upper != Mob.MobUppers.normal)
					        {
					            mobStatsText.text += SmartLocalization.LanguageManager
					                .Instance.GetTextValue("mobUpper_" + (mob._fem ? "fem_" : "") + mob.upper);
					        }
					    }
                        mobStatsText.text += SmartLocalization.LanguageManager
                            .Instance.GetTextValue("mobName_" + GameManager.Instance.Player_Mine().ctrl.playerTarget.creatureID) + " " + (
							GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob
								? SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short") + " " +
								  GameManager.Instance.Player_Mine().ctrl.playerTarget.lvl
								: "");
					}
					
					if (GameManager.Instance.Player_Mine().ctrl.playerTarget is Mob) {
					    string str = SmartLocalization.LanguageManager.Instance.GetTextValue("mobClass_" + ((Mob) GameManager.Instance.Player_Mine().ctrl.playerTarget).mobClass);
					    mobClassText.text = str;
					} else {
					    mobClassText.text = "";
					}
					// Both target HP images show the same fraction.
					mobHp1.fillAmount = GameManager.Instance.Player_Mine().ctrl.playerTarget.HP_cur / GameManager.Instance.Player_Mine().ctrl.playerTarget.HP_max;
					mobHp2.fillAmount = GameManager.Instance.Player_Mine().ctrl.playerTarget.HP_cur / GameManager.Instance.Player_Mine().ctrl.playerTarget.HP_max;

					if (oldTarget != GameManager.Instance.Player_Mine().ctrl.playerTarget)
					{
						mobHp1_old.fillAmount = mobHp1.fillAmount;
						mobHp2_old.fillAmount = mobHp2.fillAmount;
						oldTarget = GameManager.Instance.Player_Mine().ctrl.playerTarget;
					}
					// Target trailing bars wait 0.3 s, then ease at rate 3.2 per unscaled second;
					// both trailing images follow the check on the second one.
					if (mobHp2_old.fillAmount > mobHp2.fillAmount)
					{
						if (enemyOld > 0.3f || mobHp2.fillAmount == 0)
						{
							mobHp1_old.fillAmount = Mathf.Lerp(mobHp1_old.fillAmount, mobHp1.fillAmount, Time.unscaledDeltaTime * 3.2f);
							mobHp2_old.fillAmount = Mathf.Lerp(mobHp2_old.fillAmount, mobHp2.fillAmount, Time.unscaledDeltaTime * 3.2f);
						}
						else
							enemyOld += Time.deltaTime;
					}
					else
					{
						enemyOld = 0;
						mobHp1_old.fillAmount = mobHp1.fillAmount;
						mobHp2_old.fillAmount = mobHp2.fillAmount;
					}
					
				}
				else
				{
					mobStatsText.transform.parent.gameObject.SetActive(false);

				}
			}
			else
			{
				mobStatsText.transform.parent.gameObject.SetActive(false);

			}
		
		// With mouse input, the item drop on layer 16 under the cursor gets its title and quality
		// colour shown 16 px above its screen position; otherwise the label is cleared.
		if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC) {
            Collider2D find = Physics2D.OverlapPoint(CameraController.Instance.cam.ScreenToWorldPoint(Input.mousePosition), 1 << 16);
			if (find != null && find.GetComponent<ItemDrop>() && find.GetComponent<ItemDrop>().item)
			{
                Color t;
				itemTitleText.text = GameManager.GetItemTitleAndColor(find.GetComponent<ItemDrop>().item, out t);
                this.itemTitleText.color = t;
				itemTitleText.transform.position = CameraController.Instance.cam.WorldToScreenPoint(find.transform.position) + Vector3.up * 16;
			}
			else
				itemTitleText.text = "";
		}
	}

    /// <summary>
    /// Called by the on-screen speed attack button; Update acts on the flag each frame on non-PC
    /// and non-gamepad input.
    /// </summary>
    public void SpdAttackPress (bool b) {
		spdAtck = b;
	}

	/// <summary>
	/// Speed attack. On press it acts only after the controller's nextAttack time and then sets the
	/// next one a cooldown ahead. A weapon whose type differs from the player's own uses a fixed
	/// attack per weapon kind; otherwise the class speed skill is used, with nine attack ids per
	/// class (warrior from 0, archer 9, wizard 18, hunter 27, berserker 36, necromancer 45).
	/// </summary>
	public void Attack (bool press) {
		if (GameManager.Instance.screenState == GameManager.ScreenStates.INPUT_SETTINGS)
			return;
		if (!normalAttack) {
			FileBasedPrefs.SetInt ("normalAttack", 1);
			normalAttack = true;
		}
		if (press) {
            if (Time.time > GameManager.Instance.Player_Mine().ctrl.nextAttack)
            {
                if (GameManager.Instance.Player_Mine().Weapon && GameManager.Instance.Player_Mine().Weapon.weaponType != GameManager.Instance.Player_Mine().weaponType)
                {
                    if (GameManager.Instance.Player_Mine().Weapon.weaponType == WeaponTypes.swords)
                        GameManager.Instance.Player_Mine().ctrl.Attack(0);
                    else if (GameManager.Instance.Player_Mine().Weapon.weaponType == WeaponTypes.bows)
                        GameManager.Instance.Player_Mine().ctrl.Attack(12);
                    else if (GameManager.Instance.Player_Mine().Weapon.weaponType == WeaponTypes.stuffs)
                        GameManager.Instance.Player_Mine().ctrl.Attack(18);
                }
                else
                {
                    switch (GameManager.Instance.Player_Mine().charClass)
                    {
                        case CharacterClasses.WARRIOR:
                            GameManager.Instance.Player_Mine().ctrl.Attack((int)GameManager.Instance.Player_Mine().ctrl.warriorSkill_Speed);
                            break;
                        case CharacterClasses.ARCHER:
                            GameManager.Instance.Player_Mine().ctrl.Attack(9 + (int)GameManager.Instance.Player_Mine().ctrl.archerSkill_Speed);
                            break;
                        case CharacterClasses.WIZARD:
                            GameManager.Instance.Player_Mine().ctrl.Attack(18 + (int)GameManager.Instance.Player_Mine().ctrl.wizardSkill_Speed);
                            break;
                        case CharacterClasses.HUNTER:
                            GameManager.Instance.Player_Mine().ctrl.Attack(27 + (int)GameManager.Instance.Player_Mine().ctrl.hunterSkill_Speed);
                            break;
                        case CharacterClasses.BERSERKER:
                            GameManager.Instance.Player_Mine().ctrl.Attack(36 + (int)GameManager.Instance.Player_Mine().ctrl.bersSkill_Speed);
                            break;
                        case CharacterClasses.NECROM:
                            // The necromancer health speed skill is a hold action: press and
                            // release each call Necr_AttackSpd_Health, and when connected as owner
                            // also send network event 46 with the same state.
                            if (GameManager.Instance.Player_Mine().ctrl.NecroSPD == NecromSkillSpeed.necrSpdHealth)
                            {
                                if (BoltNetwork.IsConnected && GameManager.Instance.Player_Mine().BoltEntityCharacter.entity.IsOwner)
                                {
                                    GameManager.Instance.Player_Mine().GetComponent<CreaturePhotonController>().SendEvent_Attack(46, true);
                                }
                                GameManager.Instance.Player_Mine().ctrl.Necr_AttackSpd_Health(true);
                            }
                            else
                                GameManager.Instance.Player_Mine().ctrl.Attack(45 + (int)GameManager.Instance.Player_Mine().ctrl.NecroSPD);

                            break;
                    }
                }
                GameManager.Instance.Player_Mine().ctrl.nextAttack = Time.time + GameManager.Instance.Player_Mine().ctrl._creature.attackCD;
            }
        }
		else {
			// Release does nothing except ending that necromancer hold action.
			if (GameManager.Instance.Player_Mine().charClass == CharacterClasses.NECROM && GameManager.Instance.Player_Mine().ctrl.NecroSPD == NecromSkillSpeed.necrSpdHealth)
			{
                if (BoltNetwork.IsConnected && GameManager.Instance.Player_Mine().BoltEntityCharacter.entity.IsOwner)
		        {
			        GameManager.Instance.Player_Mine().GetComponent<CreaturePhotonController>().SendEvent_Attack(46, false);
		        }
                GameManager.Instance.Player_Mine().ctrl.Necr_AttackSpd_Health(false);
			}
		}
	}

	/// <summary>
	/// Entry point for the local player; ignored in the input settings screen or while paused.
	/// </summary>
	public void AttackStr (bool press) {
		if (GameManager.Instance.screenState == GameManager.ScreenStates.INPUT_SETTINGS || Time.timeScale == 0)
			return;
        AttackStrChar(press, GameManager.Instance.Player_Mine());
	}

    /// <summary>
    /// Strength attack for any character. An alternative-class crossbow shield overrides the class
    /// and uses attack 30; otherwise ids are 3 above each class's speed base, e.g. warrior strength
    /// 2 gives attack 5. A necromancer only sets the "hunterSpec" trigger when staing is non-zero.
    /// </summary>
    public void AttackStrChar (bool press, Character character)
    {
        if (press)
        {
            if (character.Shield != null && character.Shield.itemClass == ItemsClasses.Alternative)
            {
                switch (character.Shield.type)
                {
                    case SO_ItemShield.Types.CrossBow:

                        character.ctrl.Attack(30);
                        break;
                }
            }
            else
            {
                switch (character.charClass)
                {
                    case CharacterClasses.WARRIOR:
                        character.ctrl.Attack(3 + (int)character.ctrl.warriorSkill_Strength);
                        break;
                    case CharacterClasses.ARCHER:
                        character.ctrl.Attack(12 + (int)character.ctrl.archerSkill_Strength);
                        break;
                    case CharacterClasses.WIZARD:
                        character.ctrl.Attack(21 + (int)character.ctrl.wizardSkill_Strength);
                        break;
                    case CharacterClasses.HUNTER:
                        character.ctrl.Attack(30 + (int)character.ctrl.hunterSkill_Strength);
                        break;
                    case CharacterClasses.BERSERKER:
                        character.ctrl.Attack(39 + (int)character.ctrl.bersSkill_Strength);
                        break;
                    case CharacterClasses.NECROM:
                        if (character.ctrl.staing != 0)
                            character.ctrl.anim.SetTrigger("hunterSpec");
                        break;
                }
            }
        }
        else
        {
            // On release only the berserker strength skill with enum value 0 reacts, passing false
            // to end its rotate loop.
            if (character.charClass == CharacterClasses.BERSERKER)
            {
                if ((int) character.ctrl.bersSkill_Strength == 0)
                    character.ctrl.BersRotateAttackLoop(press);
            }
        }
    }

	/// <summary>
	/// Special action for the local player; when connected, the press state is also sent as a
	/// network event before running locally.
	/// </summary>
	public void Block (bool press) {
		if (GameManager.Instance.screenState == GameManager.ScreenStates.INPUT_SETTINGS)
			return;

		if (BoltNetwork.IsConnected)
		{
			GameManager.Instance.Player_Mine().GetComponent<CreaturePhotonController>().
				SendEvent_AttackSpecial(press);
		}
		
		BlockCharacter(press, GameManager.Instance.Player_Mine());
	}
    /// <summary>
    /// Picks the special handler by the custom special skill's default class when one is set,
    /// otherwise by the character's own class, and records the press state in blockWasPressed.
    /// </summary>
    public void BlockCharacter(bool press, Character character)
    {
        blockWasPressed = press;
        switch (character.ctrl.customSkill_Spec ? character.ctrl.customSkill_Spec.defaultClass : character.charClass)
        {
            case CharacterClasses.WARRIOR:
                character.ctrl.Block(press);
                break;
            case CharacterClasses.ARCHER:
                character.ctrl.ArchSpecial(press);
                break;
            case CharacterClasses.WIZARD:
                character.ctrl.WizSpecial(press);
                break;
            case CharacterClasses.HUNTER:
                character.ctrl.HunterSpecial(press);
                break;
            case CharacterClasses.BERSERKER:
                character.ctrl.BersSpecFunction(press);
                break;
            case CharacterClasses.NECROM:
                character.ctrl.NecrSpecial(press);
                break;
        }
    }

    /// <summary>
    /// Dash is available only with veterans of at least 1 and an active controller object.
    /// </summary>
    public void Roll()
    {
        if (GameManager.Instance && GameManager.Instance.veterans >= 1 && GameManager.Instance.Player_Mine().ctrl.gameObject.activeInHierarchy)
        {
            GameManager.Instance.Player_Mine().ctrl.Roll();
        }
    }

    /// <summary>
    /// Syncs the effect icon row with the player, or with the object tagged "Player" when
    /// GameManager has none. Stale icons are removed first, then icons are created for new buff
    /// list effects and for effects on artifacts and equipped gear.
    /// </summary>
    public void UpdateBuffsList ()
    {
        List<IEffect> buffsNow = new List<IEffect>();
        Character character = null;
        if (GameManager.Instance && GameManager.Instance.Player_Mine())
        {
            character = GameManager.Instance.Player_Mine();
        }
        else
        {
            character = GameObject.FindGameObjectWithTag("Player")?.GetComponent<Character>();
        }

        if (character == null)
        {
            return;
        }
        if (buffsObjects.Count > 0)
        {
            // Iterating backwards keeps indices valid while RemoveAt shrinks the list.
            for (int i = buffsObjects.Count - 1; i >= 0; i--)
            {
                if (buffsObjects[i].effect == null)
                {
                    if (buffsObjects[i] != null)
                        Destroy(buffsObjects[i].gameObject);
                    buffsObjects.RemoveAt(i);
                }
                else if ((!character.BuffsContains(buffsObjects[i].effect, true) ||
                         (buffsObjects[i].effect is Buff buff && buff.time == 0 &&
                          SettingsManager.Instance.main_hidePassEffs.isOn)))
                {
                    if (buffsObjects[i] != null)
                        Destroy(buffsObjects[i].gameObject);
                    buffsObjects.RemoveAt(i);
                }
            }
            // Effects that still have icons are collected so the buff list loop below skips them.
            foreach (var effectIcon in buffsObjects)
            {
                buffsNow.Add(effectIcon.effect);
            }

        }
        {
            if (character != null)
            {
                {
                    if (character.buffsList.Count > 0)
                    {
                        foreach (var IEffect in character.buffsList)
                        {
                            if (buffsNow.Contains(IEffect)) continue;
                            // Non-buff effects and timed buffs always get icons; zero-time buffs
                            // only when passive effects are not hidden.
                            if (!(IEffect is Buff buff) || buff.time > 0 ||
                                !SettingsManager.Instance.main_hidePassEffs.isOn)
                            {
                                var eff = Instantiate(this.Buff, buffsParent).GetComponent<EffectIcon>();
                                eff.Init(IEffect);
                                buffsObjects.Add(eff);
                            }
                        }
                    }
                }
                // Artifact, armour, weapon and shield effects get icons only when passive effects
                // are not hidden, and are not checked against the already shown effects.
                if (character.Art1 != null)
                {
                    foreach (ItemEffectArtifact effart1 in character.Art1.ArtEffects)
                    {
                        if (!SettingsManager.Instance.main_hidePassEffs.isOn)
                        {
                            var eff = Instantiate(this.Buff, buffsParent).GetComponent<EffectIcon>();
                            eff.Init(effart1);
                            buffsObjects.Add(eff);
                        }
                    }
                }
                if (character.Art2 != null)
                {
                    foreach (ItemEffectArtifact effart2 in character.Art2.ArtEffects)
                    {
                        if (!SettingsManager.Instance.main_hidePassEffs.isOn)
                        {
                            var eff = Instantiate(this.Buff, buffsParent).GetComponent<EffectIcon>();
                            eff.Init(effart2);
                            buffsObjects.Add(eff);
                        }
                    }
                }
                if (character.Art3 != null)
                {
                    foreach (ItemEffectArtifact effart3 in character.Art3.ArtEffects)
                    {
                        if (!SettingsManager.Instance.main_hidePassEffs.isOn)
                        {
                            var eff = Instantiate(this.Buff, buffsParent).GetComponent<EffectIcon>();
                            eff.Init(effart3);
                            buffsObjects.Add(eff);
                        }
                    }
                }

                if (character.Head != null)
                {
                    foreach (ItemEffectArmor effarm in character.Head.effects)
                    {
                        // Gear effects of the _addEffect kind or with an effectBuff are skipped
                        // here.
                        if (effarm.effect != ArmorEffect._addEffect && effarm.effectBuff == null &&
                            !SettingsManager.Instance.main_hidePassEffs.isOn)
                        {
                            var eff = Instantiate(this.Buff, buffsParent).GetComponent<EffectIcon>();
                            eff.Init(effarm);
                            buffsObjects.Add(eff);
                        }
                    }
                }

                if (character.Body != null)
                {
                    foreach (ItemEffectArmor effarm in character.Body.effects)
                    {
                        if (effarm.effect != ArmorEffect._addEffect && effarm.effectBuff == null &&
                            !SettingsManager.Instance.main_hidePassEffs.isOn)
                        {
                            var eff = Instantiate(this.Buff, buffsParent).GetComponent<EffectIcon>();
                            eff.Init(effarm);
                            buffsObjects.Add(eff);
                        }
                    }
                }

                if (character.Weapon != null)
                {
                    foreach (ItemEffectWeapon wpneff in character.Weapon.effects)
                    {
                        if (wpneff.effect != WeaponEffects._addEffect && wpneff.effectBuff == null &&
                            !SettingsManager.Instance.main_hidePassEffs.isOn)
                        {
                            var eff = Instantiate(this.Buff, buffsParent).GetComponent<EffectIcon>();
                            eff.Init(wpneff);
                            buffsObjects.Add(eff);
                        }
                    }
                }

                if (character.Shield != null)
                {
                    // The shield's armour effect list may be null or empty and is checked first;
                    // its weapon effect list is iterated without that check.
                    if (character.Shield.effects != null && character.Shield.effects.Count > 0)
                    {
                        foreach (ItemEffectArmor effarm in character.Shield.effects)
                        {
                            if (effarm.effect != ArmorEffect._addEffect && effarm.effectBuff == null &&
                                !SettingsManager.Instance.main_hidePassEffs.isOn)
                            {
                                var eff = Instantiate(this.Buff, buffsParent).GetComponent<EffectIcon>();
                                eff.Init(effarm);
                                buffsObjects.Add(eff);
                            }
                        }
                    }

                    foreach (ItemEffectWeapon wpneff in character.Shield.effectsWeapon)
                    {
                        if (wpneff.effect != WeaponEffects._addEffect && wpneff.effectBuff == null &&
                            !SettingsManager.Instance.main_hidePassEffs.isOn)
                        {
                            var eff = Instantiate(this.Buff, buffsParent).GetComponent<EffectIcon>();
                            eff.Init(wpneff);
                            buffsObjects.Add(eff);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// While connected, 35 s with no key or mouse button held marks the player as sleeping once
    /// through the network controller; any input resets the timer and reports play again. Below 25%
    /// HP, a red pulse starts whenever none is currently showing.
    /// </summary>
    void FixedUpdate () {
        if (BoltNetwork.IsConnected)
        {
            if (!Input.anyKey)
            {
                sleepTime += Time.fixedDeltaTime;
                if (sleepTime > 35f)
                {
                    if (!PlayerIsSleeped)
                    {
                        PlayerIsSleeped = true;
                        GameManager.Instance.Player_Mine().GetComponent<CharacterPhotonController>().
                            ChangeGameState((int)GameState.Sleeping);
                    }
                }
                
            }
            else
            {
                sleepTime = 0;
                if (PlayerIsSleeped)
                {
                    PlayerIsSleeped = false;
                    GameManager.Instance.Player_Mine().GetComponent<CharacterPhotonController>().	
                        ChangeGameState((int)GameState.Play);
                }
            }
        }

        if (GameManager.Instance.Player_Mine() && !colored && GameManager.Instance.Player_Mine().HP_cur < GameManager.Instance.Player_Mine().HP_max * 0.25f) {
            // A running pulse is stopped first so only one coroutine fades the overlay at a time.
            if (rsCoroutine != null) StopCoroutine (rsCoroutine);
            rsCoroutine = StartCoroutine (RedScreenImpulse (0.75f, 0.22f));
        }
	}

    /// <summary>
    /// Short red flash on damage; it cuts off any pulse already running.
    /// </summary>
    public void GetDamageScreen()
    {
        if (rsCoroutine != null) StopCoroutine(rsCoroutine);
        rsCoroutine = StartCoroutine(RedScreenImpulse(0.8f, 0.07f));
    }

	/// <summary>
	/// Handle of the running pulse so FixedUpdate and GetDamageScreen can stop it before starting
	/// another.
	/// </summary>
	private Coroutine rsCoroutine;
	/// <summary>
	/// Fades the overlay alpha up to value, holds for time seconds, then fades back to 0; it does
	/// nothing when the damage effect setting is off or missing. Each frame closes about dt/time of
	/// the remaining gap, e.g. time 0.22 at a 0.016 s frame moves roughly 7%, and each phase ends
	/// within 0.02 of its goal.
	/// </summary>
	IEnumerator RedScreenImpulse (float value, float time) {
        if (!SettingsManager.Instance || !SettingsManager.Instance.vid_efDmg.isOn)
            yield break;

        colored = true;
		Color targetColor = new Color (1, 1, 1, value);
		Color startColor = new Color (1, 1, 1, 0f);

		// Starts from the current alpha, so a pulse that cuts into another continues from wherever
		// the overlay is.
		Color newColor = RedScreen.color;

		while (Mathf.Abs(RedScreen.color.a - targetColor.a) > 0.02f) {
			newColor.a += (targetColor.a - RedScreen.color.a) / time * Time.deltaTime;
			RedScreen.color = newColor;
			yield return null;
		}
		
		yield return new WaitForSeconds (time);
		
		while (Mathf.Abs(RedScreen.color.a - startColor.a) > 0.02f) {
			newColor.a += (startColor.a - RedScreen.color.a) / time * Time.deltaTime;
			RedScreen.color = newColor;
			yield return null;
		}

		// Clearing the flag and the handle lets FixedUpdate start a new pulse if health is still
		// low.
		colored = false;
        rsCoroutine = null;
    }
    /// <summary>
    /// Marker positions whose y and starting x are set in UpdateBarsSize; LateUpdate rewrites only
    /// x each frame.
    /// </summary>
    private Vector2 tempHp = Vector2.zero;
    private Vector2 tempSt = Vector2.zero;
}
