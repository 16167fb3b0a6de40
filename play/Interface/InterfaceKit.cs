// Interface pieces of the scenes: bestiary, tutorial panels and level, one-time tips, right top bar, blood, movable UI.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Com.TheFallenGames.OSA.Core;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;
using Your.Namespace.Here.UniqueStringHereToAvoidNamespaceConflicts.Lists;

/// <summary>
/// Static builder of interface objects: Register fills the shared row, minimap and blood prefabs,
/// and Bestiary, Hud and TutorialLevel call it first, Camp through Bestiary, so Details and
/// RightTopBar find those fields set; Tips needs none of them.
/// </summary>
public static class InterfaceKit
{
    /// <summary>
    /// Set on the first Register call; later calls return at once, so the prefabs are built a
    /// single time and shared by every bestiary and HUD.
    /// </summary>
    static bool registered;
    static GameObject descrRow, locationRow, upgradeRow, skillRow, dropRow, minimap, blood;

    /// <summary>Assets of the interface: the row prefabs, the minimap and the blood stain; the bestiary previews of the mobs.</summary>
    public static void Register()
    {
        if (registered)
            return;
        registered = true;
        // Only mobs with neither a hero sprite nor a preview get one, looked up as preview_ plus
        // the creatureID, so a mob with ID x gets preview_x.
        foreach (Mob mob in Resources.LoadAll<Mob>(""))
            if (mob.heroSprite == null && mob.customPreviewSprite == null)
                mob.customPreviewSprite = Make.Sprite("preview_" + mob.creatureID);
        // The five row prefabs become the bestiary details' tab templates, one per tab:
        // description, locations, upgrades, skills and drop.
        descrRow = Make.Prefab("BestiaryDescr", p => p.AddComponent<Text>());
        locationRow = Make.Prefab("BestiaryLocation", p =>
        {
            LocationDataUI l = p.AddComponent<LocationDataUI>();
            p.AddComponent<Image>();
            // The row's button calls its own LocationDataUI; the upgrade row below does the same
            // with OnPressUpgrade.
            p.AddComponent<Button>().onClick.AddListener(l.OnClick);
            l.icon = Make.Image("Icon", p.transform);
            l.title = Make.Text("Title", p.transform);
            l.floors = Make.Text("Floors", p.transform);
            l.activeMark = Make.Go("Active", p.transform);
        });
        upgradeRow = Make.Prefab("BestiaryUpgrade", p =>
        {
            UpgradeDataUI u = p.AddComponent<UpgradeDataUI>();
            p.AddComponent<Image>();
            p.AddComponent<Button>().onClick.AddListener(u.OnPressUpgrade);
            u.icon = Make.Image("Icon", p.transform);
            u.title = Make.Text("Title", p.transform);
            u.count = Make.Text("Count", p.transform);
            u.activeMark = Make.Go("Active", p.transform);
        });
        skillRow = Make.Prefab("BestiarySkill", p =>
        {
            AIBehaviorDataUI s = p.AddComponent<AIBehaviorDataUI>();
            s.icon = Make.Image("Icon", p.transform);
            s.title = Make.Text("Title", p.transform);
            s.description = Make.Text("Description", p.transform);
        });
        dropRow = Make.Prefab("BestiaryDrop", p =>
        {
            ItemShortDataUI d = p.AddComponent<ItemShortDataUI>();
            d.icon = Make.Image("Icon", p.transform);
            d.title = Make.Text("Title", p.transform);
            d.price = Make.Text("Price", p.transform);
        });
        // Handed to the right top bar as its MinimapPrefab in RightTopBar.
        minimap = Make.Prefab("Minimap", p =>
        {
            p.AddComponent<MinimapController>();
            p.AddComponent<FollowForCharacter>();
            Make.Go<Camera>("MinimapCamera", p.transform).orthographic = true;
        });
        blood = Make.Prefab("Blood", p =>
        {
            p.AddComponent<SpriteRenderer>();
            // Each stain gets one of two sprites through RandomSprite and a PoisonTrigger with
            // Combat.Poison as its attack debuff.
            p.AddComponent<RandomSprite>().sprites = new[] { Make.Sprite("blood0"), Make.Sprite("blood1") };
            // The BoltEntity's gameObject is p itself, so the blood controller goes on the prefab
            // root.
            p.AddComponent<BoltEntity>().gameObject.AddComponent<BloodPhotonController>();
            PoisonTrigger poison = Kit.Serialized(p.AddComponent<PoisonTrigger>());
            poison.AttackDebuff = Combat.Poison;
            p.AddComponent<RandomRotationOnStart>();
        });
    }

