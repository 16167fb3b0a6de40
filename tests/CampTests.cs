// The characters scene (ChoseCharsManager) and the camp (BaseManager) through play's builders.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CampTests
{
    /// <summary>
    /// Takes pairs of name and int value. An odd count runs past the end of the array, and a value
    /// that is not a boxed int fails its cast.
    /// </summary>
    static void Prefs(params object[] kv)
    {
        for (int i = 0; i < kv.Length; i += 2)
            FileBasedPrefs.SetInt((string)kv[i], (int)kv[i + 1]);
    }

    static void Start(string scene, params object[] kv)
    {
        World.Start(scene, d => Prefs(kv));
        World.Frames(2);
        Assert.Empty(Host.Exceptions);
    }

    static void Click(params string[] names)
    {
        foreach (string name in names)
        {
            // The name is passed as the failure message, so a failed click says which button it
            // was.
            Assert.True(Commands.Click(name), name);
            World.Frames(1);
        }
    }

    static string Text(string name)
    {
        // Reads the first Text under the object, so a button is read through its label.
        return World.Find(name).GetComponentInChildren<Text>().text;
    }

    [Fact]
    public void ClassChosenAndUnbuiltHidden()
    {
        Start("characters", "bld_war", 1, "bld_wzrd", 1);
        // No bld_ key was set for the archer, so no button is made for that class.
        Assert.Null(World.Find("Class_archer"));
        Click("Class_wizard");
        Assert.Equal(2, FileBasedPrefs.GetInt("curChar", 0));
        Assert.True(World.Find("Skills_wizard").activeSelf);
    }

    [Theory]
    [InlineData(1, 1, "SELECTED", "Next level:\n+20% damage (Now 10%)")]
    [InlineData(0, 0, "SELECT", "")]
    public void SkillBoughtWithPoints(int points, int level, string select, string upgrade)
    {
        // With one point the skill is bought at level 1; with none nothing is bought. In both
        // cases no points are left.
        Start("characters", "bld_war", 2, "curPoints0", points);
        Click("Skill_warrior_1", "ButtonBuySkill");
        Assert.Equal(level, FileBasedPrefs.GetInt("skill_spdAtckStun", 0));
        Assert.Equal(0, FileBasedPrefs.GetInt("curPoints0", 0));
        Assert.StartsWith(select, Text("ButtonSelectSkill"));
        Assert.Equal(upgrade, World.Find("SkillUpgrade").GetComponent<Text>().text);
    }

    [Fact]
    public void EnduranceUpgradedTwice()
    {
        Start("characters", "bld_war", 1, "curPoints0", 3);
        // The two upgrades spend all 3 points; after that the button is not interactable.
        Click("Upgrade_endurance", "Upgrade_endurance");
        Assert.Equal(2, FileBasedPrefs.GetInt(CharacterClasses.warrior + "_endurance", 0));
        Assert.Equal(0, FileBasedPrefs.GetInt("curPoints0", 0));
        Assert.False(World.Find("Upgrade_endurance").GetComponent<Button>().interactable);
    }

    [Theory]
    [InlineData("characters", "ButtonBack", "Base")]
    [InlineData("characters", "ButtonNext", "world")]
    [InlineData("Base", "ButtonNext", "characters")]
    public void Leave(string scene, string button, string next)
    {
        Start(scene, "bld_war", 1, "bld_base", 1);
        Click(button);
        // 30 frames allow the scene change; the new scene is also stored in the "loc" pref.
        World.Frames(30);
        Assert.Equal(next, World.Scene);
        Assert.Equal(next, FileBasedPrefs.GetString("loc", ""));
    }

    [Theory]
    [InlineData(1000, 500, 1)]
    [InlineData(100, 100, 0)]
    public void BuildingBought(int money, int left, int level)
    {
        World.Start("Base", d => { Prefs("money", money); PlayerPrefs.SetInt("set_CloudSync", 1); }); // NEXT after a purchase autosaves first; no save yet: its read fails and NEXT goes on
        World.Frames(2);
        Click("Building_war");
        Assert.Equal(level == 1, World.Find("ButtonBuy").GetComponent<Button>().interactable);
        // Its result is not asserted, because with too little money the click does nothing.
        Commands.Click("ButtonBuy");
        Assert.Equal(left, FileBasedPrefs.GetInt("money", 0));
        Assert.Equal(level, FileBasedPrefs.GetInt("bld_war", 0));
        Click("ButtonNext");
        World.Frames(30);
        Assert.Equal("characters", World.Scene);
    }

    [Theory]
    [InlineData(3, "+150")]
    [InlineData(10, "+400")]
    [InlineData(100000, "+400")]
    [InlineData(0, "0")]
    public void GuildGold(int hoursAgo, string shown)
    {
        // Above 24 hours a fixed time long ago is used. 3 hours give +150, while 10 hours and
        // 100000 hours both give +400, so the gold is capped. Only the hour is stored, not the
        // minutes.
        DateTime t = hoursAgo > 24 ? new DateTime(2000, 1, 1) : DateTime.Now.AddHours(-hoursAgo);
        World.Start("Base", d =>
        {
            Prefs("bld_base", 1, "money", 100);
            PlayerPrefs.SetInt("year", t.Year);
            PlayerPrefs.SetInt("month", t.Month);
            PlayerPrefs.SetInt("day", t.Day);
            PlayerPrefs.SetInt("hour", t.Hour);
        });
        World.Frames(2);
        Assert.Equal(shown, Text("GoldText"));
        Button gold = World.Find("ButtonGold").GetComponent<Button>();
        Assert.Equal(hoursAgo > 0, gold.interactable);
        Commands.Click("ButtonGold");
        World.Frames(150);
        // int.Parse accepts the leading plus: "+150" gives 150, so the money ends at 250.
        Assert.Equal(100 + int.Parse(shown), FileBasedPrefs.GetInt("money", 0));
        Assert.False(gold.interactable);
    }

    [Fact]
    public void DailyQuestsAndReward()
    {
        Start("Base", "maxRaids", 7);
        // radiantToday holds three quest ids joined by '*', each of them containing '~'.
        string[] ids = FileBasedPrefs.GetString("radiantToday", "").Split('*');
        Assert.Equal(3, ids.Length);
        Assert.All(ids, id => Assert.Contains("~", id));
        // Setting a quest's _value to its goal, stored under the id itself, completes it, so
        // GetReward pays it out.
        Prefs(ids[0] + "_value", FileBasedPrefs.GetInt(ids[0], 0));
        Click("ButtonDailyClose", "ButtonQuests", "GetReward");
        World.Frames(120);
        // No gems were set before, so after the payout gems equal that quest's reward. The quest
        // is then taken off today's list.
        Assert.Equal(FileBasedPrefs.GetInt(ids[0] + "_reward", 0), FileBasedPrefs.GetInt("gems", 0));
        Assert.DoesNotContain(ids[0], FileBasedPrefs.GetString("radiantToday", ""));
    }

    [Fact]
    public void KillQuestRowOpensItsMobInBestiary()
    {
        World.Start("Base", d =>
        {
            // radiantToday and radiantQuest_DAY are set to today, so the only quest row is the rat
            // kill quest with goal 8.
            Prefs("bld_base", 1, "bld_bestiary", 2, "besty_count_rat", 5, "maxRaids", 7, "radiantQuest_DAY", DateTime.Now.DayOfYear, "0~rat", 8);
            FileBasedPrefs.SetString("radiantToday", "0~rat");
        });
        World.Frames(2);
        Click("ButtonQuests", "QuestRow0");
        World.Frames(2);
        Assert.Equal("RAT", World.Find("BestiaryDetails").transform.Find("Content/Title").GetComponent<Text>().text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void LocalSaveThenReset()
    {
        Start("Base", "money", 123, "bld_base", 1);
        Click("ButtonSettings", "ButtonLocalSave");
        // The local save writes the money as "gold" in its JSON file.
        Assert.Contains("\"gold\":123", File.ReadAllText(Application.dataPath + SavingData.path));
        Click("ButtonReset", "ButtonResetConfirm");
        World.Frames(30);
        Assert.Equal(0, FileBasedPrefs.GetInt("money", 0));
        Assert.Equal("mainMenu", World.Scene);
    }

    [Fact]
    public void CloudSaveThenLoad()
    {
        Start("Base", "money", 123, "bld_base", 1);
        Click("ButtonSettings", "ButtonCloudSave");
        World.Frames(30);
        Assert.Equal("Saving successfully completed!", Text("PlayFabWarningText"));
        // The money is cleared after the cloud save, so the 123 asserted after loading must come
        // from the cloud copy.
        FileBasedPrefs.SetInt("money", 0);
        Click("PlayFabWarningClose");
        World.Frames(60);
        Click("ButtonCloudLoad");
        World.Frames(30);
        Assert.EndsWith("Continue loading?", Text("PlayFabWarningText"));
        Click("PlayFabWarningConfirm");
        World.Frames(2);
        Assert.Equal(123, FileBasedPrefs.GetInt("money", 0));
        Assert.Equal("Base", World.Scene);
    }

    [Theory]
    [InlineData(0, "TraderClosed", "Trader")]
    [InlineData(2, "Trader", "TraderClosed")]
    public void CampTraders(int trader, string shown, string hidden)
    {
        // Trader level 0 shows the closed trader; level 2 shows the open one.
        Start("Base", "bld_trader", trader);
        Assert.NotNull(World.Find(shown));
        Assert.Null(World.Find(hidden));
    }

    /// <summary>
    /// Press and release each get a frame of their own, so the key-down and the key-up are both
    /// seen.
    /// </summary>
    static void Key(KeyCode key)
    {
        Input.PressKey(key);
        World.Frames(1);
        Input.ReleaseKey(key);
        World.Frames(1);
    }

    [Fact]
    public void HelpAndChangelogCloseWithEscape()
    {
        Start("Base", "bld_base", 1);
        Click("HelpButton");
        Assert.NotNull(World.Find("HelpBox"));
        Key(KeyCode.Escape);
        Assert.Null(World.Find("HelpBox"));
        Key(KeyCode.Tab);
        Assert.NotNull(World.Find("ChangelogWindow"));
        Key(KeyCode.Escape);
        Assert.Null(World.Find("ChangelogWindow"));
        // The Escape that closes the changelog must not also open the exit window.
        Assert.Null(World.Find("ExitWindow"));
    }
}
