// The gameplay kit every playable scene holds: the GameManager root with its HUD and screens, the camera, and the six player prefabs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class Kit
{
    /// <summary>
    /// Cache of the six player prefabs. It is filled on the first read of Characters and reused on
    /// every later read.
    /// </summary>
    static GameObject[] characters;
    /// <summary>
    /// Prefabs shared across calls. Each is built the first time it is needed, and every later
    /// Gameplay scene or player prefab reuses the same object.
    /// </summary>
    static GameObject popup, effectIcon, cursor, blood;
    static Material fog;

    /// <summary>The player prefabs in class order (warrior, archer, wizard, hunter, berserker, necromancer).</summary>
    public static GameObject[] Characters
    {
        get
        {
            // The array is built only once. Indices 0 to 5 are cast to CharacterClasses, so the
            // six classes must be the enum values 0 through 5, in the same order as ClassNames,
            // which PlayerPrefab indexes with that number.
            if (characters == null)
            {
                characters = new GameObject[6];
                for (int i = 0; i < 6; i++)
                    characters[i] = PlayerPrefab((CharacterClasses)i);
            }
            return characters;
        }
    }

    /// <summary>The fog of war material: each player's FogOfWarPlayer writes its position into it; the minimap's fog (UI_RightTopBar.FOW_go) shows it.</summary>
    public static Material Fog
    {
        // The material is created on the first read from the shader found by name and then kept in
        // fog. Every player's reveal mesh is then given this one shared material.
        get { return fog = fog ?? new Material(Shader.Find("FogOfWar")); }
    }

    /// <summary>The popup text prefab (Resources "Prefabs/UIs/_PopupDamage").</summary>
    public static GameObject Popup
    {
        get
        {
            // Built on first use. The lambda adds a child named Text to the prefab root, and the
            // prefab is then reused by every PopupTextManager.
            if (popup == null)
                popup = Make.Prefab("_PopupDamage", p => Make.Text("Text", p.transform));
            return popup;
        }
    }

    /// <summary>The GameManager root of a gameplay scene (tag GameController) with HUD, screens, camera and input.</summary>
    public static GameManager Gameplay(Transform root = null)
    {
        // Later steps read what earlier ones made: the target button needs gm.PIM from Hud, the
        // journal looks up the HUD and the inventory's quest tab by name, and the pause screen's
        // Settings button uses the settings object made with the camera.
        GameObject go = Make.Go("GameManager", root);
        go.tag = "GameController";
        go.AddComponent<WorldGrid>();
        go.AddComponent<KeyBinding>();
        Canvas canvas = Make.Go<Canvas>("Canvas", go.transform);
        Transform ui = canvas.transform;
        GameManager gm = go.AddComponent<GameManager>();
        // A component added at runtime has null arrays and lists where a saved one would have
        // empty ones. Serialized gives them empty values before anything reads them.
        Serialized(go.AddComponent<SpriteOverrideManager>());

        // camera
        GameObject camGo = Make.Go("Main Camera", root);
        camGo.tag = "MainCamera";
        Camera cam = camGo.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 4f;
        CameraController cc = camGo.AddComponent<CameraController>();
        cc.cam = cam;
        cc.brigtness = camGo.AddComponent<BloomOptimized>();
        cc.blur = camGo.AddComponent<BlurOptimized>();
        camGo.AddComponent<ContrastStretch>();
        // The menu camera prefab is copied in and named CAMERA only when no MusicController
        // instance exists, so a second copy is not added.
        if (!MusicController.Instance)
            UnityEngine.Object.Instantiate(MenuKit.Camera).name = "CAMERA";
        MenuKit.Fading(root);
        SettingsManager settings = MenuKit.Settings(ui);
        // This lambda captures the same settings object that the pause screen's Settings button
        // later opens, so Close hides what that button shows.
        Make.Button("SettingsClose", settings.transform, () => settings.ShowSettings(false), "CLOSE");
        Make.Go<EventSystem>("EventSystem", root);
        UsableKit.Ui(gm, ui);

        // HUD
        gm.PIM = Hud(go, ui);
        gm.QM = Make.Go<QuestManager>("QuestManager", go.transform);
        Make.Go<RightPanel>("RightPanel", ui).gameObject.AddComponent<Image>();
        gm.MessagePanel = Make.Go("MessagePanel", ui, false);
        gm.MessageText = Make.Text("MessageText", gm.MessagePanel.transform);
        // The Use, Heal and Portal buttons get no click action here. Heal and Portal start hidden.
        gm.UseButton = Make.Button("UseButton", ui, null, "Use");
        gm.HealButton = Make.Button("HealButton", ui, null, "Heal").gameObject;
        gm.HealButton.SetActive(false);
        gm.PortalButton = Make.Button("PortalButton", ui, null, "Portal").gameObject;
        gm.PortalButton.SetActive(false);
        gm.GoldAndGemsPanel = Make.Go("GoldAndGems", ui, false);
        gm.GoldText = Make.Text("GoldText", gm.GoldAndGemsPanel.transform);
        gm.GemsText = Make.Text("GemsText", gm.GoldAndGemsPanel.transform);
        gm.BlackScreen = Make.Go("BlackScreen", ui, false);
        gm.FPSText = Make.Text("FPSText", ui);
        gm.InvNewIcon = Make.Go("InvNewIcon", ui, false);
        // Binding the method group to gm.PIM.UpdateTarget reads gm.PIM at this point, so the Hud
        // call above must come first.
        gm.sensChangeTargetButton = Make.Button("ChangeTargetButton", ui, gm.PIM.UpdateTarget).gameObject;
        // Index 0 holds the PC tips, which start active. Index 1 holds the gamepad tips, which
        // also get MovementArrows. Indices 2 and 3 are the two touch layouts, which start
        // inactive.
        gm.inputGO = new[] { Make.Go("TipsPC", ui), Make.Go("TipsGamepad", ui, false), Make.Go("TouchUI", ui, false), Make.Go("TouchUIMin", ui, false) };
        gm.inputGO[1].AddComponent<MovementArrows>();
        ControlTips tips = Make.Go<ControlTips>("ControlTips", ui);
        tips.tipsPC = new[] { Make.Text("TipPC_Attack", tips.transform, "LMB: attack").gameObject, Make.Text("TipPC_Use", tips.transform, "E: use").gameObject };
        tips.tipsGamepad = new[] { Make.Text("TipPad_Attack", tips.transform, "X: attack").gameObject, Make.Text("TipPad_Use", tips.transform, "A: use").gameObject };
        // The blood prefab is built once and shared. Each Gameplay call makes its own BloodManager
        // that points at it.
        if (blood == null)
            blood = Make.Prefab("Blood", p =>
            {
                p.AddComponent<SpriteRenderer>();
                p.AddComponent<RandomSprite>();
                p.AddComponent<BoltEntity>().gameObject.AddComponent<BloodPhotonController>();
            });
        // The object is created inactive, given its prefab, and only then activated by name on the
        // next line. Because of this order, the BloodManager's Awake and OnEnable run with
        // bloodPrefab already set.
        Make.Go("Blood", go.transform, false).AddComponent<BloodManager>().bloodPrefab = blood;
        go.transform.Find("Blood").gameObject.SetActive(true);

        // screens
        gm.Inventory = InventoryScreen.Build(ui);
        // The journal goes under the HUD that Hud created and is tied to the inventory's
        // InvScreen_Quests tab. Both lookups are by name, so the objects must exist with exactly
        // these names by this point.
        WorldKit.Journal(gm, ui.Find("HUD"), gm.Inventory.transform.Find("InvScreen_Quests"));
        gm.PauseScreen = Make.Go("PauseScreen", ui, false);
        Make.Button("ResumeButton", gm.PauseScreen.transform, () => gm.ShowPauseMenu(false), "Resume");
        Make.Button("SettingsButton", gm.PauseScreen.transform, () => settings.ShowSettings(true), "Settings");
        gm.DeathScreen = Make.Go("DeathScreen", ui, false);
        Make.Text("DeathText", gm.DeathScreen.transform, "YOU DIED");

        // This follows the same inactive-then-activate order as Blood: the prefab and canvas are
        // assigned before the PopupTextManager wakes.
        PopupTextManager popups = Make.Go<PopupTextManager>("PopupTextManager", ui, false);
        popups.popupPrefab = Popup;
        popups.canvas = ui;
        popups.gameObject.SetActive(true);
        // These two kits run last, after the HUD, screens and gm fields they may use are already
        // in place.
        InterfaceKit.Hud(go.transform, ui);
        StatsKit.Gameplay(gm, ui);
        return gm;
    }

    /// <summary>
    /// Builds the HUD under the canvas and adds PlayerInputManager to the GameManager object, not
    /// to the HUD. It then wires each bar, text, icon and slot into the manager's fields and
    /// returns the manager for gm.PIM.
    /// </summary>
    static PlayerInputManager Hud(GameObject go, Transform ui)
    {
        Transform hud = Make.Go("HUD", ui).transform;
        Image redScreen = Make.Image("RedScreen", hud);
        PlayerInputManager pim = go.AddComponent<PlayerInputManager>();
        pim.RedScreen = redScreen;
        // HP and ST are built the same way: a container holding the current bar, an Old bar, an
        // Ind image and a text.
        Transform hp = Make.Go<RectTransform>("HP", hud).transform;
        pim.HP_bar = Make.Image("HP_bar", hp);
        pim.HP_barOld = Make.Image("HP_barOld", hp);
        pim.HP_barInd = Make.Image("HP_barInd", hp);
        pim.HP_barInd.gameObject.AddComponent<RectTransform>();
        pim.HP_text = Make.Text("HP_text", hp);
        Transform st = Make.Go<RectTransform>("ST", hud).transform;
        pim.ST_bar = Make.Image("ST_bar", st);
        pim.ST_barOld = Make.Image("ST_barOld", st);
        pim.ST_barInd = Make.Image("ST_barInd", st);
        pim.ST_barInd.gameObject.AddComponent<RectTransform>();
        pim.ST_text = Make.Text("ST_text", st);
        pim.XP_bar = Make.Image("XP_bar", hud);
        pim.XP_text = Make.Text("XP_text", hud);
        pim.LVL_text = Make.Text("LVL_text", hud);
        pim.PoisonBar = Make.Go<Slider>("PoisonBar", hud, false);
        pim.PertificationBar = Make.Go<Slider>("PertificationBar", hud, false);
        pim.itemTitleText = Make.Text("ItemTitle", hud);
        pim.pointBg = Make.Image("PointBg", hud);
        Transform mob = Make.Go("MobPanel", hud, false).transform;
        pim.mobStatsText = Make.Text("MobStats", mob);
        pim.mobNameColor = new[] { Color.white, Color.green, Color.yellow, Color.red }; // by MobPriority: normal, upper, elite, hero
        pim.mobClassText = Make.Text("MobClass", mob);
        pim.mobHp1 = Make.Image("MobHp1", mob);
        pim.mobHp2 = Make.Image("MobHp2", mob);
        pim.mobHp1_old = Make.Image("MobHp1_old", mob);
        pim.mobHp2_old = Make.Image("MobHp2_old", mob);
        Transform boss = Make.Go("BossPanel", hud, false).transform;
        pim.bossHp1 = Make.Image("BossHp1", boss);
        pim.bossHp2 = Make.Image("BossHp2", boss);
        pim.bossNameText = Make.Text("BossName", boss);
        // Each attack image is an outer frame with a child named Icon. The field receives the
        // inner Icon, not the frame.
        pim.SpeedAttack = Make.Image("Icon", Make.Image("SpeedAttack", hud).transform);
        pim.StrengthAttack = Make.Image("Icon", Make.Image("StrengthAttack", hud).transform);
        pim.SpecialAttack = Make.Image("Icon", Make.Image("SpecialAttack", hud).transform);
        pim.SpeedAttackMin = Make.Image("Icon", Make.Image("SpeedAttackMin", hud).transform);
        pim.StrengthAttackMin = Make.Image("Icon", Make.Image("StrengthAttackMin", hud).transform);
        pim.SpecialAttackMin = Make.Image("Icon", Make.Image("SpecialAttackMin", hud).transform);
        pim.JerkButton = Make.Button("JerkButton", hud, pim.Roll);
        // Six skill sets of nine sprites each, named prefix + "Skill" + index. For example, "war"
        // gives warSkill0 through warSkill8.
        pim.warriorSkills = Icons("war");
        pim.archerSkills = Icons("arch");
        pim.wizardSkills = Icons("wiz");
        pim.hunterSkills = Icons("hunt");
        pim.bersSkills = Icons("bers");
        pim.necrSkills = Icons("necr");
        pim.usSlots = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            // The loop variable is copied so each lambda captures its own value. Without the copy,
            // every lambda would share i, which ends at 5. With it, slot 2 calls UseSlotButton(2).
            int index = i;
            Button slot = Make.Button("UsableSlot" + i, hud, () => pim.UseSlotButton(index));
            // The key label is one-based: slot 0 shows "1" and slot 4 shows "5".
            Make.Text("Key", slot.transform, (i + 1).ToString());
            Make.Image("Icon", slot.transform);
            Make.Text("Count", slot.transform);
            Make.Image("Selected", slot.transform);
            pim.usSlots[i] = slot;
        }
        pim.buffsParent = Make.Go("Buffs", hud).transform;
        // The EffectIcon prefab is built once. Its Icon image and Time text are wired into
        // EffectIcon, and pim.Buff receives the shared prefab.
        if (effectIcon == null)
            effectIcon = Make.Prefab("EffectIcon", p =>
            {
                EffectIcon icon = p.AddComponent<EffectIcon>();
                icon.icon = Make.Image("Icon", p.transform);
                icon.CD = Make.Text("Time", p.transform);
            });
        pim.Buff = effectIcon;
        return pim;
    }

    /// <summary>Gives the component's null array and list fields empty values, as Unity's serializer does for a saved object.</summary>
    public static T Serialized<T>(T component) where T : Component
    {
        // Walks every public and private instance field of the component's runtime type. Fields
        // that already have a value are skipped, and so is any private field without
        // SerializeField.
        foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            // For example, a null public int[] becomes int[0], while a private List<string>
            // without SerializeField stays null.
            if (f.GetValue(component) != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
                continue;
            // Arrays get a zero-length array of their element type, and List<T> gets a new empty
            // list. Null fields of any other type stay null.
            if (f.FieldType.IsArray)
                f.SetValue(component, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                f.SetValue(component, Activator.CreateInstance(f.FieldType));
        }
        // The same component is returned, so a call can wrap AddComponent inline.
        return component;
    }

    /// <summary>
    /// Returns nine sprites, with indices 0 to 8 following the names prefix + "Skill" + index.
    /// </summary>
    static Sprite[] Icons(string prefix)
    {
        Sprite[] icons = new Sprite[9];
        for (int i = 0; i < 9; i++)
            icons[i] = Make.Sprite(prefix + "Skill" + i);
        return icons;
    }

    /// <summary>
    /// Indexed by (int)CharacterClasses, so the order must match the enum. These names form the
    /// prefab name, such as Player_archer, and the creatureID.
    /// </summary>
    static readonly string[] ClassNames = { "warrior", "archer", "wizard", "hunter", "berserker", "necromancer" };

    static GameObject PlayerPrefab(CharacterClasses cls)
    {
        // A single target cursor prefab is shared by all six player prefabs.
        if (cursor == null)
            cursor = Make.Prefab("TargetCursor", p => p.AddComponent<SpriteRenderer>());
        // Each call builds a new prefab. The Characters property is what keeps one prefab per
        // class.
        return Make.Prefab("Player_" + ClassNames[(int)cls], p =>
        {
            p.tag = "Player";
            p.layer = Layers.Player;
            Make.Go<SpriteRenderer>("Hero_warrior", p.transform);
            Rigidbody2D rb = p.AddComponent<Rigidbody2D>();
            rb.gravityScale = 0f;
            p.AddComponent<CircleCollider2D>().radius = 0.2f;
            Animator anim = p.AddComponent<Animator>();
            // The controller is named from the enum name, so the wizard gets Hero_WIZARD.
            anim.runtimeAnimatorController = new RuntimeAnimatorController { name = "Hero_" + cls };
            // Each trigger maps to the state of the same name. Below, roll and rollSlow both map
            // to the roll state, and Attack, AttackStr and Attack360 share AttackEvent.
            foreach (string state in new[] { "Attack", "AttackStr", "ArchExpl", "Arch", "Attack360", "hunterSpec" })
                anim.MapTrigger(state, state);
            anim.AddStateEvent("Attack", "AttackEvent");
            anim.AddStateEvent("AttackStr", "AttackEvent");
            anim.AddStateEvent("Attack360", "AttackEvent");
            anim.AddStateEvent("Arch", "ArchEvent");
            anim.MapBool("Block", "Block");
            anim.MapTrigger("roll", "roll");
            anim.MapTrigger("rollSlow", "roll");
            anim.AddStateBehaviour("roll", ScriptableObject.CreateInstance<LockMove>());
            Character ch = p.AddComponent<Character>();
            ch.charClass = cls;
            ch.faction = c.Factions.player;
            ch.creatureID = ClassNames[(int)cls];
            // Warrior and berserker get 30 as the first base stat and the other classes get 22;
            // the second is 20 for all. Wizard and necromancer deal 3 damage and the rest deal 4,
            // so an archer ends up with 22, 20 and 4.
            ch.SetBaseStats(cls == CharacterClasses.WARRIOR || cls == CharacterClasses.BERSERKER ? 30f : 22f, 20f);
            ch.attackDamage = cls == CharacterClasses.WIZARD || cls == CharacterClasses.NECROM ? 3f : 4f;
            ch.HeadSprite = Make.Go<SpriteRenderer>("Head", p.transform);
            ch.BodySprite = Make.Go<SpriteRenderer>("Body", p.transform);
            ch.HandsSprite = Make.Go<SpriteRenderer>("Hands", p.transform);
            ch.RightHandSprite = Make.Go<SpriteRenderer>("RightHand", p.transform);
            ch.LeftHandSprite = Make.Go<SpriteRenderer>("LeftHand", p.transform);
            ch.HeadDefault = Make.Sprite("HeadDefault");
            ch.BodyDefault = Make.Sprite("BodyDefault");
            ch.HandsDefault = Make.Sprite("HandsDefault");
            ch.RightHandDefault = Make.Sprite("RightHandDefault");
            ch.LeftHandDefault = Make.Sprite("LeftHandDefault");
            // The lower-case headSprite field receives the same renderer as HeadSprite.
            ch.headSprite = ch.HeadSprite;
            Make.Go<TrailRenderer>("Trail", p.transform);
            // The shield is created inactive and kept in a local until PlayerController exists to
            // receive it.
            GameObject shield = Make.Go("WizShield", p.transform, false);
            ch._light = Make.Go<SFLight>("Light", p.transform);
            MeshRenderer fow = Make.Go<MeshRenderer>("FogOfWarReveal", p.transform);
            // Every player's reveal uses the one shared Fog material, so all players write into
            // the same fog.
            fow.sharedMaterial = Fog;
            p.AddComponent<FogOfWarPlayer>().FogOfWarRenderer = fow;
            // The shadow follows the player, offset 0.3 units below.
            FollowForObject shadow = Make.Go<SpriteRenderer>("PlayerShadow", p.transform).gameObject.AddComponent<FollowForObject>();
            shadow.target = p.transform;
            shadow.offset = new Vector3(0, -0.3f);
            p.AddComponent<BoltEntity>().gameObject.AddComponent<CharacterPhotonController>();
            // Serialized only fills fields that are still null, so everything already assigned to
            // the Character is left untouched. PlayerController is filled before its own fields
            // are set below.
            Serialized(ch);
            PlayerController pc = Serialized(p.AddComponent<PlayerController>());
            pc.wizShield = shield;
            pc.darkFlame = Make.Go("DarkFlame", p.transform, false);
            pc.BersMoveToTargetTrail = Make.Go("BersTrail", p.transform, false);
            // Each shift sets the bit for one layer index, so targets covers the mob and
            // destructible layers and obstaclesLayer covers walls and obstacles.
            pc.targets = (1 << Layers.Mobs) | (1 << Layers.Destructible);
            pc.obstaclesLayer = (1 << Layers.Walls) | (1 << Layers.Obstacles);
            pc.targetCursor = cursor;
            // Arming comes last, after the controller and animator are fully configured.
            Combat.Arm(pc, anim, cls);
        });
    }
}
