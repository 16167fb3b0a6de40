// The bestiary, the tutorial and the interface pieces, run from the start through the game's own scripts.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InterfaceTests
{
    /// <summary>
    /// Arguments come in key and value pairs, the value an int. An odd count throws out of range,
    /// and a non-int value throws at the cast.
    /// </summary>
    static void Prefs(params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
            FileBasedPrefs.SetInt((string)pairs[i], (int)pairs[i + 1]);
    }

    static string Text(string name)
    {
        return World.Find(name).GetComponent<Text>().text;
    }

    static void Click(string name)
    {
        Assert.True(Commands.Click(name), name);
    }

    // every floor opened, the rats of the floors killed count times
    static void OpenRat(int bestiaryLevel, int count = 60)
    {
        World.Start("Base", d =>
        {
            Prefs("bld_base", 1, "bld_bestiary", bestiaryLevel, "besty_count_rat", count);
            // Every mob location is opened, so the rat's places all count.
            foreach (LocationData l in Floors.MobLocations)
                Prefs(l.location.ToString(), 1);
        });
        World.Frames(5);
        Click("ButtonBestiary");
        World.Frames(3);
        Click("BestiaryItem(Clone)");
        World.Frames(2);
    }

    [Fact]
    public void Bestiary_Rank2_OpensUpgrades_LocksSkills()
    {
        OpenRat(1);
        // 60 kills is the second rank: upgrades open, skills still locked.
        Assert.Equal("60", Text("Score"));
        Click("Tab_upgrades");
        Assert.Equal("1 of 3", Text("UpperCount"));
        Click("Tab_skills");
        Assert.Contains("Requires 3rd rank", World.Find("BestiaryDescr(Clone)").GetComponent<Text>().text);
        Click("DetailsClose");
        Assert.Null(World.Find("Tab_skills"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void Bestiary_Rank3_SkillsListWhatTheMobDoes()
    {
        // 200 kills reaches the third rank, which opens the skills tab.
        OpenRat(1, 200);
        Click("Tab_skills");
        Assert.Equal("Melee combat", World.Find("BestiarySkill(Clone)").GetComponent<AIBehaviorDataUI>().title.text);
    }

    [Fact]
    public void Bestiary_LevelInput_ClampsToSliderRange()
    {
        OpenRat(1);
        Slider slider = World.Find("LevelSlider").GetComponent<Slider>();
        // The level slider spans ten levels.
        Assert.Equal(slider.minValue + 10, slider.maxValue);
        // 999 is above the range: both the field and the slider clamp to the maximum.
        Assert.True(Commands.Type("LevelInput", "999"));
        Assert.Equal(slider.maxValue.ToString(), World.Find("LevelInput").GetComponent<InputField>().text);
        Assert.Equal(slider.maxValue, slider.value);
    }

    [Theory]
    [InlineData(1, true, 0)]
    [InlineData(2, false, 7)]
    public void Bestiary_LocationFilter_NeedsLibrary(int level, bool needLibrary, int rows)
    {
        OpenRat(level);
        Click("Tab_locations");
        Assert.Equal(rows, World.Find("TabContent").GetComponentsInChildren<LocationDataUI>().Length);
        Click("ButtonLocations");
        Assert.Equal(needLibrary, World.Find("NeedLibrary") != null);
        Transform list = World.Find("Locations").transform;
        Assert.Equal(rows, list.childCount);
        foreach (Transform row in list)
            Assert.True(UnityEngine.EventSystems.UIClick.Click(row.gameObject)); // every place of the rat unticked
        Click("LocationsDone");
        Assert.Null(World.Find("LocationsPanel"));
        // With all its places unticked, the rat's entry is no longer listed. Where the library is
        // missing nothing was unticked, so the entry stays.
        Assert.Equal(needLibrary, System.Array.Exists(Object.FindObjectsOfType<Text>(), t => t.text == "Rat (60)"));
    }

    [Fact]
    public void OneTimeTip_ShowsOnce_WritesItsKey()
    {
        World.Start("Base", d => Prefs("bld_base", 1));
        World.Frames(5);
        // The tip has two pages. The second click closes it, writes tut_camp, and leaves time
        // running at normal speed. A second press shows nothing.
        Click("ButtonTip");
        Assert.Equal("This is your camp.", Text("TutorialTipText"));
        Click("TutorialTipText");
        Assert.Equal("Build houses for gold.", Text("TutorialTipText"));
        Click("TutorialTipText");
        Assert.Equal(1, FileBasedPrefs.GetInt("tut_camp"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(World.Find("TutorialTipText"));
        Click("ButtonTip");
        Assert.Null(World.Find("TutorialTipText"));
    }

    // typed commands as the start reads them, ';' between lines
    static void Play(string commands)
    {
        foreach (string line in commands.Split(';'))
            Commands.Run(line.Trim());
    }

    [Fact]
    public void Tutorial_MentorPages_IdleShowsWasd_ThenPlayedThroughToClassChoice()
    {
        World.Start("_tutorial_light", d => PlayerPrefs.SetInt("input", 3));
        World.Frames(5);
        Assert.StartsWith("Ah, a new recruit!", Text("TutorialText"));
        Commands.Key("E", 1);
        World.Frames(12);
        Assert.StartsWith("Listen carefully", Text("TutorialText"));
        Commands.Key("E", 1);
        World.Frames(12);
        Commands.Key("E", 1);
        World.Frames(200);
        Assert.Null(World.Find("TutorialText"));
        Assert.Equal("Go to the Mentor", Text("QuestText"));
        Assert.Equal("Use WASD to move", Text("TutorialMessage"));
        Play("key D+W 120; key D 60; key D+W 20");
        Assert.StartsWith("That's better.", Text("NPC_Text"));
        // One hit: F, then three mouse presses thirty frames apart.
        const string Hit = "key F; key Mouse0 30; key Mouse0 30; key Mouse0 30; ";
        // Entries come in pairs: commands, then the quest text expected after them. The length
        // must stay even.
        string[] steps =
        {
            "key Alpha1; key A+S 40; key A 30; key F; key Mouse0 30; key D+W 60; key D 40; key W 20; key E; key Alpha1", "Take the Axe",
            "key S 10; frames 60; key Tab; frames 10; click InvEquipButton; key Alpha1", "Kill the rats",
            "key D+W 90; key W 180; key D 30; " + Hit + Hit, "Talk to the Mentor",
            "key D+W 65; key W 160; key D 15; key E; key Alpha1; key D 150; " + Hit + Hit, "Report to the Mentor... again",
            "key D+S 250; key D 130; key D+S+LeftShift 200; key D+LeftShift 40; key Alpha1; frames 90; key Alpha1", "Survive",
            "key D+W 60; " + Hit + Hit + "frames 60; key E; key Alpha1", "Go to the Catacombs",
        };
        for (int i = 0; i < steps.Length; i += 2)
        {
            Play(steps[i]);
            Assert.Equal(steps[i + 1], Text("QuestText"));
        }
        Play("key D 140; key E");
        Assert.NotNull(World.Find("ClassCard2"));
        Play("click ClassChoice_2; frames 600");
        Assert.Equal(1, FileBasedPrefs.GetInt("curChar"));
        Assert.Equal("floor_catacombs", World.Scene);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void Hit_ShowsDamagePopup_AndBloodThatFades()
    {
        World.Start("_shop");
        World.Frames(5);
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.GetComponent<Character>().SetDamage(2f, 0f); // no critical (1% by default, which makes it -3.0)
        World.Frames(1);
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "-2.0" && t.gameObject.activeInHierarchy);
        Assert.True(BloodManager.Instance.CheckStaingOnBlood(player.transform.position));
        // At 60 frames a second this waits 26 seconds, by which the blood has faded.
        World.Frames(60 * 26);
        Assert.False(BloodManager.Instance.CheckStaingOnBlood(player.transform.position));
    }

    [Theory]
    [InlineData(6, 2)]
    [InlineData(0, 0)]
    public void RightTopBar_QuestsTab_SavesState(int raids, int state)
    {
        World.Start("_shop", d => Prefs("maxRaids", raids));
        World.Frames(5);
        // The quests tab exists only above 5 raids. Below that the disabled button is clicked and
        // the state stays 0.
        Assert.Equal(raids > 5, World.Find("RTB_quests") != null);
        Click(raids > 5 ? "RTB_quests" : "RTB_disabled");
        Assert.Equal(state, FileBasedPrefs.GetInt("RTB_state"));
        Assert.Equal(raids > 5, World.Find("RTB_bar_quests") != null);
    }

    [Fact]
    public void MovableButton_KeepsDraggedPlace()
    {
        World.Start("_ambush", d => PlayerPrefs.SetInt("input", 3));
        World.Frames(2);
        World.Find("MovableButton").GetComponent<UI_move>().OnDrag(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(300, 200) });
        // The scene is loaded again so the position must come from what the drag saved.
        UnityEngine.SceneManagement.SceneManager.LoadScene("_ambush");
        World.Frames(2);
        Assert.Equal(new Vector3(300, 200, 0), World.Find("MovableButton").transform.position);
    }

    [Fact]
    public void TextByLanguage_FollowsTheChosenLanguage()
    {
        World.Start();
        World.Frames(2);
        Click("LangButton_ru");
        // After the Russian button the input title shows in Russian.
        Assert.Equal("Выберите устройство ввода", Text("InputTitle"));
    }

    [Theory]
    [InlineData(1f, true)]
    [InlineData(3f, false)]
    public void GoldDrop_NearPlayer_MovesToIt(float distance, bool moves)
    {
        World.Start("_shop");
        World.Frames(2);
        Vector3 p = GameObject.FindGameObjectWithTag("Player").transform.position;
        Random.InitState(0);
        GameObject gold = Object.Instantiate(Resources.Load<GameObject>("_DropGold"), p + new Vector3(distance, 0), Quaternion.identity);
        gold.GetComponent<ItemDrop>().manualInstance = true;
        World.Frames(30);
        Vector3 stopped = gold.transform.position;
        World.Frames(10);
        // A drop counts as moving when it came at least 0.05 closer in the last ten frames. At 1
        // unit away it does; at 3 it stays put.
        Assert.Equal(moves, (gold.transform.position - p).magnitude < (stopped - p).magnitude - 0.05f);
        Assert.Empty(Host.Exceptions);
    }
}
