// Builder pieces for stats, skills, pets and mercenaries: the stats sheet, companion HUD, hiring screen, class choice, SkillsDB and the pets.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the stats, skill, pet and mercenary pieces. The pet, mercenary and companion-row prefabs
/// are cached in static fields, so they are built once and reused in later scenes.
/// </summary>
public static class StatsKit
{
    /// <summary>
    /// Null means the prefab has not been built yet; each one is filled on first use.
    /// </summary>
    static GameObject[] pets;
    static GameObject mercenary, petRow;

    /// <summary>Registers SkillsDB and the pet prefabs (by name, as PetsDB spawns them); safe to call again.</summary>
    public static void Register()
    {
        // An existing SkillsDB entry turns repeat calls into no-ops.
        if (Resources.Load("SkillsDB") != null)
            return;
        // Skill names come from the save asset, so "Save" must already be registered.
        SavingData save = (SavingData)Resources.Load("Save");
        Resources.Register("SkillsDB", Make.Prefab("SkillsDB", g =>
        {
            SkillsDataBase db = g.AddComponent<SkillsDataBase>();
            // Six class arrays, in the order the cast (CharacterClasses)c maps them. Each array
            // must already exist with room for nine skills.
            SO_Skill[][] lists = { db.WarriorSkills, db.ArcherSkills, db.WizardSkills, db.HunterSkills, db.BerserkerSkills, db.NecromancerSkills };
            for (int c = 0; c < 6; c++)
                for (int i = 0; i < 9; i++)
                {
                    SO_Skill s = ScriptableObject.CreateInstance<SO_Skill>();
                    // Index c * 9 + i walks heroes nine at a time; for example, c = 2, i = 4 reads
                    // heroes[22]. Substring(6) drops the first six characters, so each entry needs
                    // at least six.
                    s.name = s.nameID = save.heroes[c * 9 + i].Substring(6);
                    s.defaultClass = (CharacterClasses)c;
                    // i % 3 gives 0, 1, 2, 0, 1, 2, 0, 1, 2, so indices 0, 3 and 6 are the three
                    // default skills of each class.
                    s.enumIndex = i % 3;
                    s._default = i % 3 == 0;
                    s.icon = Make.Sprite(s.nameID);
                    // Every skill gets one upgrade: 10 per level on "dmg", as a percent.
                    s.upgrades = new List<UpgradeClass> { new UpgradeClass { valuePerLvl = 10f, percents = true, id = "dmg" } };
                    lists[c][i] = s;
                }
        }));
    }

    /// <summary>The pets of PetsDB in PetsDB.Pets order (dog, lynx, golem).</summary>
    public static GameObject[] Pets
    {
        get
        {
            if (pets == null)
            {
                // Dog has 20 hp, 2 damage and no armor; lynx has 16, 3 and 0; golem has 40, 2 and
                // 20. Each one is registered under its prefab name.
                pets = new[] { Creature("dog", 20f, 2f, 0), Creature("lynx", 16f, 3f, 0), Creature("golem", 40f, 2f, 20) };
                foreach (GameObject pet in pets)
                    Resources.Register(pet.name, pet);
            }
            return pets;
        }
    }

    /// <summary>The stats and skills pieces of a gameplay scene: the stats sheet tab, the companion HUD, the hiring screen.</summary>
    public static void Gameplay(GameManager gm, Transform ui)
    {
        // Register runs first, so SkillsDB exists before the sheet is built.
        Register();
        // Index 1 of inventoryScreens is the tab the stats sheet goes into.
        Sheet(gm.Inventory.GetComponent<InventoryTabs>().inventoryScreens[1].transform, gm.Inventory.EffectGO);

        // Made inactive and switched on only after PetUI_prefab is set, so its Awake and OnEnable
        // run with the prefab in place.
        PetUI_container companions = Make.Go<PetUI_container>("Companions", ui, false);
        companions.container = Make.Go("CompanionsList", companions.transform).transform;
        if (petRow == null)
            petRow = Make.Prefab("CompanionRow", p =>
            {
                PetUI_stats row = p.AddComponent<PetUI_stats>();
                row.background = p.AddComponent<Image>();
                row.icon = Make.Image("Icon", p.transform);
                row.hp_bar = Make.Image("HpBar", p.transform);
                row.mp_bar = Make.Image("MpBar", p.transform);
                row.lvl = Make.Text("Level", p.transform);
                // holding the row turns the camera to the companion (the row the event reaches, not this prefab)
                EventTrigger.Entry down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
                down.callback.AddListener(d => ((PointerEventData)d).pointerPress.GetComponent<PetUI_stats>().OnPressed());
                EventTrigger.Entry up = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
                up.callback.AddListener(d => ((PointerEventData)d).pointerPress.GetComponent<PetUI_stats>().OnEndPressed());
                p.AddComponent<EventTrigger>().triggers.AddRange(new[] { down, up });
            });
        companions.PetUI_prefab = petRow;
        companions.gameObject.SetActive(true);

        // The hiring screen starts hidden; HireClose hides it again, and gm.Hiring keeps the
        // reference.
        HiringController hiring = Make.Go<HiringController>("HiringScreen", ui, false);
        hiring.Title = Make.Text("HiringTitle", hiring.transform);
        hiring.Stats = Make.Text("HiringStats", hiring.transform);
        hiring.Price = Make.Text("HiringPrice", hiring.transform);
        hiring.Icon = Make.Image("HiringIcon", hiring.transform);
        Make.Button("HireButton", hiring.transform, hiring.Hire, "HIRE");
        Make.Button("HireClose", hiring.transform, () => hiring.gameObject.SetActive(false), "X");
        gm.Hiring = hiring;
    }