    /// <summary>The camp's interface: the bestiary behind the camp's bestiary button, and the one-time tips panel.</summary>
    public static void Camp(Transform canvas, BaseManager bm)
    {
        // The bestiary is built under the canvas, and the Image and Button go onto the camp's
        // existing bestiaryButton object.
        BestiaryUI bestiary = Bestiary(canvas);
        bm.bestiaryButton.AddComponent<Image>();
        bm.bestiaryButton.AddComponent<Button>().onClick.AddListener(bestiary.ShowBestiary);
        // The camp tips use the ID tut_camp, which both the tutorial entry and its ? button carry.
        bm.Tutor = Tips(canvas, "tut_camp");
    }

    /// <summary>The bestiary screen: creature list (OSA), details with tabs and level, locations filter, upgrades data.</summary>
    public static BestiaryUI Bestiary(Transform parent)
    {
        Register();
        BestiaryUI ui = Make.Go<BestiaryUI>("Bestiary", parent);
        // Only the normal, big and strong uppers get data; fields not set keep MobUpperData's
        // defaults, and normal sets an XP multiplier of 1 with a damage value of 0.
        ui.gameObject.AddComponent<MobUpgradesData>().upgradesDictionary = new UpgradeDictionary
        {
            { Mob.MobUppers.normal, new MobUpperData { Damage_value_mod = 0, XP_multiplier_mod = 1 } },
            { Mob.MobUppers.big, new MobUpperData { sizeMod = 1.3f, HP_multiplier_mod = 1.5f } },
            { Mob.MobUppers.strong, new MobUpperData { Damage_multiplier_mod = 1.5f } },
        };
        ui.showBG = true;
        ui.BG = Make.Image("BestiaryBG", ui.transform, false).gameObject;
        ui.UI = Make.Go("BestiaryScreen", ui.transform, false);
        Transform root = ui.UI.transform;
        Make.Button("BestiaryClose", root, ui.HideBestiary, "X");

        GameObject list = Make.Go("BestiaryList", root);
        RectTransform content = Make.Go<RectTransform>("Content", list.transform);
        RectTransform row = Make.Go<RectTransform>("BestiaryItem", list.transform);
        row.gameObject.AddComponent<Image>();
        row.gameObject.AddComponent<Button>();
        RImage("Icon", row);
        Make.Text("Title", row);
        // OSA's params live in a private field declared on the adapter's direct base class, read
        // by reflection; GetField returns null if _Params is declared further up, and SetValue
        // then throws.
        ui.OSA = list.AddComponent<BasicListAdapterBestiary>();
        ui.OSA.GetType().BaseType.GetField("_Params", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(ui.OSA, new BaseParams { Content = content, ItemPrefab = row });

        ui.Details = Details(root);

        BestiaryLocationsSelector sel = Make.Go<BestiaryLocationsSelector>("LocationsSelector", root);
        Transform panel = CampKit.Panel("LocationsPanel", sel.transform, false).transform;
        sel.OSA = ui.OSA;
        sel.locRoot = Make.Go("Locations", panel).transform;
        sel.textNeedLibrary = Make.Text("NeedLibrary", panel, "Requires Level 2 'Library' Building");
        sel.locPrefab = locationRow;
        // The selector shares the bestiary's OSA list and takes its locations from
        // Floors.MobLocations.
        sel.locations = Floors.MobLocations;
        Make.Button("ButtonLocations", root, () =>
        {
            // Initialize runs on the first press only, guarded by sel.initialized, then every
            // press shows the selector.
            if (!sel.initialized)
                sel.Initialize();
            sel.ShowLocationsSelector();
        }, "LOCATIONS");
        Make.Button("LocationsDone", panel, sel.HideLocationsSelector, "OK");
        return ui;
    }

    static BestiaryDetailsManager Details(Transform root)
    {
        // the details stay on (the list shows a creature through them); their bool "show" shows their content
        GameObject go = MenuKit.ShowPanel("BestiaryDetails", root, true, "show").gameObject;
        BestiaryDetailsManager d = go.AddComponent<BestiaryDetailsManager>();
        // All detail widgets go under the panel's first child, the content its show bool switches.
        Transform t = go.transform.GetChild(0);
        d.behDatabase = go.AddComponent<AIBehaviorDatabase>();
        d.behDatabase.behaviors.Add(AIController.BEHAVIORS.COMBAT_MELEE, Make.Sprite("beh_COMBAT_MELEE")); // what the floors' mobs do
        ((ISerializationCallbackReceiver)d.behDatabase.behaviors).OnBeforeSerialize(); // as the scene saves it: Contains reads the saved keys
        d.allLocationIcons = new LocationSpriteDictionary();
        d.mainLocationTiles = new LocationSpriteDictionary();
        d.mainLocation_default = Make.Sprite("locationDefault");
        d.img_creaturePreview = RImage("Preview", t);
        d.img_rankIcon = Make.Image("RankIcon", t);
        d.txt_title = Make.Text("Title", t);
        d.txt_score = Make.Text("Score", t);
        d.img_locationBackground = Make.Image("LocationBackground", t);
        // The five rank slots index arrays this method does not allocate, so ranksCountText,
        // ranksIconsText and ranksIcons must already hold at least five entries; likewise four for
        // the tab icons below, while the tab buttons get fresh arrays.
        for (int i = 0; i < 5; i++)
        {
            d.ranksCountText[i] = Make.Text("RankCount" + i, t);
            d.ranksIconsText[i] = Make.Image("RankIcon" + i, t);
            d.ranksIcons[i] = Make.Sprite("rank" + i);
        }
        for (int i = 0; i < 4; i++)
        {
            d.tabsIcons[i] = Make.Image("TabIcon" + i, t);
            d.tabsIconsRankRequires[i] = Make.Image("TabRankRequires" + i, t);
        }
        d.img_scoreProgress1 = Make.Image("Progress1", t);
        d.img_scoreProgress50 = Make.Image("Progress50", t);
        d.img_scoreProgress200 = Make.Image("Progress200", t);
        d.img_scoreProgress350 = Make.Image("Progress350", t);
        d.img_scoreProgress500 = Make.Image("Progress500", t);
        d.txtDet_type = Make.Text("Type", t);
        d.txtDet_xp = Make.Text("XP", t);
        d.txtDet_hp = Make.Text("HP", t);
        d.txtDet_mp = Make.Text("MP", t);
        d.txtDet_damage = Make.Text("Damage", t);
        d.txtDet_def = Make.Text("Defence", t);
        d.txtDet_pois = Make.Text("Poison", t);
        d.txtDet_pert = Make.Text("Petrification", t);
        d.txtDet_speedMove = Make.Text("SpeedMove", t);
        d.txtDet_speedAtck = Make.Text("SpeedAttack", t);
        Transform level = Make.Go("LevelPanel", t).transform;
        d.txtDet_lvlMin = Make.Text("LevelMin", level);
        d.txtDet_lvlMax = Make.Text("LevelMax", level);
        d.detLvl_slider = Make.Go<Slider>("LevelSlider", level);
        d.detLvl_slider.wholeNumbers = true;
        // The slider keeps whole levels, and both listeners drop the passed value and call the
        // details' handlers without arguments.
        d.detLvl_slider.onValueChanged.AddListener(v => d.OnChangeSliderValue());
        d.detLvl_inputField = Make.Go<InputField>("LevelInput", level);
        d.detLvl_inputField.onEndEdit.AddListener(s => d.OnChangeInputFieldValue());

        d.scrollRootRect = Make.Go<RectTransform>("TabScroll", t);
        d.tabsContantRoot = Make.Go<VerticalLayoutGroup>("TabContent", d.scrollRootRect).transform;
        d.tabTitle = Make.Text("TabTitle", t);
        d.upperCountText = Make.Text("UpperCount", t);
        string[] tabs = { "description", "locations", "upgrades", "skills", "drop" };
        d.tabsButtons = new Button[5];
        d.tabsContainers = new GameObject[0];
        // index is copied per pass so each tab button selects its own tab, 0 for description
        // through 4 for drop.
        for (int i = 0; i < 5; i++)
        {
            int index = i;
            d.tabsButtons[i] = Make.Button("Tab_" + tabs[i], t, () => d.SelectTab(index));
        }
        d.itemTabsPanel = Make.Go("ItemTabs", t);
        d.itemTabsButtons = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            int index = i;
            // Same copy for the five item tabs, which select 0 to 4.
            d.itemTabsButtons[i] = Make.Button("ItemTab" + i, d.itemTabsPanel.transform, () => d.SelectItemTab(index));
            d.itemTabsButtons[i].gameObject.AddComponent<RectTransform>();
            Make.Image("Icon", d.itemTabsButtons[i].transform);
        }
        d.tabsPrefab_descr = descrRow;
        d.tabsPrefab_location = locationRow;
        d.tabsPrefab_upgrades = upgradeRow;
        d.tabsPrefab_skills = skillRow;
        d.tabsPrefab_drop = dropRow;
        // Row colors by mob priority: white for normal, yellow for upper, red for elite.
        d.colorPriorityNormal = Color.white;
        d.colorPriorityUpper = Color.yellow;
        d.colorPriorityElite = Color.red;
        Make.Button("DetailsClose", t, d.HideBestiaryDetails, "X");
        return d;
    }

