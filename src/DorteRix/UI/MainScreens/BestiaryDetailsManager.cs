/*
 * Drives a bestiary detail panel that shows one creature's stats, title, rank progress and five
 * content tabs, and hides or swaps that panel through an Animator. ShowBestiaryDetails sets up the
 * level range and selected creature, rebuilds the current tab through SelectTab, then fills the
 * stat panel through DrawCreatureDetails. The slider and input field change selectedLvl and redraw
 * with the stored creature and upper. SelectTab clears and repopulates the shared content root,
 * and the drop tab hands off to InitializeItems and SelectItemTab, which share the per-category
 * item lists. Unlock state comes from FileBasedPrefs keys built from creature IDs, location names
 * and upper names.
 */
using Your.Namespace.Here.UniqueStringHereToAvoidNamespaceConflicts.Lists;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class BestiaryDetailsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance, so other scripts reach the panel without a reference.
    /// </summary>
    public static BestiaryDetailsManager Instance;

    public AIBehaviorDatabase behDatabase;

	[SerializeField]
	public LocationSpriteDictionary allLocationIcons;
	[SerializeField]
	public LocationSpriteDictionary mainLocationTiles;
	public Sprite mainLocation_default;

	/// <summary>
	/// Read and driven through its "show" bool and "change" trigger; fetched in Awake, so the
	/// component must sit on the same GameObject.
	/// </summary>
	Animator anim;

	[Header("Top Panel")]
	public Image img_creaturePreview;
    public Image img_rankIcon;
    public Text[] ranksCountText = new Text[5];
    public Image[] ranksIconsText = new Image[5];
    public Text txt_title;
	public Text txt_score;
	public Image img_locationBackground;
    public Image[] tabsIcons = new Image[4];
    public Image[] tabsIconsRankRequires = new Image[4];
    [Header("Data")]
    public Sprite[] ranksIcons = new Sprite[5];
    public Image img_scoreProgress1;
    public Image img_scoreProgress50;
    public Image img_scoreProgress200;
    public Image img_scoreProgress350;
    public Image img_scoreProgress500;
    [Header("Main Details")]
    public Text txtDet_type;
    public Text txtDet_xp;
    public Text txtDet_hp;
    public Text txtDet_mp;
    public Text txtDet_damage;
    public Text txtDet_def;
    public Text txtDet_pois;
    public Text txtDet_pert;
    public Text txtDet_speedMove;
    public Text txtDet_speedAtck;

    public Text txtDet_lvlMin;
    public Text txtDet_lvlMax;
    public Slider detLvl_slider;
    public InputField detLvl_inputField;

    [Header("Main Tabs")]
	public DescrTabs tab;
    public enum DescrTabs { description, locations, upgrades, skills, drop }
    public Transform tabsContantRoot;
	public Text tabTitle;
    public Text upperCountText;
    public Button[] tabsButtons;
	public GameObject[] tabsContainers;
	public GameObject tabsPrefab_descr;
	public GameObject tabsPrefab_location;
	public GameObject tabsPrefab_upgrades;
	public GameObject tabsPrefab_skills;
	public GameObject tabsPrefab_drop;

	[Header("Items Tabs")]
	public ItemTabs itemTab;
    public enum ItemTabs { weapons, armor, helmets, usables, trash }
    public RectTransform scrollRootRect;
    public GameObject itemTabsPanel;
    public Button[] itemTabsButtons;

    [Header("Colors")]
    public Color colorPriorityNormal;
    public Color colorPriorityUpper;
    public Color colorPriorityElite;

    /// <summary>
    /// The creature whose details are currently displayed; every method here treats it as a Mob, so
    /// it must be one.
    /// </summary>
    Creature tempCreature;
    /// <summary>
    /// The upper drawn last, reused by the level controls and used to mark the matching row active
    /// in the upgrades tab.
    /// </summary>
    Mob.MobUppers tempUpper;
    /// <summary>
    /// Level fed into the stat scaling formulas in DrawCreatureDetails.
    /// </summary>
    int selectedLvl;
    /// <summary>
    /// Preview width captured once in Awake, so each upper's size modifier scales from the same
    /// base instead of compounding on earlier draws.
    /// </summary>
    int defaultPreviewSize;

    /// <summary>
    /// Drop items grouped by category, filled by InitializeItems and read by SelectItemTab.
    /// </summary>
    private List<SO_Item> tempItemsWeapons = new List<SO_Item>();
    private List<SO_Item> tempItemsArmor = new List<SO_Item>();
    private List<SO_Item> tempItemsHelmet = new List<SO_Item>();
    private List<SO_Item> tempItemsUsables = new List<SO_Item>();
    private List<SO_Item> tempItemsTrash = new List<SO_Item>();

    public Creature creatureForManualSelect;
    /// <summary>
    /// When true, the building and rank locks in SelectTab and SelectItemTab are bypassed.
    /// </summary>
    static bool ignoreLevelsDEBUG;

    void Awake()
	{
		Instance = this;
		anim = GetComponent<Animator>();
        // Example: a 200-unit-wide preview stores 200, and an upper with sizeMod 1.5 later draws
        // at 300 by 300.
        defaultPreviewSize = (int)img_creaturePreview.rectTransform.sizeDelta.x;
    }

	public void ShowBestiaryDetails(Creature creature)
	{

        // Acts as a toggle: while the panel is shown, picking a different creature plays the
        // change animation, and picking the same one closes it instead.
        if (anim.GetBool("show"))
        {
            if (tempCreature != creature)
                anim.SetTrigger("change");
            else
            {
                HideBestiaryDetails();
                return;
            }
        }
		else
			anim.SetBool("show", true);

		// Before rows are rebuilt, the first upgrades row gets its press handler invoked, but only
		// when the upgrades tab is open and that row carries UpgradeDataUI.
		if (tab == DescrTabs.upgrades && tabsContantRoot.childCount>0 && tabsContantRoot.GetChild(0).GetComponent<UpgradeDataUI>())
        {
            tabsContantRoot.GetChild(0).GetComponent<UpgradeDataUI>().OnPressUpgrade();
        }

        tempCreature = creature;

        // The saved maximum level is raised to at least normalLvl for the label. Example:
        // normalLvl 5 and a saved 7 show 5 to 7, while an unsaved 0 shows 5 to 5.
        int maxLvl = Mathf.Clamp(FileBasedPrefs.GetInt("besty_max_" + creature.creatureID), (creature as Mob).normalLvl, 999);
        txtDet_lvlMin.text = ((creature as Mob).normalLvl).ToString();
        txtDet_lvlMax.text = maxLvl.ToString();
        // The slider range is then widened to at least ten levels. Example: normalLvl 5 with saved
        // 7 gives a slider range of 5 to 15.
        maxLvl = Mathf.Clamp(maxLvl, (creature as Mob).normalLvl + 10, 999);

        selectedLvl = (tempCreature as Mob).normalLvl;
        // The level picker is hidden for creatures below rank 2, so their stats always draw at
        // normalLvl.
        if ((tempCreature as Mob).Rank < 2)
            detLvl_slider.transform.parent.gameObject.SetActive(false);
        else
        {
            detLvl_slider.transform.parent.gameObject.SetActive(true);
            detLvl_slider.minValue = (creature as Mob).normalLvl;
            detLvl_slider.maxValue = maxLvl;
            detLvl_slider.value = detLvl_slider.minValue;
        }

            // The tab is rebuilt first, and the stat panel is then drawn for the normal upper.
            SelectTab((int)tab);
		DrawCreatureDetails(creature, Mob.MobUppers.normal);
	}

	public void HideBestiaryDetails()
	{
        // Clears the list selection and reloads the bestiary list before the panel animates out.
        Your.Namespace.Here.UniqueStringHereToAvoidNamespaceConflicts.Lists.BasicListAdapterBestiary.Instance.ResetSelectedIndex();
        Your.Namespace.Here.UniqueStringHereToAvoidNamespaceConflicts.Lists.BasicListAdapterBestiary.Instance.ReloadListFull();

        anim.SetBool("show", false);
	}

	/// <summary>
	/// Marks only the given row active and every other one inactive. Every child of the content
	/// root must carry UpgradeDataUI, so this applies only while the upgrades tab is populated.
	/// </summary>
	public void ChangeActiveUpper(Transform active)
	{
        for (int i = 0; i < tabsContantRoot.childCount; i++)
        {
            tabsContantRoot.GetChild(i).GetComponent<UpgradeDataUI>().SetActive(tabsContantRoot.GetChild(i) == active);
        }
	}

    /// <summary>
    /// Redraws only the stat panel for the inspector-assigned creature, without touching the
    /// animator, tab or level controls.
    /// </summary>
    public void ManualSelectCreature()
    {
        if (creatureForManualSelect)
            DrawCreatureDetails(creatureForManualSelect, Mob.MobUppers.normal);
    }

	public void DrawCreatureDetails(Creature creature, Mob.MobUppers upper)
	{
        tempUpper = upper;
        // Supplies every modifier used below: tint, size, class override, stat multipliers and
        // flat additions, and the colour markers for each stat.
        MobUpperData uppperData = MobUpgradesData.Instance.upgradesDictionary[upper];

        // The kill counter saved for this creature, shown as the score and used for the progress
        // bars.
        int count = FileBasedPrefs.GetInt("besty_count_" + creature.creatureID);

		// For a non-normal upper the title is prefixed with its localized name, using key
		// "mobUpper_" plus "fem_" when _fem is set, then the upper name, followed by the
		// creature's localized name, all upper-cased.
		txt_title.text = ((upper != Mob.MobUppers.normal ? LanguageManager.Instance.GetTextValue("mobUpper_" + ((creature as Mob)._fem ? "fem_": "") + upper.ToString()) : "") + LanguageManager.Instance.GetTextValue("mobName_" + creature.creatureID)).ToUpper();

        switch ((creature as Mob).mobPriority)
        {
            default:
                txt_title.color = colorPriorityNormal;
                break;
            case Mob.MobPriority.upper:
                txt_title.color = colorPriorityUpper;
                break;
            case Mob.MobPriority.elite:
                txt_title.color = colorPriorityElite;
                break;
        }
        // Any non-normal upper overrides the priority colour chosen above.
        if (upper != Mob.MobUppers.normal)
            txt_title.color = colorPriorityUpper;

        txt_score.text = count.ToString();

        

        int rank = (creature as Mob).Rank;
        // Rank is clamped into the five icon slots. Example: rank 0 uses icon 0 and rank 7 uses
        // icon 4.
        img_rankIcon.sprite = ranksIcons[Mathf.Clamp(rank - 1, 0, 4)];
        // Slots below the rank are lit. Example: rank 3 lights slots 0 to 2 and dims slots 3 and
        // 4.
        for (int i = 0; i < 5; i++)
        {
            ranksCountText[i].color = i > rank - 1 ? Color.grey : Color.white;
            ranksIconsText[i].color = i > rank - 1 ? Color.black : Color.white;
        }
        // Tab icons unlock at rank 2 for index 1 and at rank 3 for indexes 2 and 3, and the lock
        // badge is shown exactly when the icon is dimmed.
        tabsIcons[0].color = Color.white;
        tabsIcons[1].color = rank >= 2 ? Color.white : Color.black;
        tabsIcons[2].color = rank >= 3 ? Color.white : Color.black;
        tabsIcons[3].color = rank >= 3 ? Color.white : Color.black;

        tabsIconsRankRequires[0].gameObject.SetActive(false);
        tabsIconsRankRequires[1].gameObject.SetActive(rank < 2 );
        tabsIconsRankRequires[2].gameObject.SetActive(rank < 3 );
        tabsIconsRankRequires[3].gameObject.SetActive(rank < 3 );


        // Falls back to mainLocation_default when no tile is mapped for the creature's main
        // location.
        if (mainLocationTiles.Contains((creature as Mob).mainLocation))
            img_locationBackground.sprite = mainLocationTiles[(creature as Mob).mainLocation];
        else
            img_locationBackground.sprite = mainLocation_default;
            

        // A custom preview sprite takes precedence over the sprite of the creature's heroSprite
        // renderer.
        img_creaturePreview.sprite = creature.customPreviewSprite != null ? creature.customPreviewSprite : creature.heroSprite.sprite;
        img_creaturePreview.color = uppperData.color;
        img_creaturePreview.rectTransform.sizeDelta = new Vector2(defaultPreviewSize * uppperData.sizeMod, defaultPreviewSize * uppperData.sizeMod);

        // Each bar starts filling once the previous threshold is passed, and Unity clamps
        // fillAmount to 0..1. Example: count 60 leaves the first two bars full, the 200 bar at
        // 60/200-0.05=0.25, and the rest at 0.
        img_scoreProgress1.fillAmount = count / 1f - 0.1f;
        img_scoreProgress50.fillAmount = count > 1 ? count / 50f - 0.05f : 0;
        img_scoreProgress200.fillAmount = count > 50 ? count / 200f - 0.05f : 0;
        img_scoreProgress350.fillAmount = count > 200 ? count / 350f - 0.05f : 0;
        img_scoreProgress500.fillAmount = count > 350 ? count / 500f - 0.05f : 0;

        // The class label uses the upper's custom class unless that is OTHER, and otherwise the
        // creature's own class.
        txtDet_type.text = LanguageManager.Instance.GetTextValue("mobClass_" + ( uppperData.customClass != Mob.MobClassess.OTHER ? uppperData.customClass : (creature as Mob).mobClass).ToString());
        // Stats scale linearly with selectedLvl. Example: XP_price 100 at level 10 with multiplier
        // 1 gives 100*1.4=140. HP_max 20 at level 10 with multiplier 1 and no addition gives
        // 20*5.5=110.0.
        txtDet_xp.text = ((((creature as Mob).XP_price) * (1 + 0.04f * selectedLvl) * uppperData.XP_multiplier_mod)).ToString("F0");
        txtDet_hp.text = (((creature as Mob).HP_max * (1 + 0.45f * selectedLvl) * uppperData.HP_multiplier_mod) + uppperData.HP_value_mod).ToString("F1");
        txtDet_mp.text = (((creature as Mob).ST_max * (1 + 0.02f * selectedLvl) * uppperData.MP_multiplier_mod) + uppperData.MP_value_mod).ToString("F1");
        txtDet_damage.text = (((creature as Mob).Damage * (1 + 0.04f * selectedLvl) * uppperData.Damage_multiplier_mod) + uppperData.Damage_value_mod).ToString("F1");
        // Armor, poison and petrification caps are shown raw, unaffected by level or upper.
        txtDet_def.text = ((creature as Mob).Armor).ToString();
        txtDet_pois.text = ((creature as Mob).PoisonMax).ToString();
        txtDet_pert.text = ((creature as Mob).PertificationMax).ToString();
        // Both speeds come from the creature's Controller component scaled by the upper, so that
        // component must be present.
        txtDet_speedMove.text = (((creature as Mob).GetComponent<Controller>().speed_move * uppperData.SpeedMove_multiplier_mod)).ToString("F1");
        txtDet_speedAtck.text = (((creature as Mob).GetComponent<Controller>().animSpeed * uppperData.SpeedFight_multiplier_mod)).ToString("F1");

        // Undead creatures show dashes instead of a poison value.
        if ((creature as Mob).mobClass == Mob.MobClassess.undead)
            txtDet_pois.text = "---";

        // A yellow class label signals that an upper replaced the class.
        txtDet_type.color = uppperData.customClass != Mob.MobClassess.OTHER ? Color.yellow : Color.white;
        // XP colours are reversed against the other stats: a red marker shows green and a green
        // marker shows red, while the remaining stats map green to green and red to red.
        txtDet_xp.color = uppperData.defaultXp == MobUpperData.Types.red ? Color.green : uppperData.defaultXp == MobUpperData.Types.grn ? Color.red : Color.white;
        txtDet_hp.color = uppperData.defaultHP == MobUpperData.Types.grn ? Color.green : uppperData.defaultHP == MobUpperData.Types.red ? Color.red : Color.white;
        txtDet_mp.color = uppperData.defaultMP == MobUpperData.Types.grn ? Color.green : uppperData.defaultMP == MobUpperData.Types.red ? Color.red : Color.white;
        txtDet_damage.color = uppperData.defaultDamage == MobUpperData.Types.grn ? Color.green : uppperData.defaultDamage == MobUpperData.Types.red ? Color.red : Color.white;
        txtDet_def.color = uppperData.defaultArmor == MobUpperData.Types.grn ? Color.green : uppperData.defaultArmor == MobUpperData.Types.red ? Color.red : Color.white;
        txtDet_speedMove.color = uppperData.defaultSpeedMove == MobUpperData.Types.grn ? Color.green : uppperData.defaultSpeedMove == MobUpperData.Types.red ? Color.red : Color.white;
        txtDet_speedAtck.color = uppperData.defaultSpeedFight == MobUpperData.Types.grn ? Color.green : uppperData.defaultSpeedFight == MobUpperData.Types.red ? Color.red : Color.white;
    }

    /// <summary>
    /// Mirrors the slider into the input field, truncates the value to a whole level and redraws
    /// with the current creature and upper.
    /// </summary>
    public void OnChangeSliderValue()
    {
        detLvl_inputField.text = detLvl_slider.value.ToString();
        selectedLvl = (int)detLvl_slider.value;
        DrawCreatureDetails(tempCreature, tempUpper);
    }

    public void OnChangeInputFieldValue()
    {
        // The typed level is clamped to the slider range. Example: a range of 5 to 15 turns an
        // entry of 40 into 15, and the corrected text is written back to the field.
        int val = int.Parse(detLvl_inputField.text);
        val = Mathf.Clamp(val, (int)detLvl_slider.minValue, (int)detLvl_slider.maxValue);
        detLvl_inputField.text = val.ToString();
        detLvl_slider.value = val;
        selectedLvl = val;
        DrawCreatureDetails(tempCreature, tempUpper);
    }

    /// <summary>
    /// Rebuilds the content root for the chosen tab, and the drop tab continues into SelectItemTab.
    /// </summary>
    public void SelectTab(int index)
    {
        //BASIC
        if (creatureForManualSelect != null)
            tempCreature = creatureForManualSelect;

        tab = (DescrTabs)index;

        // Exactly five tab buttons are expected, one per DescrTabs value; the chosen one is white
        // and the rest grey.
        for (int i = 0; i < 5; i++)
            tabsButtons[i].GetComponent<Image>().color = (i == index) ? Color.white : Color.grey;
        if (tabsContantRoot.childCount > 0)
        {
            // Rows are destroyed from the last child back; Unity's Destroy is deferred to the end
            // of the frame, so the old rows still count as children until then.
            for (int i = tabsContantRoot.childCount - 1; i >= 0; i--)
            {
                Destroy(tabsContantRoot.GetChild(i).gameObject);
            }
        }
        upperCountText.text = "";

        //SPECIF
        itemTabsPanel.SetActive(tab == DescrTabs.drop);
         // On the drop tab the scroll area's top anchor drops to 0.85 to make room for the item
         // tab panel, and its position resets to the origin.
         scrollRootRect.anchorMax = new Vector2( 1, tab == DescrTabs.drop ? 0.85f : 1);
        scrollRootRect.anchoredPosition = new Vector2(0, 0 );
        // Height is layout-controlled only for the description text; each lock or info message
        // below turns it on again for its single text row.
        tabsContantRoot.GetComponent<VerticalLayoutGroup>().childControlHeight = tab == DescrTabs.description;

        tabTitle.text = LocalizationManager.GetTranslation("Bestiary/TabsTitles/" + tab.ToString()).ToUpper();

        int rank = (tempCreature as Mob).Rank;
        switch (tab)
        {
            case DescrTabs.description:
                Instantiate(tabsPrefab_descr, tabsContantRoot).GetComponent<Text>().text = LocalizationManager.GetTranslation("Bestiary/MobsDescriptions/dscr_" + tempCreature.creatureID);
                break;

            case DescrTabs.locations:
                // Locations unlock through the "bld_bestiary" pref reaching 2 rather than through
                // rank.
                if (ignoreLevelsDEBUG || FileBasedPrefs.GetInt("bld_bestiary") >=2)
                {
                    if ((tempCreature as Mob).locations.Count > 0)
                    {
                        foreach (LocationData ld in (tempCreature as Mob).locations)
                        {
                            // A location is listed only when its normal or "Endless" pref is above
                            // zero.
                            if ((FileBasedPrefs.GetInt(ld.location.ToString()) > 0) || (FileBasedPrefs.GetInt(ld.location.ToString() + "Endless") > 0))
                            {
                                Instantiate(tabsPrefab_location, tabsContantRoot).GetComponent<LocationDataUI>().Initialize(ld);
                            }
                        }
                    }
                }
                else
                {
                    tabsContantRoot.GetComponent<VerticalLayoutGroup>().childControlHeight = true;
                    // The message language is chosen by the "lang" pref being 1; any other value
                    // gives the English text.
                    Instantiate(tabsPrefab_descr, tabsContantRoot).GetComponent<Text>().text = "<Color=red>" + (FileBasedPrefs.GetInt("lang") == 1 ? "Требуется 2-й уровень здания 'Библиотека'" : "Requires Level 2 'Library' Building") + "</color>";
                }
                break;

            case DescrTabs.upgrades:
                if (ignoreLevelsDEBUG || rank >= 2)
                {
                    // Elite and upper-priority creatures get an info message instead of an upgrade
                    // list.
                    if ((tempCreature as Mob).mobPriority == Mob.MobPriority.elite)
                    {
                        tabsContantRoot.GetComponent<VerticalLayoutGroup>().childControlHeight = true;
                        Instantiate(tabsPrefab_descr, tabsContantRoot).GetComponent<Text>().text = "<Color=red>" + LocalizationManager.GetTranslation("Bestiary/Other/eliteUpgrades") + "</color>";
                    }
                    else if ((tempCreature as Mob).mobPriority == Mob.MobPriority.upper)
                    {
                        tabsContantRoot.GetComponent<VerticalLayoutGroup>().childControlHeight = true;
                        Instantiate(tabsPrefab_descr, tabsContantRoot).GetComponent<Text>().text = "<Color=red>" + LocalizationManager.GetTranslation("Bestiary/Other/upperedUpgrades") + "</color>";
                    }
                    else if ((tempCreature as Mob).mobPriority == Mob.MobPriority.normal)
                    {
                        int totalCount = 0;
                        int countIGot = 0;

                        // Walks every upper defined in the enum, skipping those with no entry in
                        // the upgrades dictionary.
                        foreach (Mob.MobUppers upper in System.Enum.GetValues(typeof(Mob.MobUppers)))
                        {
                            if(MobUpgradesData.Instance.upgradesDictionary.ContainsKey(upper))
                            {
                                bool ignoreUpper = false;

                                // An upper is excluded when the creature has any behavior in its
                                // EXCEPT_BEHAVIORS list.
                                if(MobUpgradesData.Instance.upgradesDictionary[upper].EXCEPT_BEHAVIORS.Count > 0)
                                {
                                    foreach (AIController.BEHAVIORS beh in (tempCreature as Mob).GetComponent<AIController>().behaviorsList)
                                        if (MobUpgradesData.Instance.upgradesDictionary[upper].EXCEPT_BEHAVIORS.Contains(beh))
                                        {
                                            ignoreUpper = true;
                                            break;
                                        }
                                }
                                // When REQUIRED_BEHAVIORS is non-empty, the upper stays only if
                                // the creature has at least one of them.
                                if (!ignoreUpper && MobUpgradesData.Instance.upgradesDictionary[upper].REQUIRED_BEHAVIORS.Count > 0)
                                {
                                    ignoreUpper = true;

                                    foreach (AIController.BEHAVIORS beh in MobUpgradesData.Instance.upgradesDictionary[upper].REQUIRED_BEHAVIORS)
                                        if ((tempCreature as Mob).GetComponent<AIController>().behaviorsList.Contains(beh))
                                        {
                                            ignoreUpper = false;
                                            break;
                                        }
                                }

                                if (!ignoreUpper)
                                {
                                    // Every eligible upper adds to the total, but a row appears
                                    // only for the normal upper or for uppers whose "besty_upper_"
                                    // pref for this creature is above zero.
                                    totalCount++;
                                    if (upper == Mob.MobUppers.normal || FileBasedPrefs.GetInt("besty_upper_" + upper + "_" + tempCreature.creatureID) > 0)
                                    {
                                        countIGot++;
                                        var go = Instantiate(tabsPrefab_upgrades, tabsContantRoot);
                                        go.GetComponent<UpgradeDataUI>().Initialize((tempCreature as Mob), upper);

                                        // The row for the currently drawn upper starts active.
                                        if (upper == tempUpper)
                                            go.GetComponent<UpgradeDataUI>().SetActive(true);
                                        else
                                            go.GetComponent<UpgradeDataUI>().SetActive(false);
                                    }
                                }
                                
                            }

                        }

                        // Example: six eligible uppers with the normal one plus two unlocked show
                        // "3 of 6".
                        upperCountText.text = countIGot + (FileBasedPrefs.GetInt("lang") == 1 ? " из " : " of ") + totalCount;
                    }
                }
                else
                {
                    tabsContantRoot.GetComponent<VerticalLayoutGroup>().childControlHeight = true;
                    Instantiate(tabsPrefab_descr, tabsContantRoot).GetComponent<Text>().text = "<Color=red>" + LocalizationManager.GetTranslation("Global/Words/Requires") + " 2" + LocalizationManager.GetTranslation("Global/Words/rdRank") +"</color>";
                }
                break;

            case DescrTabs.skills:
                if (ignoreLevelsDEBUG || rank >= 3)
                {
                    AIController neuroNetwork = tempCreature.GetComponent<AIController>();
                    // Sorts a copy by enum value so the creature's own list is left untouched.
                    List<AIController.BEHAVIORS> tempBehavior = new List<AIController.BEHAVIORS>(neuroNetwork.behaviorsList);
                    tempBehavior = tempBehavior.OrderBy(b => (int)b).ToList();

                    // Moves WALKABLE to the front: inserting at 0 shifts the original to i+1,
                    // which is then removed. Example: [A, WALKABLE, C] becomes [WALKABLE, A,
                    // WALKABLE, C] and then [WALKABLE, A, C].
                    for (int i = 0; i < tempBehavior.Count; i++)
                    {
                        if (tempBehavior[i] == AIController.BEHAVIORS.WALKABLE)
                        {
                            tempBehavior.Insert(0, tempBehavior[i]);
                            tempBehavior.RemoveAt(i + 1);
                            break;
                        }
                    }

                    // Only behaviors with an entry in behDatabase get rows; additional behaviors
                    // follow in their stored order, unsorted.
                    foreach (AIController.BEHAVIORS beh in tempBehavior)
                    {
                        if (behDatabase.behaviors.Contains(beh))
                            Instantiate(tabsPrefab_skills, tabsContantRoot).GetComponent<AIBehaviorDataUI>().Initialize(beh, behDatabase.behaviors[beh]);
                    }

                    foreach (AIController.ADDITIONAL_BEHAVIORS beh in neuroNetwork.additional_behaviorsList)
                    {
                        if (behDatabase.behaviorsAdditional.Contains(beh))
                            Instantiate(tabsPrefab_skills, tabsContantRoot).GetComponent<AIBehaviorDataUI>().Initialize(beh, behDatabase.behaviorsAdditional[beh]);
                    }
                }
                else
                {
                    tabsContantRoot.GetComponent<VerticalLayoutGroup>().childControlHeight = true;
                    Instantiate(tabsPrefab_descr, tabsContantRoot).GetComponent<Text>().text = "<Color=red>" + LocalizationManager.GetTranslation("Global/Words/Requires") + " 3" + LocalizationManager.GetTranslation("Global/Words/rdRank") + "</color>";
                }
                break;

            case DescrTabs.drop:
                if (ignoreLevelsDEBUG || rank >= 3)
                {
                    // Item lists and the first non-empty category must be computed before the item
                    // tab is selected.
                    InitializeItems();
                    SelectItemTab(itemsFirstIndex);
                }
                else
                {
                    tabsContantRoot.GetComponent<VerticalLayoutGroup>().childControlHeight = true;
                    Instantiate(tabsPrefab_descr, tabsContantRoot).GetComponent<Text>().text = "<Color=red>" + LocalizationManager.GetTranslation("Global/Words/Requires") + " 3" + LocalizationManager.GetTranslation("Global/Words/rdRank") + "</color>";
                }
                break;

		}
	}

    private int itemsFirstIndex;
    /// <summary>
    /// Splits the creature's dropItems and dropTrash into five category lists, shows buttons only
    /// for non-empty categories and records the first non-empty one.
    /// </summary>
    void InitializeItems()
    {
        tempItemsWeapons.Clear();
        tempItemsArmor.Clear();
        tempItemsHelmet.Clear();
        tempItemsUsables.Clear();
        tempItemsTrash.Clear();
        itemsFirstIndex = 0;

        // The type checks run in order, so an item matching several of them lands in the first
        // matching list, and items matching none are left out.
        foreach (SO_Item item in (tempCreature as Mob).dropItems)
        {
            if (item is SO_ItemWeapon)
                tempItemsWeapons.Add(item);
            else if (item is SO_ItemBody)
                tempItemsArmor.Add(item);
            else if (item is SO_ItemHead)
                tempItemsHelmet.Add(item);
            else if (item is SO_ItemUsable)
                tempItemsUsables.Add(item);
            else if (item is SO_ItemTrash)
                tempItemsTrash.Add(item);
        }

        foreach (SO_Item item in (tempCreature as Mob).dropTrash)
        {
            if (item is SO_ItemWeapon)
                tempItemsWeapons.Add(item);
            else if (item is SO_ItemBody)
                tempItemsArmor.Add(item);
            else if (item is SO_ItemHead)
                tempItemsHelmet.Add(item);
            else if (item is SO_ItemUsable)
                tempItemsUsables.Add(item);
            else if (item is SO_ItemTrash)
                tempItemsTrash.Add(item);
        }

        if(tempItemsWeapons.Count > 0)
        {
            itemTabsButtons[0].gameObject.SetActive(true);
            itemTabsButtons[0].GetComponent<RectTransform>().sizeDelta = new Vector2(68, 68);
            // Sorts by Price, then Distinct drops repeated entries, keeping the first occurrence,
            // so the price order holds.
            tempItemsWeapons = tempItemsWeapons.OrderBy(i => i.Price).Distinct().ToList();
        }
        else
            itemTabsButtons[0].gameObject.SetActive(false);


        if (tempItemsArmor.Count > 0)
        {
            itemTabsButtons[1].gameObject.SetActive(true);
            itemTabsButtons[1].GetComponent<RectTransform>().sizeDelta = new Vector2(68, 68);
            tempItemsArmor = tempItemsArmor.OrderBy(i => i.Price).Distinct().ToList();
        }
        else
            itemTabsButtons[1].gameObject.SetActive(false);

        if (tempItemsHelmet.Count > 0)
        {
            itemTabsButtons[2].gameObject.SetActive(true);
            itemTabsButtons[2].GetComponent<RectTransform>().sizeDelta = new Vector2(68, 68);
            tempItemsHelmet = tempItemsHelmet.OrderBy(i => i.Price).Distinct().ToList();
        }
        else
            itemTabsButtons[2].gameObject.SetActive(false);

        if (tempItemsUsables.Count > 0)
        {
            itemTabsButtons[3].gameObject.SetActive(true);
            itemTabsButtons[3].GetComponent<RectTransform>().sizeDelta = new Vector2(68, 68);
            tempItemsUsables = tempItemsUsables.OrderBy(i => i.Price).Distinct().ToList();
        }
        else
            itemTabsButtons[3].gameObject.SetActive(false);

        if (tempItemsTrash.Count > 0)
        {
            itemTabsButtons[4].gameObject.SetActive(true);
            itemTabsButtons[4].GetComponent<RectTransform>().sizeDelta = new Vector2(68, 68);
            tempItemsTrash = tempItemsTrash.OrderBy(i => i.Price).Distinct().ToList();
        }
        else
            itemTabsButtons[4].gameObject.SetActive(false);

        // Picks the first non-empty category in tab order; when every list is empty it falls back
        // to 0, the weapons tab, which then shows no rows.
        if (tempItemsWeapons.Count == 0)
        {
            if (tempItemsArmor.Count == 0)
            {
                if (tempItemsHelmet.Count == 0)
                {
                    if (tempItemsUsables.Count == 0)
                    {
                        if (tempItemsTrash.Count == 0)
                            itemsFirstIndex = 0;
                        else
                            itemsFirstIndex = 4;
                    }
                    else
                        itemsFirstIndex = 3;
                }
                else
                    itemsFirstIndex = 2;
            }
            else
                itemsFirstIndex = 1;
        }
    }
    

    /// <summary>
    /// Shows one item category: five buttons are expected, each highlighting the Image on its first
    /// child, and the content root is refilled with one drop row per item.
    /// </summary>
    public void SelectItemTab(int index)
    {
        itemTab = (ItemTabs)index;

        for (int i = 0; i < 5; i++)
            itemTabsButtons[i].transform.GetChild(0).GetComponent<Image>().color = (i == index) ? Color.white : Color.grey;

        if (tabsContantRoot.childCount > 0)
        {
            for (int i = tabsContantRoot.childCount - 1; i >= 0; i--)
            {
                Destroy(tabsContantRoot.GetChild(i).gameObject);
            }
        }

        // The rank 3 lock is checked again here because this method can also be called directly
        // from the item tab buttons.
        if (ignoreLevelsDEBUG || (tempCreature as Mob).Rank >= 3)
        {
            //Rank3
            switch (itemTab)
            {
                case ItemTabs.weapons:
                    foreach (var item in tempItemsWeapons)
                        Instantiate(tabsPrefab_drop, tabsContantRoot).GetComponent<ItemShortDataUI>().Initialize(item);
                    break;

                case ItemTabs.armor:
                    foreach (var item in tempItemsArmor)
                        Instantiate(tabsPrefab_drop, tabsContantRoot).GetComponent<ItemShortDataUI>().Initialize(item);
                    break;

                case ItemTabs.helmets:
                    foreach (var item in tempItemsHelmet)
                        Instantiate(tabsPrefab_drop, tabsContantRoot).GetComponent<ItemShortDataUI>().Initialize(item);
                    break;

                case ItemTabs.usables:
                    foreach (var item in tempItemsUsables)
                        Instantiate(tabsPrefab_drop, tabsContantRoot).GetComponent<ItemShortDataUI>().Initialize(item);
                    break;

                case ItemTabs.trash:
                    foreach (var item in tempItemsTrash)
                        Instantiate(tabsPrefab_drop, tabsContantRoot).GetComponent<ItemShortDataUI>().Initialize(item);
                    break;
            }
        }
        else
        {
            tabsContantRoot.GetComponent<VerticalLayoutGroup>().childControlHeight = true;
            Instantiate(tabsPrefab_descr, tabsContantRoot).GetComponent<Text>().text = "<Color=red>" + LocalizationManager.GetTranslation("Global/Words/Requires") + " 3" + LocalizationManager.GetTranslation("Global/Words/rdRank") + "</color>";
        }
    }

}
