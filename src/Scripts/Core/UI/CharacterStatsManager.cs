/*
 * Runs the character stats screen for the local player's Character. On enable it finds that
 * character and fills the class header, derived combat stats, a list of active effects, four
 * attribute rows and three skill slots. Attribute and skill upgrades spend character.lvl, which
 * the screen shows as free points, and they change only the live Character. canReset marks these
 * pending changes. ApplyUpgrades writes them to FileBasedPrefs, and ResetUpgrades reloads them
 * from the same keys. ResetUpgrades also runs on disable, so leaving the screen drops anything not
 * applied. Every change reruns UpdateStats, UpdateSkills and UpdateAttributes, so the texts,
 * prices and button states stay consistent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The UI buttons call UpgradeAttribute and UpgradeSkill, and Update maps gamepad buttons to reset,
/// apply and close.
/// </summary>
public class CharacterStatsManager : MonoBehaviour
{
    #region HEADERS

    [Header("Stats")]
    [SerializeField] private Image classIcon;

    [SerializeField] private Text txt_ClassTitle;
    /// <summary>
    /// Shows character.lvl, which this screen spends as upgrade points. Its Animator gets the "Up"
    /// trigger whenever points change after initialization.
    /// </summary>
    [SerializeField] private Text txt_PointsValue;
    /// <summary>
    /// Shows the computed real level, that is, attribute levels plus skill levels, not
    /// character.lvl.
    /// </summary>
    [SerializeField] private Text txt_lvlValue;
    [SerializeField] private Text txt_hpValue;
    [SerializeField] private Text txt_mpValue;
    [SerializeField] private Text txt_damageValue;
    [SerializeField] private Text txt_defenceValue;
    /// <summary>
    /// Poison resistance. It adds a third of the real level and scales agility per class.
    /// </summary>
    [SerializeField] private Text txt_resPoisonValue;
    /// <summary>
    /// Petrification resistance. It adds a third of the real level and scales strength per class.
    /// </summary>
    [SerializeField] private Text txt_resPertValue;
    [SerializeField] private Text txt_speedMove;
    [SerializeField] private Text txt_speedAttack;

    [Header("Effects")]
    [SerializeField] private GameObject EffectPrefab;
    [SerializeField] private Transform effectsContainer;

    [Header("Attributes")]
    [SerializeField] private Text stats_EndText;
    [SerializeField] private Text stats_EndValue;
    [SerializeField] private Text stats_EndPrice;
    [SerializeField] private Button stats_EndButton;

    [SerializeField] private Text stats_StrText;
    [SerializeField] private Text stats_StrValue;
    [SerializeField] private Text stats_StrPrice;
    [SerializeField] private Button stats_StrButton;

    [SerializeField] private Text stats_AglText;
    [SerializeField] private Text stats_AglValue;
    [SerializeField] private Text stats_AglPrice;
    [SerializeField] private Button stats_AglButton;

    [SerializeField] private Text stats_IntText;
    [SerializeField] private Text stats_IntValue;
    [SerializeField] private Text stats_IntPrice;
    [SerializeField] private Button stats_IntButton;

    /// <summary>
    /// ButtonApply and ButtonReset are shown only while canReset is true.
    /// </summary>
    [SerializeField] private GameObject ButtonApply;
    [SerializeField] private GameObject ButtonReset;

    [Header("Skills")]
    [SerializeField] private SkillContainer skill_1;
    [SerializeField] private SkillContainer skill_2, skill_3;

    [Header("Other")]
    [SerializeField] private GameObject defSelected;
    /// <summary>
    /// While its TextBox is active, the B button closes help instead of doing anything else.
    /// </summary>
    [SerializeField] private Help help;

    /// <summary>
    /// Loaded lazily from Resources, and only when not already set.
    /// </summary>
    private SkillsDataBase SkillsDB;

    /// <summary>
    /// Resolved once and cached. Later enables reuse it without searching again.
    /// </summary>
    private Character character;

    /// <summary>
    /// True from the first upgrade until apply or reset. It drives the Apply and Reset buttons and
    /// the gamepad B and Y handling.
    /// </summary>
    private bool canReset = false;

    #endregion HEADERS

    /// <summary>
    /// Stays false while Initialize fills the screen, so the points animation fires only on later
    /// refreshes.
    /// </summary>
    private bool initialized = false;

    public void OnEnable()
    {
        // Runs on every enable, so the screen is rebuilt from the character's current state each
        // time it opens.
        Initialize();
    }

    private void OnDisable()
    {
        // Restores the saved attributes, points and skills, which throws away any upgrades that
        // were not applied.
        ResetUpgrades();
    }

    private void Initialize()
    {
        initialized = false;

        if (!SkillsDB)
            SkillsDB = (Resources.Load("SkillsDB") as GameObject).GetComponent<SkillsDataBase>();

        if (!character)
        {
            // Prefers GameManager's own-player lookup. Without a GameManager it scans
            // "Player"-tagged objects for the one whose network entity this client owns.
            if (GameManager.Instance)
            {
                character = GameManager.Instance.Player_Mine();
            }
            else
            {
                foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player"))
                {
                    if (p.GetComponent<CharacterPhotonController>().entity.IsOwner)
                    {
                        character = p.GetComponent<Character>();
                        break;
                    }
                }
            }
        }

        // With no character or controller the screen stays unfilled and initialized remains false.
        if (!character || !character.ctrl) return;

        // Any exception from these steps is caught and ignored. initialized is then set to true
        // even if a step stopped early.
        try
        {
            canReset = false;

            // Skills run before stats because UpdateStats adds the three slots' skill levels into
            // the real level. If the slots are empty, that sum is skipped.
            UpdateSkills();
            UpdateStats();

            // Old effect entries are removed before new ones are added, so reopening the screen
            // does not duplicate them.
            ResetSkillsContainer();
            FillSkillsContainer();

            // Runs last because it also repairs the EventSystem selection after the buttons have
            // been set.
            UpdateAttributes();
        }
        catch { }

        initialized = true;
    }

    /// <summary>
    /// Checks three cases in order. If help is open, B closes it. Otherwise, on a gamepad with
    /// pending changes, B resets and Y applies. In every other case B returns to the GAME state.
    /// </summary>
    private void Update()
    {
        if (help.TextBox.activeInHierarchy && KeyBinding.GetButtonUp_B())
        {
            if (KeyBinding.GetButtonUp_B())
            {
                help.GetComponentInChildren<PRUI_Controller>().Hide();
            }
        }
        else
        if (canReset && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
        {
            if (KeyBinding.GetButtonUp_B())
            {
                ResetUpgrades();
                // Reset hides the Apply and Reset buttons, so focus goes back to the default
                // object.
                EventSystem.current.SetSelectedGameObject(defSelected);
            }
            else
            if (KeyBinding.GetButtonUp_Y())
            {
                ApplyUpgrades();
                EventSystem.current.SetSelectedGameObject(defSelected);
            }
        }
        else
        {
            if (KeyBinding.GetButtonUp_B())
            {
                // The selection is cleared so no screen element keeps focus after returning to the
                // game.
                EventSystem.current.SetSelectedGameObject(null);

                GameManager.Instance.ChangeState(GameManager.ScreenStates.GAME);
            }
        }
    }

    #region STATS

    /// <summary>
    /// Fills the header and derived stats. Every value is recomputed from the live Character, so
    /// pending upgrades show at once.
    /// </summary>
    private void UpdateStats()
    {
        if (!character || !character.ctrl) return;

        // Resets all four attribute rows to white, then colours the class's main attribute orange
        // (1, 0.6, 0). Warrior uses endurance, archer and hunter use agility, wizard and necrom
        // use intelligence, and berserker uses strength.
        if (PlayerInputManager.Instance)
        {
            stats_EndText.color = Color.white;
            stats_EndValue.color = Color.white;

            stats_StrText.color = Color.white;
            stats_StrValue.color = Color.white;

            stats_IntText.color = Color.white;
            stats_IntValue.color = Color.white;

            stats_AglText.color = Color.white;
            stats_AglValue.color = Color.white;

            switch (character.charClass)
            {
                case CharacterClasses.WARRIOR:
                    stats_EndText.color = new Color(1f, 0.6f, 0f, 1);
                    stats_EndValue.color = new Color(1f, 0.6f, 0f, 1);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgWar;
                    break;

                case CharacterClasses.ARCHER:
                    stats_AglText.color = new Color(1f, 0.6f, 0f, 1);
                    stats_AglValue.color = new Color(1f, 0.6f, 0f, 1);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgArch;
                    break;

                case CharacterClasses.WIZARD:
                    stats_IntText.color = new Color(1f, 0.6f, 0f, 1);
                    stats_IntValue.color = new Color(1f, 0.6f, 0f, 1);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgWiz;
                    break;

                case CharacterClasses.HUNTER:
                    stats_AglText.color = new Color(1f, 0.6f, 0f, 1);
                    stats_AglValue.color = new Color(1f, 0.6f, 0f, 1);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgHunt;
                    break;

                case CharacterClasses.BERSERKER:
                    stats_StrText.color = new Color(1f, 0.6f, 0f, 1);
                    stats_StrValue.color = new Color(1f, 0.6f, 0f, 1);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgBers;
                    break;

                case CharacterClasses.NECROM:
                    stats_IntText.color = new Color(1f, 0.6f, 0f, 1);
                    stats_IntValue.color = new Color(1f, 0.6f, 0f, 1);
                    classIcon.sprite = PlayerInputManager.Instance.pointBgNecr;
                    break;
            }
        }

        txt_ClassTitle.text = GameManager.charClass((int)character.charClass);

        // character.lvl holds the free points here, not the displayed level.
        txt_PointsValue.text = character.lvl.ToString();

        // The real level is the sum of the four spent attribute levels. When all three slots hold
        // a skill, it also adds their levels minus 2. Example: attributes 3, 2, 0, 1 and skill
        // levels 1, 1, 1 give 6 + 3 - 2 = 7.
        int realLvl = character._attEndurance + character._attStrength + character._attIntelegence + character._attAgility;

        if (skill_1.skill && skill_2.skill && skill_3.skill)
        {
            realLvl += skill_1.skill.lvl + skill_2.skill.lvl + skill_3.skill.lvl - 2;
        }

        // Written on every refresh, so it holds pending values after an upgrade until a reset or
        // apply refreshes it again.
        FileBasedPrefs.SetInt("realLvl_" + (int)character.charClass, realLvl);

        txt_lvlValue.text = realLvl.ToString();

        // HP and ST are truncated to whole numbers for display.
        txt_hpValue.text = ((int)character.HP_cur).ToString() + " / " + ((int)character.HP_max).ToString();
        txt_mpValue.text = ((int)character.ST_cur).ToString() + " / " + ((int)character.ST_max).ToString();

        // Shows attackDamage beside base damage plus normalized weapon damage, both to one
        // decimal.
        txt_damageValue.text = character.attackDamage.ToString("F1") + " / " + (character.Damage + character.WeaponDamageNormalized).ToString("F1");
        // The first value is ArmorDefence scaled by (1 + defenceMod). The percent comes from
        // ArmorPersent, which uses ArmorDefence without defenceMod. Example: ArmorDefence 100 and
        // defenceMod 0.1 show "110 / 20.0%".
        txt_defenceValue.text = (character.ArmorDefence * (1f + character.defenceMod)).ToString("F0") + " / " + (ArmorPersent(character) * 100f).ToString("F1") + "%";

        // realLvl / 3 is integer division, so a real level of 7 adds 2. Agility counts 1.5 per
        // point for archer and hunter and 1 for the other classes.
        txt_resPoisonValue.text = (character.PoisonMax + realLvl / 3 + character.buff_poisonResist + character.Att_Agility * (character.charClass == CharacterClasses.ARCHER || character.charClass == CharacterClasses.HUNTER ? 1.5f : 1f)).ToString();
        // Strength counts 1.5 per point for berserker and 1 for the other classes.
        txt_resPertValue.text = (character.PertificationMax + realLvl / 3 + character.buff_stoneResist + character.Att_Strength * (character.charClass == CharacterClasses.BERSERKER ? 1.5f : 1f)).ToString();

        int _speedBonus = 0;
        // Adds 15 points when the character's speed effect matches its battle state: out-of-battle
        // speed outside combat, or in-battle speed during it. This needs GameManager.
        if (GameManager.Instance && ((character.eff_speedOutOfBattle && !GameManager.Instance.InBattle(character))
        ||
        (character.eff_speedInBattle && GameManager.Instance.InBattle(character))))
            _speedBonus = 15;

        // speed_move cancels out, leaving (1 + Body.Speed / 100) × speed_mod × speed_modSlowly ×
        // 100, plus agility and the bonus. Example: body speed 10, both mods 1, agility 4 on a
        // non-archer give 110 + 2 = 112.0%.
        txt_speedMove.text = ((character.ctrl.speed_move + character.ctrl.speed_move * (character.Body ? character.Body.Speed : 0f) / 100f) * character.ctrl.speed_mod * character.ctrl.speed_modSlowly / (character.ctrl.speed_move) * 100f + character.Att_Agility * (character.charClass == CharacterClasses.ARCHER || character.charClass == CharacterClasses.HUNTER ? 0.7f : 0.5f) + _speedBonus).ToString("F1") + "%";
        // Starts at 100, adds weapon SpeedAttack × 50, then agility at 0.6 per point for archer or
        // hunter, or 0.4 otherwise. Example: SpeedAttack 0.2 and agility 5 on an archer give
        // 113.0%.
        txt_speedAttack.text = (100f + (character.Weapon ? character.Weapon.SpeedAttack * 50f : 0f) + character.Att_Agility * (character.charClass == CharacterClasses.ARCHER || character.charClass == CharacterClasses.HUNTER ? 0.6f : 0.4f)).ToString("F1") + "%";
    }

    /// <summary>
    /// Takes armor from a Character's ArmorDefence or a Mob's Armor, and 0 for other creatures. The
    /// result is armor / 500 below 450 and a flat 0.9 from 450 on. Examples: 100 gives 0.2, 449
    /// gives 0.898, 600 gives 0.9, and zero or negative armor gives 0.
    /// </summary>
    public static float ArmorPersent(Creature c)
    {
        float a = 0f;

        if (c is Character)
        {
            a += ((Character)c).ArmorDefence;
        }
        else
        {
            if (c is Mob)
            {
                a += ((Mob)c).Armor;
            }
        }

        float _protection = 1f;
        if (a > 0f)
        {
            if (a < 450f)
            {
                _protection = 1f - a / 500f;
            }
            else
            {
                _protection = 0.1f;
            }
        }

        return 1f - _protection;
    }

    /// <summary>
    /// Applies the same curve as ArmorPersent to a raw defence value, without needing a creature.
    /// </summary>
    public static float ClearArmorPersent(float defence)
    {
        float _protection = 1f;
        if (defence > 0f)
        {
            if (defence < 450f)
            {
                _protection = 1f - defence / 500f;
            }
            else
            {
                _protection = 0.1f;
            }
        }

        return 1f - _protection;
    }

    /// <summary>
    /// Walks backwards over the children. Unity delays Destroy until the end of the frame, so the
    /// old entries sit beside the new ones until then.
    /// </summary>
    private void ResetSkillsContainer()
    {
        if (effectsContainer.childCount > 0)
        {
            for (int i = effectsContainer.childCount - 1; i >= 0; i--)
                Destroy(effectsContainer.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Adds one entry per displayed effect. Buffs and debuffs show only with a non-empty
    /// Custom_TitleEN. Artifact effects from Art1 to Art3 always show. Armor and weapon effects
    /// show unless they are _addEffect or carry an effectBuff.
    /// </summary>
    private void FillSkillsContainer()
    {
        if (character)
        {
            if (character.buffsList != null && character.buffsList.Count > 0)
            {
                for (int i = 0; i < character.buffsList.Count; i++)
                {
                    // A Buff is tested first, and the Debuff branch runs only when that test
                    // fails. List entries of any other type are skipped.
                    if (character.buffsList[i] is Buff && !string.IsNullOrEmpty(((Buff)character.buffsList[i]).Custom_TitleEN))
                    {
                        Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize((Buff)character.buffsList[i]);
                    }
                    else
                    {
                        if (character.buffsList[i] is Debuff && !string.IsNullOrEmpty(((Debuff)character.buffsList[i]).Custom_TitleEN))
                        {
                            Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize((Debuff)character.buffsList[i]);
                        }
                    }
                }
            }
        }

        // All effects of each artifact are listed, and the true flag is passed to the entry's
        // Initialize.
        if (character.Art1 != null)
        {
            foreach (ItemEffectArtifact eff in character.Art1.ArtEffects)
            {
                Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(eff, true);
            }
        }
        if (character.Art2 != null)
        {
            foreach (ItemEffectArtifact eff in character.Art2.ArtEffects)
            {
                Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(eff, true);
            }
        }
        if (character.Art3 != null)
        {
            foreach (ItemEffectArtifact eff in character.Art3.ArtEffects)
            {
                Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(eff, true);
            }
        }

        if (character.Head != null)
        {
            foreach (ItemEffectArmor eff in character.Head.effects)
            {
                // Entries of type _addEffect, or ones that carry an effectBuff, are left out of
                // the list.
                if (eff.effect != ArmorEffect._addEffect && eff.effectBuff == null)
                {
                    Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(eff);
                }
            }
        }
        if (character.Body != null)
        {
            foreach (ItemEffectArmor eff in character.Body.effects)
            {
                if (eff.effect != ArmorEffect._addEffect && eff.effectBuff == null)
                {
                    Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(eff);
                }
            }
        }

        if (character.Weapon != null)
        {
            foreach (ItemEffectWeapon eff in character.Weapon.effects)
            {
                if (eff.effect != WeaponEffects._addEffect && eff.effectBuff == null)
                {
                    Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(eff);
                }
            }
        }

        // The shield weapon's effects are checked only when a Shield is equipped.
        if (character.Shield != null)
        {
            if (character.Shield.effects != null && character.Shield.effects.Count > 0)
            {
                foreach (ItemEffectArmor eff in character.Shield.effects)
                {
                    if (eff.effect != ArmorEffect._addEffect && eff.effectBuff == null)
                    {
                        Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(eff);
                    }
                }
            }

            if (character.ShieldWeapon != null) Debug.Log("character.ShieldWeapon.effects count: " + character.ShieldWeapon.effects.Count);

            if (character.ShieldWeapon != null && character.ShieldWeapon.effects != null && character.ShieldWeapon.effects.Count > 0)
            {
                foreach (ItemEffectWeapon eff in character.ShieldWeapon.effects)
                {
                    Debug.Log("character.ShieldWeapon eff: " + eff.name);

                    if (eff.effect != WeaponEffects._addEffect && eff.effectBuff == null)
                    {
                        Instantiate(EffectPrefab, effectsContainer).GetComponent<ItemEffectContainer>().Initialize(eff);
                    }
                }
            }
        }
    }

    #endregion STATS

    #region ATTRIBUTES

    /// <summary>
    /// Refreshes each attribute row. The effect text uses Att_*, while price, cap, button and
    /// slider use the spent level _att*. A row's price is its next level, up to level 50. The cap
    /// is (bld_attributes + 1) × 10.
    /// </summary>
    private void UpdateAttributes()
    {
        if (!character || !character.ctrl) return;

        #region ENDURANCE

        // Language setting 1 picks the other label text. A positive Att_Endurance_Mod is appended
        // in orange as "(+n)".
        stats_EndText.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "ВЫНОСЛ." : "ENDURANCE") + ((character.Att_Endurance_Mod > 0) ? "<color=#FF9900> (+" + character.Att_Endurance_Mod + ")</color>" : "") + ":";
        if (character.Att_Endurance > 0)
        {
            if (character.charClass == CharacterClasses.WARRIOR)
            {
                // Warrior gets 1.5 and 0.02 per point, so 4 points show "+6.0 / +0.08". Other
                // classes show "+4 / +0.04".
                stats_EndValue.text = "+" + (character.Att_Endurance * 1.5f).ToString("F1") + " / +" + (character.Att_Endurance * 0.02f).ToString("F2");
            }
            else
            {
                stats_EndValue.text = "+" + character.Att_Endurance.ToString() + " / +" + (character.Att_Endurance * 0.01f).ToString("F2");
            }
        }
        else
            stats_EndValue.text = "";
        // Raising from level 3 costs 4 points. At level 50 the price is blank.
        stats_EndPrice.text = character._attEndurance < 50 ? (character._attEndurance + 1).ToString() : "";

        // Enabled only when the free points cover the price and the spent level is below the cap.
        // Example: bld_attributes 1 gives a cap of 20.
        stats_EndButton.interactable = (character.lvl >= character._attEndurance + 1) && (character._attEndurance < (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10);
        if (character._attEndurance >= (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10)
        {
            stats_EndPrice.text = "-";
        }
        // Child 1 of the button holds the "+" glyph, which is blanked while the button is
        // disabled.
        stats_EndButton.transform.GetChild(1).GetComponentInChildren<Text>().text = (stats_EndButton.interactable ? "+" : "");
        // At level 50 the button is hidden entirely rather than just disabled.
        if (character._attEndurance >= 50)
        {
            stats_EndButton.gameObject.SetActive(false);
        }
        // The slider on the row's parent shows the spent level.
        stats_EndValue.transform.parent.GetComponent<Slider>().value = character._attEndurance;
        #endregion ENDURANCE

        #region STRENGTH

        stats_StrText.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "СИЛА" : "STRENGTH") + ((character.Att_Strength_Mod > 0) ? "<color=#FF9900> (+" + character.Att_Strength_Mod + ")</color>" : "") + ":";
        if (character.Att_Strength > 0)
        {
            if (character.charClass == CharacterClasses.BERSERKER)
            {
                // Berserker gets 0.75 and 1.5 per point, so 4 points show "+3.00 / +6.0". Other
                // classes get 0.5 and 1, showing "+2.0 / +4".
                stats_StrValue.text = "+" + (character.Att_Strength * 0.75f).ToString("F2") + " / +" + (character.Att_Strength * 1.5f).ToString("F1");
            }
            else
            {
                stats_StrValue.text = "+" + (character.Att_Strength * 0.5f).ToString("F1") + " / +" + (character.Att_Strength).ToString();
            }
        }
        else
            stats_StrValue.text = "";
        stats_StrPrice.text = character._attStrength < 50 ? (character._attStrength + 1).ToString() : "";

        stats_StrButton.interactable = (character.lvl >= character._attStrength + 1) && (character._attStrength < (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10);
        if (character._attStrength >= (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10)
        {
            stats_StrPrice.text = "-";
        }
        stats_StrButton.transform.GetChild(1).GetComponentInChildren<Text>().text = (stats_StrButton.interactable ? "+" : "");
        if (character._attStrength >= 50)
        {
            stats_StrButton.gameObject.SetActive(false);
        }
        stats_StrValue.transform.parent.GetComponent<Slider>().value = character._attStrength;
        #endregion STRENGTH

        #region AGILITY

        stats_AglText.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "ЛОВКОСТЬ" : "AGILITY") + ((character.Att_Agility_Mod > 0) ? "<color=#FF9900> (+" + character.Att_Agility_Mod + ")</color>" : "") + ":";
        if (character.Att_Agility > 0)
        {
            if (character.charClass == CharacterClasses.ARCHER || character.charClass == CharacterClasses.HUNTER)
            {
                // These multipliers match UpdateStats. 0.7 or 0.5 is for movement speed, 0.6 or
                // 0.4 for attack speed, and 1.5 or 1 for poison resistance.
                stats_AglValue.text = "+" + (character.Att_Agility * 0.7f).ToString("F1") + "% / +" + (character.Att_Agility * 0.6f).ToString("F1") + "% / +" + (character.Att_Agility * 1.5f).ToString("F1");
            }
            else
            {
                stats_AglValue.text = "+" + (character.Att_Agility * 0.5f).ToString("F1") + "% / +" + (character.Att_Agility * 0.4f).ToString("F1") + "% / +" + (character.Att_Agility).ToString();
            }
        }
        else
            stats_AglValue.text = "";
        stats_AglPrice.text = character._attAgility < 50 ? (character._attAgility + 1).ToString() : "";

        stats_AglButton.interactable = (character.lvl >= character._attAgility + 1) && (character._attAgility < (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10);
        if (character._attAgility >= (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10)
        {
            stats_AglPrice.text = "-";
        }
        stats_AglButton.transform.GetChild(1).GetComponentInChildren<Text>().text = (stats_AglButton.interactable ? "+" : "");
        if (character._attAgility >= 50)
        {
            stats_AglButton.gameObject.SetActive(false);
        }
        stats_AglValue.transform.parent.GetComponent<Slider>().value = character._attAgility;

        #endregion AGILITY

        #region INTELLIGENCE

        stats_IntText.text = (FileBasedPrefs.GetInt("lang", 0) == 1 ? "РАЗУМ" : "INTELLIGENCE") + ((character.Att_Intelegence_Mod > 0) ? "<color=#FF9900> (+" + character.Att_Intelegence_Mod + ")</color>" : "") + ":";
        if (character.Att_Intelegence > 0)
        {
            if (character.charClass == CharacterClasses.WIZARD || character.charClass == CharacterClasses.NECROM)
            {
                // Wizard and necrom get 1.5, 0.03 and 1 per point. Other classes get 1, 0.02 and
                // 0.5.
                stats_IntValue.text = "+" + (character.Att_Intelegence * 1.5f).ToString("F1") + " / +" + (character.Att_Intelegence * 0.03f).ToString("F2") + " / +" + (character.Att_Intelegence).ToString("F0");
            }
            else
            {
                stats_IntValue.text = "+" + character.Att_Intelegence.ToString() + " / +" + (character.Att_Intelegence * 0.02f).ToString("F2") + " / +" + (character.Att_Intelegence * 0.5f).ToString("F1");
            }
        }
        else
            stats_IntValue.text = "";
        // Price, cap and button rules are the same as for the other three rows.
        stats_IntPrice.text = character._attIntelegence < 50 ? (character._attIntelegence + 1).ToString() : "";

        stats_IntButton.interactable = (character.lvl >= character._attIntelegence + 1) && (character._attIntelegence < (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10);
        if (character._attIntelegence >= (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10)
        {
            stats_IntPrice.text = "-";
        }
        stats_IntButton.transform.GetChild(1).GetComponentInChildren<Text>().text = (stats_IntButton.interactable ? "+" : "");
        if (character._attIntelegence >= 50)
        {
            stats_IntButton.gameObject.SetActive(false);
        }
        stats_IntValue.transform.parent.GetComponent<Slider>().value = character._attIntelegence;

        #endregion INTELLIGENCE

        // Apply and Reset appear only while there are pending changes.
        ButtonApply.SetActive(canReset);
        ButtonReset.SetActive(canReset);

        // If nothing is selected, or the selected Button has just become non-interactable, focus
        // moves to defSelected.
        if (EventSystem.current.currentSelectedGameObject == null || (EventSystem.current.currentSelectedGameObject.GetComponent<Button>() && !EventSystem.current.currentSelectedGameObject.GetComponent<Button>().interactable))
            EventSystem.current.SetSelectedGameObject(defSelected);
    }

    #endregion ATTRIBUTES

    #region SKILLS

    /// <summary>
    /// Gives each slot this manager, then fills the slots from SkillsDB for the character's class.
    /// Each slot's upgrade button follows the class's building key: bld_war, bld_arch, bld_wzrd,
    /// bld_hunt, bld_bers or bld_necr.
    /// </summary>
    private void UpdateSkills()
    {
        skill_1.SetCSM(this);
        skill_2.SetCSM(this);
        skill_3.SetCSM(this);

        if (!SkillsDB)
            SkillsDB = (Resources.Load("SkillsDB") as GameObject).GetComponent<SkillsDataBase>();

        // The SetCSM calls above still run when this returns early.
        if (!PlayerInputManager.Instance || !SkillsDB || !character || !character.ctrl) return;

        switch (character.charClass)
        {
            case CharacterClasses.WARRIOR:
                skill_1.IconBG.color = PlayerInputManager.Instance.warCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.warCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.warCol;

                // The slot's skill comes from the class array at index 0 plus the controller's
                // speed selection.
                skill_1.Initialize(SkillsDB.WarriorSkills[(int)character.ctrl.warriorSkill_Speed]);

                // Upgrading is allowed when the building level is above the skill level, or when
                // the skill is default and below level 3, and the free points cover PriceValue.
                // Example: bld_war 2 with a non-default skill at level 2 disables the button.
                skill_1.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_war") > skill_1.skill.lvl || skill_1.skill._default && skill_1.skill.lvl < 3) && !(character.lvl < skill_1.PriceValue);

                // The price becomes "-" only when neither the building rule nor the default rule
                // allows an upgrade. A slot blocked only by points keeps its price.
                if (FileBasedPrefs.GetInt("bld_war") <= skill_1.skill.lvl)
                {
                    if (!skill_1.skill._default || skill_1.skill.lvl >= 3)
                    {
                        skill_1.Price.text = "-";
                    }
                }

                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_1.Upgrade.interactable ? "+" : "");

                // The strength skill is read from offset 3 of the class array.
                skill_2.Initialize(SkillsDB.WarriorSkills[3 + (int)character.ctrl.warriorSkill_Strength]);

                skill_2.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_war") > skill_2.skill.lvl || skill_2.skill._default && skill_2.skill.lvl < 3) && !(character.lvl < skill_2.PriceValue);

                if (FileBasedPrefs.GetInt("bld_war") <= skill_2.skill.lvl)
                {
                    if (!skill_2.skill._default || skill_2.skill.lvl >= 3)
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_2.Upgrade.interactable ? "+" : "");

                // The special skill is read from offset 6 of the class array.
                skill_3.Initialize(SkillsDB.WarriorSkills[6 + (int)character.ctrl.warriorSkill_Special]);

                skill_3.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_war") > skill_3.skill.lvl || skill_3.skill._default && skill_3.skill.lvl < 3) && !(character.lvl < skill_3.PriceValue);

                if (FileBasedPrefs.GetInt("bld_war") <= skill_3.skill.lvl)
                {
                    if (!skill_3.skill._default || skill_3.skill.lvl >= 3)
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_3.Upgrade.interactable ? "+" : "");
                break;
            // Same rules as the warrior case, using the archer colour, ArcherSkills and bld_arch.
            case CharacterClasses.ARCHER:
                skill_1.IconBG.color = PlayerInputManager.Instance.arhcCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.arhcCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.arhcCol;

                skill_1.Initialize(SkillsDB.ArcherSkills[(int)character.ctrl.archerSkill_Speed]);

                skill_1.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_arch") > skill_1.skill.lvl || skill_1.skill._default && skill_1.skill.lvl < 3) && !(character.lvl < skill_1.PriceValue);

                if (FileBasedPrefs.GetInt("bld_arch") <= skill_1.skill.lvl)
                {
                    if (!skill_1.skill._default || skill_1.skill.lvl >= 3)
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_1.Upgrade.interactable ? "+" : "");

                skill_2.Initialize(SkillsDB.ArcherSkills[3 + (int)character.ctrl.archerSkill_Strength]);

                skill_2.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_arch") > skill_2.skill.lvl || skill_2.skill._default && skill_2.skill.lvl < 3) && !(character.lvl < skill_2.PriceValue);

                if (FileBasedPrefs.GetInt("bld_arch") <= skill_2.skill.lvl)
                {
                    if (!skill_2.skill._default || skill_2.skill.lvl >= 3)
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_2.Upgrade.interactable ? "+" : "");

                skill_3.Initialize(SkillsDB.ArcherSkills[6 + (int)character.ctrl.archerSkill_Special]);

                skill_3.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_arch") > skill_3.skill.lvl || skill_3.skill._default && skill_3.skill.lvl < 3) && !(character.lvl < skill_3.PriceValue);

                if (FileBasedPrefs.GetInt("bld_arch") <= skill_3.skill.lvl)
                {
                    if (!skill_3.skill._default || skill_3.skill.lvl >= 3)
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_3.Upgrade.interactable ? "+" : "");
                break;
            // Same rules as the warrior case, using WizardSkills and bld_wzrd.
            case CharacterClasses.WIZARD:
                skill_1.IconBG.color = PlayerInputManager.Instance.wizCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.wizCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.wizCol;

                skill_1.Initialize(SkillsDB.WizardSkills[(int)character.ctrl.wizardSkill_Speed]);

                skill_1.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_wzrd") > skill_1.skill.lvl || skill_1.skill._default && skill_1.skill.lvl < 3) && !(character.lvl < skill_1.PriceValue);

                if (FileBasedPrefs.GetInt("bld_wzrd") <= skill_1.skill.lvl)
                {
                    if (!skill_1.skill._default || skill_1.skill.lvl >= 3)
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_1.Upgrade.interactable ? "+" : "");

                skill_2.Initialize(SkillsDB.WizardSkills[3 + (int)character.ctrl.wizardSkill_Strength]);

                skill_2.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_wzrd") > skill_2.skill.lvl || skill_2.skill._default && skill_2.skill.lvl < 3) && !(character.lvl < skill_2.PriceValue);

                if (FileBasedPrefs.GetInt("bld_wzrd") <= skill_2.skill.lvl)
                {
                    if (!skill_2.skill._default || skill_2.skill.lvl >= 3)
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_2.Upgrade.interactable ? "+" : "");

                skill_3.Initialize(SkillsDB.WizardSkills[6 + (int)character.ctrl.wizardSkill_Special]);

                skill_3.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_wzrd") > skill_3.skill.lvl || skill_3.skill._default && skill_3.skill.lvl < 3) && !(character.lvl < skill_3.PriceValue);

                if (FileBasedPrefs.GetInt("bld_wzrd") <= skill_3.skill.lvl)
                {
                    if (!skill_3.skill._default || skill_3.skill.lvl >= 3)
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_3.Upgrade.interactable ? "+" : "");
                break;
            // Same rules as the warrior case, using HunterSkills and bld_hunt.
            case CharacterClasses.HUNTER:
                skill_1.IconBG.color = PlayerInputManager.Instance.huntCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.huntCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.huntCol;

                skill_1.Initialize(SkillsDB.HunterSkills[(int)character.ctrl.hunterSkill_Speed]);

                skill_1.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_hunt") > skill_1.skill.lvl || skill_1.skill._default && skill_1.skill.lvl < 3) && !(character.lvl < skill_1.PriceValue);

                if (FileBasedPrefs.GetInt("bld_hunt") <= skill_1.skill.lvl)
                {
                    if (!skill_1.skill._default || skill_1.skill.lvl >= 3)
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_1.Upgrade.interactable ? "+" : "");

                skill_2.Initialize(SkillsDB.HunterSkills[3 + (int)character.ctrl.hunterSkill_Strength]);

                skill_2.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_hunt") > skill_2.skill.lvl || skill_2.skill._default && skill_2.skill.lvl < 3) && !(character.lvl < skill_2.PriceValue);

                if (FileBasedPrefs.GetInt("bld_hunt") <= skill_2.skill.lvl)
                {
                    if (!skill_2.skill._default || skill_2.skill.lvl >= 3)
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_2.Upgrade.interactable ? "+" : "");

                skill_3.Initialize(SkillsDB.HunterSkills[6 + (int)character.ctrl.hunterSkill_Special]);

                skill_3.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_hunt") > skill_3.skill.lvl || skill_3.skill._default && skill_3.skill.lvl < 3) && !(character.lvl < skill_3.PriceValue);

                if (FileBasedPrefs.GetInt("bld_hunt") <= skill_3.skill.lvl)
                {
                    if (!skill_3.skill._default || skill_3.skill.lvl >= 3)
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_3.Upgrade.interactable ? "+" : "");
                break;
            // Same rules as the warrior case, using BerserkerSkills and bld_bers.
            case CharacterClasses.BERSERKER:
                skill_1.IconBG.color = PlayerInputManager.Instance.bersCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.bersCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.bersCol;

                skill_1.Initialize(SkillsDB.BerserkerSkills[(int)character.ctrl.bersSkill_Speed]);

                skill_1.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_bers") > skill_1.skill.lvl || skill_1.skill._default && skill_1.skill.lvl < 3) && !(character.lvl < skill_1.PriceValue);

                if (FileBasedPrefs.GetInt("bld_bers") <= skill_1.skill.lvl)
                {
                    if (!skill_1.skill._default || skill_1.skill.lvl >= 3)
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_1.Upgrade.interactable ? "+" : "");

                skill_2.Initialize(SkillsDB.BerserkerSkills[3 + (int)character.ctrl.bersSkill_Strength]);

                skill_2.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_bers") > skill_2.skill.lvl || skill_2.skill._default && skill_2.skill.lvl < 3) && !(character.lvl < skill_2.PriceValue);

                if (FileBasedPrefs.GetInt("bld_bers") <= skill_2.skill.lvl)
                {
                    if (!skill_2.skill._default || skill_2.skill.lvl >= 3)
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_2.Upgrade.interactable ? "+" : "");

                skill_3.Initialize(SkillsDB.BerserkerSkills[6 + (int)character.ctrl.bersSkill_Special]);

                skill_3.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_bers") > skill_3.skill.lvl || skill_3.skill._default && skill_3.skill.lvl < 3) && !(character.lvl < skill_3.PriceValue);

                if (FileBasedPrefs.GetInt("bld_bers") <= skill_3.skill.lvl)
                {
                    if (!skill_3.skill._default || skill_3.skill.lvl >= 3)
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_3.Upgrade.interactable ? "+" : "");
                break;
            // Same rules as the warrior case, using NecromancerSkills, the Necro selections and
            // bld_necr.
            case CharacterClasses.NECROM:
                skill_1.IconBG.color = PlayerInputManager.Instance.necrCol;
                skill_2.IconBG.color = PlayerInputManager.Instance.necrCol;
                skill_3.IconBG.color = PlayerInputManager.Instance.necrCol;

                skill_1.Initialize(SkillsDB.NecromancerSkills[(int)character.ctrl.NecroSPD]);

                skill_1.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_necr") > skill_1.skill.lvl || skill_1.skill._default && skill_1.skill.lvl < 3) && !(character.lvl < skill_1.PriceValue);

                if (FileBasedPrefs.GetInt("bld_necr") <= skill_1.skill.lvl)
                {
                    if (!skill_1.skill._default || skill_1.skill.lvl >= 3)
                    {
                        skill_1.Price.text = "-";
                    }
                }
                skill_1.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_1.Upgrade.interactable ? "+" : "");

                skill_2.Initialize(SkillsDB.NecromancerSkills[3 + (int)character.ctrl.NecroSTR]);

                skill_2.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_necr") > skill_2.skill.lvl || skill_2.skill._default && skill_2.skill.lvl < 3) && !(character.lvl < skill_2.PriceValue);

                if (FileBasedPrefs.GetInt("bld_necr") <= skill_2.skill.lvl)
                {
                    if (!skill_2.skill._default || skill_2.skill.lvl >= 3)
                    {
                        skill_2.Price.text = "-";
                    }
                }
                skill_2.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_2.Upgrade.interactable ? "+" : "");

                skill_3.Initialize(SkillsDB.NecromancerSkills[6 + (int)character.ctrl.NecroSPEC]);

                skill_3.Upgrade.interactable = (FileBasedPrefs.GetInt("bld_necr") > skill_3.skill.lvl || skill_3.skill._default && skill_3.skill.lvl < 3) && !(character.lvl < skill_3.PriceValue);

                if (FileBasedPrefs.GetInt("bld_necr") <= skill_3.skill.lvl)
                {
                    if (!skill_3.skill._default || skill_3.skill.lvl >= 3)
                    {
                        skill_3.Price.text = "-";
                    }
                }
                skill_3.Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = (skill_3.Upgrade.interactable ? "+" : "");
                break;
        }

        // Animates the points text only for refreshes after the first fill.
        if (initialized)
        {
            txt_PointsValue.GetComponent<Animator>().SetTrigger("Up");
        }
    }

    #endregion SKILLS

    #region CHARACTER SKILLS

    /// <summary>
    /// Index 0 is endurance, 1 strength, 2 agility and 3 intelligence. The cost is the next level,
    /// taken from lvl. Example: lvl 10 and _attStrength 3 cost 4, leaving lvl 6 and strength 4.
    /// Nothing is saved here.
    /// </summary>
    public void UpgradeAttribute(int index)
    {
        switch (index)
        {
            case 0:
                if (character.lvl >= character._attEndurance + 1 && character._attEndurance < (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10)
                {
                    character.lvl -= character._attEndurance + 1;
                    character.Att_Endurance = character._attEndurance + 1;
                }
                break;

            case 1:
                if (character.lvl >= character._attStrength + 1 && character._attStrength < (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10)
                {
                    character.lvl -= character._attStrength + 1;
                    character.Att_Strength = character._attStrength + 1;
                }
                break;

            case 2:
                if (character.lvl >= character._attAgility + 1 && character._attAgility < (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10)
                {
                    character.lvl -= character._attAgility + 1;
                    character.Att_Agility = character._attAgility + 1;
                }
                break;

            case 3:
                if (character.lvl >= character._attIntelegence + 1 && character._attIntelegence < (FileBasedPrefs.GetInt("bld_attributes") + 1) * 10)
                {
                    character.lvl -= character._attIntelegence + 1;
                    character.Att_Intelegence = character._attIntelegence + 1;
                }
                break;
        }

        if (initialized)
        {
            txt_PointsValue.GetComponent<Animator>().SetTrigger("Up");
        }

        // Set even when the purchase check failed or the index matched no case, so Apply and Reset
        // still appear.
        canReset = true;

        // Stats run before skills here, so the real level uses the skill slots from the previous
        // UpdateSkills.
        UpdateStats();
        UpdateSkills();
        UpdateAttributes();
    }

    /// <summary>
    /// Does not change a skill itself. It marks changes as pending and redraws all three sections.
    /// </summary>
    public void UpgradeSkill()
    {
        canReset = true;

        UpdateStats();
        UpdateSkills();
        UpdateAttributes();
    }

    /// <summary>
    /// Restores attributes and points from the keys ApplyUpgrades writes. It clears the slot skills
    /// so UpdateSkills assigns them again from SkillsDB, and it hides Apply and Reset. Skills are
    /// refreshed before stats so the real level includes them.
    /// </summary>
    public void ResetUpgrades()
    {
        if (!character) return;

        // Attribute keys use the class enum name, such as "WARRIOR_endurance", while the points
        // key uses the class number. ApplyUpgrades must write the same forms.
        character.Att_Endurance = FileBasedPrefs.GetInt(character.charClass.ToString() + "_endurance");
        character.Att_Strength = FileBasedPrefs.GetInt(character.charClass.ToString() + "_strength");
        character.Att_Agility = FileBasedPrefs.GetInt(character.charClass.ToString() + "_agility");
        character.Att_Intelegence = FileBasedPrefs.GetInt(character.charClass.ToString() + "_intelegence");

        character.lvl = FileBasedPrefs.GetInt("curPoints" + (int)character.charClass);

        skill_1.skill = null;
        skill_2.skill = null;
        skill_3.skill = null;

        canReset = false;

        UpdateSkills();
        UpdateStats();
        UpdateAttributes();
    }

    public void ApplyUpgrades()
    {
        // If xp_cur has reached the updated xp_max, it is set to half of it. Example: xp_max 1000
        // and xp_cur 1200 give 500.
        character.UpdateXPmax();

        if (character.xp_cur >= character.xp_max)
        {
            character.xp_cur = character.xp_max * 0.5f;
        }

        // Saves the spent attribute levels under the keys ResetUpgrades reads back.
        FileBasedPrefs.SetInt(character.charClass.ToString() + "_endurance", character._attEndurance);
        FileBasedPrefs.SetInt(character.charClass.ToString() + "_strength", character._attStrength);
        FileBasedPrefs.SetInt(character.charClass.ToString() + "_agility", character._attAgility);
        FileBasedPrefs.SetInt(character.charClass.ToString() + "_intelegence", character._attIntelegence);

        FileBasedPrefs.SetInt("curPoints" + (int)character.charClass, character.lvl);
        // Uses the same real-level formula as UpdateStats, reading all three slot skills directly.
        FileBasedPrefs.SetInt("realLvl_" + (int)character.charClass, character._attEndurance + character._attStrength + character._attIntelegence + character._attAgility + skill_1.skill.lvl + skill_2.skill.lvl + skill_3.skill.lvl - 2);

        // Reads the saved value back into the character's own realLvl.
        character.realLvl = FileBasedPrefs.GetInt("realLvl_" + (int)character.charClass);

        canReset = false;

        // Each slot saves its own skill state.
        skill_1.Save();
        skill_2.Save();
        skill_3.Save();

        // The controller and the character reload from prefs before the redraw, so derived values
        // match the saved data.
        character.ctrl.LoadPrefs();
        character.LoadPrefs();

        UpdateStats();
        UpdateSkills();
        UpdateAttributes();

        // When Bolt is connected, the character's network controller is asked to push the updated
        // stats.
        if (BoltNetwork.IsConnected)
        {
            character.GetComponent<CharacterPhotonController>().UpdateCharacterStats();
        }
    }

    #endregion CHARACTER SKILLS
}