    /// <summary>One-time tips (TutorialManager): a tip button shows the tip once; taps on its text page it, the last writes its prefs key.</summary>
    public static TutorialManager Tips(Transform parent, string tutID)
    {
        // The tip is driven by an animator whose triggers keep their own names, with the Update
        // state carrying a ChangeText event.
        GameObject go = Make.Go("TutorialTip", parent);
        Animator anim = go.AddComponent<Animator>();
        anim.runtimeAnimatorController = new RuntimeAnimatorController { name = "TutorialTip" };
        foreach (string trigger in new[] { "Show", "Update", "Hide" })
            anim.MapTrigger(trigger, trigger);
        anim.AddStateEvent("Update", "ChangeText");
        // the tip stays on for its next tip: Show and Update hold its text up, Hide (leaving them) takes it down
        MenuKit.PanelState shown = ScriptableObject.CreateInstance<MenuKit.PanelState>();
        // One PanelState with content and active on is shared by both states, and infinite length
        // keeps them from ending by themselves.
        shown.content = shown.active = true;
        foreach (string state in new[] { "Show", "Update" })
        {
            anim.AddStateBehaviour(state, shown);
            anim.SetStateLength(state, float.PositiveInfinity);
        }
        TutorialManager tm = go.AddComponent<TutorialManager>();
        tm.show = true;
        // One tutorial under the given ID, two text pages long.
        tm.tuts = new[] { new Tutorial { tutID = tutID, tutTexts = new[] { "Это твой лагерь.", "Строй здания за золото." } } };
        tm.tutorialTextObj = Make.Text("TutorialTipText", go.transform);
        // The text starts hidden and is also the tap target that pages the tip.
        tm.tutorialTextObj.gameObject.SetActive(false);
        tm.tutorialTextObj.gameObject.AddComponent<Button>().onClick.AddListener(tm.TutorialTap);
        // The ? button goes under parent, not the tip, and asks for the same tutID the single
        // tutorial carries.
        Make.Button("ButtonTip", parent, () => tm.ShowTutorial(tutID), "?");
        return tm;
    }

