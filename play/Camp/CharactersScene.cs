// The scene `characters`: ChoseCharsManager's classes, skills, attributes and points, with the hub shop and pet stats beside them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class CharactersScene
{
    /// <summary>
    /// The class order used throughout this file. It indexes the class buttons, the point texts,
    /// the skill groups and the SkillsDB arrays, and it must match the nine-per-class grouping of
    /// SavingData.heroes.
    /// </summary>
    static readonly string[] classes = { "warrior", "archer", "wizard", "hunter", "berserker", "necromancer" };
    /// <summary>
    /// Substring(4) strips the "atr_" prefix, so "atr_strength" names the row Attribute_strength
    /// and the button Upgrade_strength. The full id names the title text.
    /// </summary>
    static readonly string[] attributes = { "atr_endurance", "atr_strength", "atr_agility", "atr_intelegence" };

    public static void Build()
    {
        EventSystem es = Make.Go<EventSystem>("EventSystem");
        GameObject canvas = Make.Go("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<RectTransform>();
        MenuKit.Fading(canvas.transform);
        Help help = Make.Go<Help>("Help", canvas.transform);
        help.TextBox = Make.Go("HelpBox", help.transform, false);
        help.helpText = Make.Text("HelpText", help.TextBox.transform);
        Pets(canvas.transform);
        ShopKit.Shop(canvas.transform);

        ChoseCharsManager cm = Make.Go<ChoseCharsManager>("ChoseCharsManager", canvas.transform);
        Transform top = Make.Go("TopBar", canvas.transform).transform;
        cm.CoinsText = Make.Text("CoinsText", top);
        cm.GemsText = Make.Text("GemsText", top);
        // Six building ids, one per class, in the same class order.
        cm.buildingNames = new[] { "bld_war", "bld_arch", "bld_wzrd", "bld_hunt", "bld_bers", "bld_necr" };
        cm.skillBG_def = Make.Sprite("skillBG_def");
        cm.skillBG_selected = Make.Sprite("skillBG_selected");
        cm.lockIcon = Make.Sprite("lockIcon");
        cm.defaultIcon = Make.Sprite("defaultIcon");

        Transform classList = Make.Go("Classes", canvas.transform).transform;
        Button[] classButtons = new Button[6];
        Text[] points = new Text[6];
        Skill[][] skills = new Skill[6][];
        cm.SkillsGoDb = new GameObject[6];
        // Registered by GameAssets.RegisterCamp. If it is absent, the cast yields null and the
        // access to save.heroes below throws.
        SavingData save = (SavingData)Resources.Load("Save");
        StatsKit.Register();
        // Read after StatsKit.Register. If no SkillsDB resource is found, calling GetComponent on
        // the null result throws.
        SkillsDataBase db = Resources.Load<GameObject>("SkillsDB").GetComponent<SkillsDataBase>();
        SO_Skill[][] classSkills = { db.WarriorSkills, db.ArcherSkills, db.WizardSkills, db.HunterSkills, db.BerserkerSkills, db.NecromancerSkills };
        for (int c = 0; c < 6; c++)
        {
            // A copy for each pass, so each class button passes its own index from 0 to 5.
            int index = c;
            classButtons[c] = Make.Button("Class_" + classes[c], classList, () => cm.SelectClass(index), classes[c]);
            classButtons[c].gameObject.AddComponent<Animation>();
            points[c] = Make.Text("PointsText", Make.Image("Points_" + classes[c], classButtons[c].transform).transform);
            cm.SkillsGoDb[c] = Make.Go("Skills_" + classes[c], canvas.transform);
            skills[c] = new Skill[9];
            for (int i = 0; i < 9; i++)
            {
                int s = i;
                // Only the slot number, 0 to 8, is passed; the class is not part of the call.
                Button b = Make.Button("Skill_" + classes[c] + "_" + i, cm.SkillsGoDb[c].transform, () => cm.ChoseSkillButton(s));
                b.gameObject.AddComponent<RectTransform>();
                Make.Image("Icon", b.transform);
                Make.Text("Level", b.transform);
                Skill skill = b.gameObject.AddComponent<Skill>();
                // For example, hunter has c = 3, and with i = 4 that gives entry 31,
                // "skill_huntArchMulti". Substring(6) leaves "huntArchMulti", which also names the
                // icon sprite.
                skill.nameID = save.heroes[c * 9 + i].Substring(6);
                // Slots 0, 3 and 6 are the defaults, the first slot of each group of three.
                skill._default = i % 3 == 0;
                skill.icon = Make.Sprite(skill.nameID);
                // Requires at least nine skills in each class array of SkillsDB.
                skill.upgrades = classSkills[c][i].upgrades; // as the class's skill in SkillsDB
                skills[c][i] = skill;
            }
        }
        // The arrays are spread over ChoseCharsManager's per-class fields, following the class
        // order above.
        cm.WarriorButton = classButtons[0];
        cm.ArcherButton = classButtons[1];
        cm.WizardButton = classButtons[2];
        cm.HunterButton = classButtons[3];
        cm.BerserkerButton = classButtons[4];
        cm.NecromButton = classButtons[5];
        cm.warPoints = points[0];
        cm.archPoints = points[1];
        cm.wizPoints = points[2];
        cm.huntPoints = points[3];
        cm.bersPoints = points[4];
        cm.necrPoints = points[5];
        cm.skillsWarrior = skills[0];
        cm.skillsArcher = skills[1];
        cm.skillsWizard = skills[2];
        cm.skillsHunter = skills[3];
        cm.skillsBerserker = skills[4];
        cm.skillsNecromancer = skills[5];

        cm.atr_grid = Make.Go<GridLayoutGroup>("Attributes", canvas.transform);
        cm.atr_grid.gameObject.AddComponent<RectTransform>();
        cm.atr_Titles = new Text[4];
        cm.atr_Values = new Text[4];
        cm.atr_SliderValues = new Text[4];
        cm.atr_Sliders = new Slider[4];
        cm.atr_buttons = new Button[4];
        // Four attribute rows. Each has a title, a value, a bonus text, a slider and an upgrade
        // button that passes its row index.
        for (int a = 0; a < 4; a++)
        {
            int index = a;
            Transform row = Make.Go("Attribute_" + attributes[a].Substring(4), cm.atr_grid.transform).transform;
            cm.atr_Titles[a] = Make.Text(attributes[a], row);
            cm.atr_Values[a] = Make.Text("Value", row);
            cm.atr_Values[a].gameObject.AddComponent<Animator>();
            cm.atr_SliderValues[a] = Make.Text("Bonus", row);
            cm.atr_Sliders[a] = Make.Go<Slider>("Slider", row);
            // Unity's Slider clamps its value between minValue and this maximum.
            cm.atr_Sliders[a].maxValue = 50;
            cm.atr_buttons[a] = Make.Button("Upgrade_" + attributes[a].Substring(4), row, () => cm.UpgradeAttribute(index));
            Make.Text("Price", Make.Go("PriceBox", cm.atr_buttons[a].transform).transform);
            Make.Text("Plus", Make.Go("Info", cm.atr_buttons[a].transform).transform);
        }

        Transform details = Make.Go("Details", canvas.transform).transform;
        cm.icon = Make.Image("SkillIcon", details);
        cm.title = Make.Text("SkillTitle", details);
        cm.description = Make.Text("SkillDescription", details);
        cm.upgrade = Make.Text("SkillUpgrade", details);
        cm.BuyButton = Make.Button("ButtonBuySkill", details, cm.BuySkillButton, "BUY");
        cm.SelectButton = Make.Button("ButtonSelectSkill", details, cm.SelectSkill, "SELECT");
        cm.NextButton = Make.Button("ButtonNext", canvas.transform, cm.ButNext, "START");
        Make.Button("ButtonBack", canvas.transform, cm.ButBack, "BACK");
        cm.WarningWindow = Make.Go("WarningWindow", canvas.transform);
        Make.Button("ButtonWarningCancel", cm.WarningWindow.transform, cm.WarningCancel, "OK");
        // The START button is selected first, so keyboard or gamepad navigation begins there.
        es.firstSelectedGameObject = cm.NextButton.gameObject;
    }

    /// <summary>The pet stats panel (PetUI_controller) of the character screen.</summary>
    static void Pets(Transform parent)
    {
        PetUI_controller pets = Make.Go<PetUI_controller>("PetStats", parent);
        pets.icon = Make.Image("PetIcon", pets.transform);
        pets.lvl = Make.Text("PetLevel", pets.transform);
        pets.Title = Make.Text("PetTitle", pets.transform);
        Transform stats = Make.Go("Stats", Make.Go("PetStatsBox", pets.transform).transform).transform;
        pets.stats_value = new Text[3];
        pets.stats_percent = new Text[3];
        pets.stats_price = new Text[3];
        pets.stats_plus = new Text[3];
        pets.stats_slider = new Slider[3];
        pets.upd_buttons = new Button[3];
        // Three stat rows. Each upgrade button passes its own index to Upd through a per-pass
        // copy, and its plus text sits inside the button.
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            pets.stats_value[i] = Make.Text("PetValue" + i, stats);
            pets.stats_percent[i] = Make.Text("PetPercent" + i, stats);
            pets.stats_price[i] = Make.Text("PetPrice" + i, stats);
            pets.stats_slider[i] = Make.Go<Slider>("PetSlider" + i, stats);
            pets.upd_buttons[i] = Make.Button("PetUpgrade" + i, stats, () => pets.Upd(index));
            pets.stats_plus[i] = Make.Text("PetPlus" + i, pets.upd_buttons[i].transform);
        }
    }
}