    /// <summary>What a hand-made scene adds: the tutorial's class choice (with the player prefabs it spawns from), the shop's mercenary.</summary>
    public static void Arena(string scene)
    {
        if (scene == "_shop")
            Object.Instantiate(Mercenary, new Vector3(0, 3), Quaternion.identity).name = "Mercenary";
        // From here on, only the light tutorial gets the class choice.
        if (scene != "_tutorial_light")
            return;
        // The class choice goes under the first Canvas found in the scene.
        Transform ui = Object.FindObjectOfType<Canvas>().transform;
        PassiveSkillsUI choice = Make.Go<Animator>("ClassChoice", ui).gameObject.AddComponent<PassiveSkillsUI>();
        choice.group = Make.Go<HorizontalLayoutGroup>("ClassCards", choice.transform);
        string[] names = { "Warrior", "Wizard", "Archer" };
        choice.Content = new GameObject[3];
        choice.SkillsTitles = new Text[3];
        choice.SkillsIcons = new Image[3];
        choice.SkillsDescription = new Text[3];
        // Three cards in names order, each button capturing its own index. The first card's button
        // becomes DefaultSelection.
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            GameObject card = Make.Go<RectTransform>("ClassCard" + i, choice.group.transform).gameObject;
            choice.Content[i] = card;
            choice.SkillsTitles[i] = Make.Text("Title", card.transform, names[i]);
            choice.SkillsIcons[i] = Make.Image("Icon", card.transform);
            choice.SkillsDescription[i] = Make.Text("Description", card.transform);
            Button b = Make.Button("ClassChoice_" + i, card.transform, () => choice.SelectStartClass(index), names[i]);
            if (i == 0)
                choice.DefaultSelection = b;
        }
    }

    /// <summary>A mercenary (MercenaryController): a human fighter that stays or leaves by its rule and is hired at its use spot.</summary>
    public static GameObject Mercenary
    {
        get
        {
            if (mercenary == null)
                mercenary = Creature("mercenary", 30f, 3f, 5, m =>
                {
                    m.faction = c.Factions.Human;
                    m.mobPrice = 250;
                    m.gameObject.AddComponent<SavingObject>().path = "Mercenary";
                    m.gameObject.AddComponent<MercenaryController>();
                    GameObject use = Make.Go("HireSpot", m.transform);
                    use.AddComponent<UsableObject>();
                    CircleCollider2D trigger = use.AddComponent<CircleCollider2D>();
                    trigger.isTrigger = true;
                    // The use spot is a trigger circle with radius 0.8 on a child object.
                    trigger.radius = 0.8f;
                    use.AddComponent<UO_Hiring>().Title_EN = "Hire";
                });
            return mercenary;
        }
    }

    // the stats sheet (CharacterStatsManager) in the inventory's stats tab, its serialized fields set as the saved scene holds them
    static void Sheet(Transform tab, GameObject effectPrefab)
    {
        // The sheet stays inactive until its private fields are all set at the end, so
        // CharacterStatsManager wakes with them in place.
        GameObject go = Make.Go("StatsSheet", tab, false);
        CharacterStatsManager csm = go.AddComponent<CharacterStatsManager>();
        Set(csm, "classIcon", Make.Image("StatsClassIcon", go.transform));
        // Eleven texts fill the matching txt_ fields; for example, "hpValue" goes to txt_hpValue.
        foreach (string f in new[] { "ClassTitle", "PointsValue", "lvlValue", "hpValue", "mpValue", "damageValue", "defenceValue", "resPoisonValue", "resPertValue", "speedMove", "speedAttack" })
            Set(csm, "txt_" + f, Make.Text("Stats_" + f, go.transform));
        ((Text)Field(csm, "txt_PointsValue")).gameObject.AddComponent<Animator>();
        Set(csm, "EffectPrefab", effectPrefab);
        Set(csm, "effectsContainer", Make.Go("StatsEffects", go.transform).transform);
        string[] atts = { "End", "Str", "Agl", "Int" };
        // Four attribute rows. For example, i = 1 fills stats_StrText, stats_StrValue,
        // stats_StrPrice and stats_StrButton, and its button calls UpgradeAttribute(1).
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            Transform row = Make.Go<Slider>("Stats" + atts[i], go.transform).transform;
            Set(csm, "stats_" + atts[i] + "Text", Make.Text("Title", row));
            Set(csm, "stats_" + atts[i] + "Value", Make.Text("Value", row));
            Set(csm, "stats_" + atts[i] + "Price", Make.Text("Price", row));
            Set(csm, "stats_" + atts[i] + "Button", PlusButton("Stats" + atts[i] + "Upgrade", row, () => csm.UpgradeAttribute(index)));
        }
        Set(csm, "ButtonApply", Make.Button("StatsApply", go.transform, csm.ApplyUpgrades, "APPLY").gameObject);
        Set(csm, "ButtonReset", Make.Button("StatsReset", go.transform, csm.ResetUpgrades, "RESET").gameObject);
        Help help = Make.Go<Help>("StatsHelp", go.transform);
        help.TextBox = CampKit.Panel("HelpBox", help.transform, false);
        help.helpText = Make.Text("HelpText", help.TextBox.transform);
        Set(csm, "help", help);
        // Numbered 1 to 3 to match the fields skill_1 to skill_3.
        for (int i = 1; i <= 3; i++)
        {
            SkillContainer s = Make.Go<SkillContainer>("StatsSkill" + i, go.transform);
            s.IconBG = Make.Image("IconBG", s.transform);
            s.Icon = Make.Image("Icon", s.transform);
            s.Title = Make.Text("Title", s.transform);
            s.Description = Make.Text("Description", s.transform);
            s.Price = Make.Text("Price", s.transform);
            s.Upgrade = PlusButton("SkillUpgrade" + i, s.transform, () => s.SetCSM(csm));
            // UpgradeSkill is added after the SetCSM click action, so a click hands the sheet to
            // the skill before upgrading it.
            s.Upgrade.onClick.AddListener(s.UpgradeSkill);
            s.HelpButton = Make.Button("SkillHelp" + i, s.transform, s.ShowHelp, "?");
            s.help = help;
            Set(csm, "skill_" + i, s);
        }
        // The End attribute button, read back from its field, is the default selection.
        Set(csm, "defSelected", ((Button)Field(csm, "stats_EndButton")).gameObject);
        go.SetActive(true);
    }

    // an upgrade button: child 0 its background, child 1 the "+" text the scripts write
    static Button PlusButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        Button b = Make.Button(name, parent, onClick);
        Make.Image("Bg", b.transform);
        Make.Text("Plus", Make.Go("Info", b.transform).transform);
        return b;
    }

    static GameObject Creature(string id, float hp, float damage, int armor, System.Action<Mob> fill = null)
    {
        return Make.Prefab(id, p =>
        {
            // The layer depends only on the id: "mercenary" goes on Mobs, everything else on Pets.
            p.layer = id == "mercenary" ? Layers.Mobs : Layers.Pets;
            Make.Go<SpriteRenderer>("Sprite", p.transform);
            // Zero gravity keeps the body from falling.
            p.AddComponent<Rigidbody2D>().gravityScale = 0f;
            p.AddComponent<CircleCollider2D>().radius = 0.2f;
            Animator anim = p.AddComponent<Animator>();
            anim.runtimeAnimatorController = new RuntimeAnimatorController { name = "Mob_" + id };
            Floors.Fighter(anim);
            Mob mob = Kit.Serialized(p.AddComponent<Mob>());
            mob.creatureID = id;
            mob.faction = c.Factions.Pet;
            mob.icon = Make.Sprite("icon_" + id);
            // The creature's hp is the first argument to SetBaseStats; the second is fixed at 10
            // for every creature built here.
            mob.SetBaseStats(hp, 10f);
            mob.attackDamage = damage;
            mob.attackCD = 1f;
            mob.Armor = armor;
            AIController ai = Kit.Serialized(p.AddComponent<AI_Pet>());
            // The AI targets the Mobs layer and treats Walls and Obstacles as blocking; both
            // values are layer bitmasks.
            ai.targets = 1 << Layers.Mobs;
            ai.obstaclesLayer = (1 << Layers.Walls) | (1 << Layers.Obstacles);
            ai.speed_move = 4f;
            ai.behaviorsList = new List<AIController.BEHAVIORS> { AIController.BEHAVIORS.COMBAT_MELEE };
            // Runs after all the defaults, so its settings override them.
            if (fill != null)
                fill(mob);
        });
    }

    static object Field(object target, string name)
    {
        // Unlike OnlineKit's Set, these two helpers find public and non-public instance fields. An
        // unknown name makes GetField return null, and the call then throws.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    static void Set(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