    /// <summary>The HUD pieces of a gameplay scene: right top bar, blood pool, item tips, a button of the gamepad/PC controls (TouchUI) the player may move.</summary>
    public static void Hud(Transform gm, Transform ui)
    {
        Register();
        // Made with false, then switched on through SetActive(true) only after bloodPrefab is set;
        // the TipsManager below follows the same order.
        Make.Go<BloodManager>("BloodManager", gm, false).bloodPrefab = blood;
        gm.Find("BloodManager").gameObject.SetActive(true);
        RightTopBar(ui);
        TipsManager tips = Make.Go<TipsManager>("TipsManager", ui, false);
        tips.canvasTransform = ui;
        tips.tipPrefab = Make.Prefab("Tip", p =>
        {
            p.AddComponent<RectTransform>();
            p.AddComponent<Image>();
            Make.Go<RectTransform>("TipText", p.transform).gameObject.AddComponent<Text>();
        });
        tips.gameObject.SetActive(true);
        // ui must hold a direct child named TouchUI, as Transform.Find returns null otherwise.
        UI_move move = Make.Button("MovableButton", ui.Find("TouchUI"), null).gameObject.AddComponent<UI_move>();
        move.gameObject.AddComponent<RectTransform>();
        move.id = "butt_movable";
        // The default spot (1100, 100) lies inside the clamp box from (0, 0) to (1280, 800).
        move.defaultPosition = new Vector2(1100, 100);
        move.clampPositionMin = new Vector2(0, 0);
        move.clampPositionMax = new Vector2(1280, 800);
        move.moveUI = true;
    }

    static void RightTopBar(Transform ui)
    {
        GameObject go = Make.Go("RightTopBar", ui, false);
        UI_RightTopBar rtb = go.AddComponent<UI_RightTopBar>();
        rtb.MinimapPrefab = minimap;
        // Four tabs, 0 to 3, with disabled at 0; each button selects its own index through the
        // copied loop value, and each tab has a bar object.
        string[] names = { "disabled", "minimap", "quests", "pets" };
        rtb.buttons = new Button[4];
        rtb.bars = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            rtb.buttons[i] = Make.Button("RTB_" + names[i], go.transform, () => rtb.ChangeTab(index));
            rtb.bars[i] = Make.Go("RTB_bar_" + names[i], go.transform);
        }
        rtb.MapFullscreen = CampKit.Panel("MapFullscreen", go.transform, false);
        rtb.FOW_go = Make.Go("FogOfWar", go.transform);
        // The fog renderer uses the kit's shared Fog material, not a copy.
        rtb.FOW_go.AddComponent<MeshRenderer>().sharedMaterial = Kit.Fog;
        // Activated last, after every field of the bar is set.
        go.SetActive(true);
    }

    /// <summary>The scripted tutorial level (_tutorial_light): its manager, mentor, dummy, doors, masks and the mentor panel.</summary>
    public static void TutorialLevel(GenerationManager manager)
    {
        Register();
        manager.customCharacterPosition = new Vector2(22.5f, 15f);
        // FindObjectOfType returns one active Canvas, so with several canvases the pick is not
        // fixed.
        Transform ui = Object.FindObjectOfType<Canvas>().transform;
        Animation anim = Make.Go<Animation>("TutorialPanel", ui);
        TutorialNew panel = anim.gameObject.AddComponent<TutorialNew>();
        panel.tutorialText = Make.Text("TutorialText", panel.transform);
        panel.tutorialTextLeft = Make.Text("TutorialTextLeft", panel.transform);
        // the panel's clips: show and change hold the mentor's text (right, then left one) up, hide takes it down
        string[] clips = { panel.show, panel.change, panel.hide, panel.showLeft, panel.changeLeft, panel.hideLeft };
        // Clips 0 to 2 drive TutorialText, 3 to 5 TutorialTextLeft; i % 3 == 2 picks hide and
        // hideLeft (i 2 and 5), whose key sets m_IsActive to 0, while the other four set it to 1.
        for (int i = 0; i < clips.Length; i++)
        {
            AnimationClip clip = new AnimationClip { length = 0.5f };
            clip.SetCurve(i < 3 ? "TutorialText" : "TutorialTextLeft", typeof(GameObject), "m_IsActive", new AnimationCurve(new Keyframe(0f, i % 3 == 2 ? 0f : 1f)));
            anim.AddClip(clip, clips[i]);
        }
        panel.Hand = Make.Go<RectTransform>("Hand", panel.transform);
        panel.tutMessageText = Make.Text("TutorialMessage", panel.transform);
        panel.tutMessageText.gameObject.AddComponent<Animator>();

        GameObject level = Make.Go("TutorialLevel");
        LocationManager_TutorialLight lm = level.AddComponent<LocationManager_TutorialLight>();
        Transform t = level.transform;
        lm.messageSound = Make.Clip("message");
        GameObject[] hud = new GameObject[16];
        // names and the assignments below pair up by index, 0 Stick to 15 MentorHelpTable, so both
        // must change together.
        string[] names = { "Stick", "AtckSpd", "AtckStr", "AtckSpec", "AtckSpd2", "AtckStr2", "AtckSpec2", "StatsAndInv", "StickMask", "SkillsMask", "StatsAndInvMask", "RightUpMask", "knobMask", "RightPanelHand", "BossStats", "MentorHelpTable" };
        for (int i = 0; i < hud.Length; i++)
            hud[i] = Make.Go(names[i], ui);
        lm.Stick = hud[0]; lm.AtckSpd = hud[1]; lm.AtckStr = hud[2]; lm.AtckSpec = hud[3];
        lm.AtckSpd2 = hud[4]; lm.AtckStr2 = hud[5]; lm.AtckSpec2 = hud[6]; lm.StatsAndInv = hud[7];
        lm.StickMask = hud[8]; lm.SkillsMask = hud[9]; lm.StatsAndInvMask = hud[10]; lm.RightUpMask = hud[11];
        lm.knobMask = hud[12]; lm.RightPanelHand = hud[13]; lm.BossStats = hud[14]; lm.MentorHelpTable = hud[15];
        // The boss stats panel gets one HP image and a name text.
        lm.BossStatesHPs = new[] { Make.Image("BossHP", lm.BossStats.transform) };
        lm.BossStatesName = Make.Text("BossName", lm.BossStats.transform);
        lm.QuestText = Make.Text("QuestText", ui);
        lm.StatsHeader = Make.Go<RectTransform>("StatsHeader", ui);
        lm.DISABLE_ME = new GameObject[0];
        lm.knobObjects = new[] { Make.Go("Knob0", ui), Make.Go("Knob1", ui), Make.Go("Knob2", ui) };
        lm.Mentor = Mentor(t);
        // The dummy is put on the Mobs layer after Body, which sets no layer.
        lm.Dummy = Body<Creature>("Dummy", t, new Vector2(26f, 18f));
        lm.Dummy.gameObject.layer = Layers.Mobs;
        // Door i + 1 stands at doorAt[i]; its Opened child is made with false and Closed without,
        // and the five go to door through door5 in order.
        Vector2[] doorAt = { new Vector2(33f, 25f), new Vector2(40f, 38.65f), new Vector2(50f, 35f), new Vector2(66f, 25f), new Vector2(71f, 24f) };
        UO_Door[] doors = new UO_Door[5];
        for (int i = 0; i < 5; i++)
        {
            doors[i] = Make.Go<UO_Door>("Door" + (i + 1), t);
            doors[i].transform.position = doorAt[i];
            doors[i].Opened = Make.Go("Opened", doors[i].transform, false);
            doors[i].Closed = Make.Go("Closed", doors[i].transform);
        }
        lm.door = doors[0]; lm.door2 = doors[1]; lm.door3 = doors[2]; lm.door4 = doors[3]; lm.door5 = doors[4];
        lm.chestWithShield = Make.Go<Container>("ChestWithShield", t);
        lm.chestWithShield.EDITOR_OBJECT = true;
        lm.EnableBoss = Make.Go("EnableBoss", t);
        lm.DisableBoss = Make.Go("DisableBoss", t);
        lm.Spawners = Make.Go("Spawners", t, false);
        // The four room rats register with the GameManager as they spawn, through Rat.
        lm.Rats = new List<GameObject> { Rat(new Vector2(35f, 31f), t), Rat(new Vector2(36f, 31.5f), t) };
        lm.Rats2 = new List<GameObject> { Rat(new Vector2(45f, 37f), t), Rat(new Vector2(46f, 39f), t) };
        // The boss comes from the same mob prefab as the rats, under EnableBoss, gets pathfinding
        // through AIPath, and is not registered with AddMob here.
        lm.Boss = Object.Instantiate(Floors.Mobs[0], new Vector3(68f, 27f), Quaternion.identity, lm.EnableBoss.transform).GetComponent<Mob>();
        lm.Boss.name = "RatKing";
        lm.Boss.gameObject.AddComponent<AIPath>();
        lm.BossSquad = new List<GameObject> { lm.Boss.gameObject };
        lm.AxeItem = ItemAssets.Axe;
        // The axe drop equips its item through ITEM_EQUIP and starts inactive.
        lm.AxeDrop = Object.Instantiate(ItemAssets.DropItem, new Vector3(30f, 19f), Quaternion.identity, t);
        lm.AxeDrop.name = "AxeDrop";
        lm.AxeDrop.GetComponent<ItemDrop>().effect = ItemDrop.DropEffect.ITEM_EQUIP;
        lm.AxeDrop.GetComponent<ItemDrop>().item = lm.AxeItem;
        lm.AxeDrop.SetActive(false);
        Make.Go<SpriteRenderer>("Arrow", Make.Go<UIArrowToTarget>("ArrowToTarget", t).transform);
        // The first trigger sits on the mentor, at (30, 20) from Mentor.
        Trigger("MeetMentor", lm.Mentor.transform.position, t, lm.MentorMoveToMe);
        Trigger("RatRoom", new Vector2(34f, 27f), t, lm.TeleportMentor_1);
        Trigger("Corridor", new Vector2(55f, 30f), t, lm.YouCanRUN);
        Trigger("BeforeBattle", new Vector2(65f, 23f), t, lm.TalkWithMentorBeforeBattle);
        // GameObject.Find needs an active object named Stairs in the scene, or this line throws on
        // the null result.
        GameObject.Find("Stairs").transform.position = new Vector2(72.5f, 24.5f);
    }

    // a rat of the level's rooms, ticking with the GameManager (the boss's squad joins it only when the fight starts)
    static GameObject Rat(Vector2 position, Transform parent)
    {
        GameObject rat = Object.Instantiate(Floors.Mobs[0], position, Quaternion.identity, parent);
        rat.name = "Rat";
        // FindObjectOfType needs a GameManager in the scene; the rat joins it through AddMob with
        // false.
        Object.FindObjectOfType<GameManager>().AddMob(rat.GetComponent<AIController>(), false);
        return rat;
    }

    // a trigger zone of the level (TriggerEvent): the player walking in calls the level's method once
    static void Trigger(string name, Vector2 position, Transform parent, UnityEngine.Events.UnityAction call)
    {
        TriggerEvent zone = Make.Go<TriggerEvent>(name, parent);
        zone.transform.position = position;
        CircleCollider2D area = zone.gameObject.AddComponent<CircleCollider2D>();
        area.isTrigger = true;
        // 1.5 units, matching the mentor's talk radius.
        area.radius = 1.5f;
        zone.onEnter.AddListener(call);
    }

    static NPC Mentor(Transform parent)
    {
        // The mentor starts at (30, 20), the spot the MeetMentor trigger copies.
        NPC npc = Body<NPC>("Mentor", parent, new Vector2(30f, 20f));
        npc.creatureID = "mentor";
        npc.faction = c.Factions.Human;
        npc.Dialogue = "mentor.xml";
        // The dialogue is read from StreamingAssets/DialoguesData/mentor.xml as an XML array of
        // DialogueNode; File.OpenRead throws if the file is missing, and using closes it either
        // way.
        using (FileStream file = File.OpenRead(Application.streamingAssetsPath + "/DialoguesData/" + npc.Dialogue))
            npc.Nodes = (DialogueNode[])new XmlSerializer(typeof(DialogueNode[])).Deserialize(file);
        npc.RangeObj = Make.Go("Range", npc.transform);
        // Two triggers: the Range child's collider and a 1.5-unit circle on the mentor itself.
        npc.RangeObj.AddComponent<CircleCollider2D>().isTrigger = true;
        npc.WeaponRightHandSprite = Make.Go("Weapon", npc.transform);
        CircleCollider2D talk = npc.gameObject.AddComponent<CircleCollider2D>();
        talk.isTrigger = true;
        talk.radius = 1.5f;
        npc.gameObject.AddComponent<UsableObject>();
        npc.gameObject.AddComponent<UO_Dialogue>();
        return npc;
    }

    // a creature of the level with its body, animator and AIController
    static T Body<T>(string name, Transform parent, Vector2 position) where T : Creature
    {
        GameObject go = Make.Go(name, parent);
        go.transform.position = position;
        Make.Go<SpriteRenderer>("Hero_warrior", go.transform);
        // Zero gravity so the 2D body does not fall; the 0.2 circle is its physical size.
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().radius = 0.2f;
        go.AddComponent<Animator>();
        // Both the creature and its AIController pass through Kit.Serialized, with base stats 30
        // and 10 set in between.
        T creature = Kit.Serialized(go.AddComponent<T>());
        creature.SetBaseStats(30f, 10f);
        Kit.Serialized(go.AddComponent<AIController>());
        return creature;
    }

    static Image RImage(string name, Transform parent)
    {
        // The sprite is looked up by the image's own name, such as Preview for the details'
        // creature preview.
        Image image = Make.Go<RectTransform>(name, parent).gameObject.AddComponent<Image>();
        image.sprite = Make.Sprite(name);
        return image;
    }
}
