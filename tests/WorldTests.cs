// The world map (tabs, locations, daily quests), quest progress and the quest journal, through play's builders.
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// The arguments are key, value pairs. Strings go to SetString, and anything else is cast to
    /// int. An odd count or a non-int value throws.
    /// </summary>
    static void Prefs(params object[] kv)
    {
        for (int i = 0; i < kv.Length; i += 2)
        {
            if (kv[i + 1] is string s)
                FileBasedPrefs.SetString((string)kv[i], s);
            else
                FileBasedPrefs.SetInt((string)kv[i], (int)kv[i + 1]);
        }
    }

    static void Click(string name)
    {
        Assert.True(Commands.Click(name), name);
    }

    static string Text(GameObject go)
    {
        return go.GetComponentInChildren<Text>().text;
    }

    static void DailyQuests(string d)
    {
        // Quests are split by '*'. Rat has 3 of 8 with a reward of 10. Torch has 2 of 2, so it is
        // finished and the list shows only rat.
        Prefs("radiantToday", "0~rat*2~torch", "0~rat", 8, "0~rat_value", 3, "0~rat_reward", 10, "2~torch", 2, "2~torch_value", 2);
    }

    [Fact]
    public void TabsSwitchScreens_StartFloorsLockedBehindUltimate()
    {
        // With 60 stored, the Endless tab still only appears once a location is picked.
        World.Start("world", d => Prefs("MayhemEndless", 60));
        World.Frames(2);
        Assert.Null(World.Find("Tab_Endless"));
        Click("Location_Mayhem");
        Click("Tab_Quests");
        Assert.NotNull(World.Find("QuestsScreen"));
        Assert.Null(World.Find("LocationScreen"));
        Click("Tab_Endless");
        Assert.NotNull(World.Find("EndlessDescription"));
        Button floor50 = World.Find("Floor50").GetComponent<Button>();
        Assert.False(floor50.interactable);
        Assert.Contains(LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate"), Text(floor50.gameObject));
        Click("StartButton");
        // A locked floor refuses the start, so loc stays empty.
        Assert.Equal("", FileBasedPrefs.GetString("loc", ""));
    }

    [Fact]
    public void OpenedLocationStarts_ClosedOneRefused_BestDepthShown()
    {
        World.Start("world", d => Prefs("catacombs", 1, "catacombsBoss", 4, "MayhemEndless", 12));
        World.Frames(2);
        // The stored 4 shows as "3". Mayhem's 12 shows nothing on the location.
        Assert.Equal("3", Text(World.Find("Location_catacombsBoss").transform.Find("DepthText(Clone)").gameObject));
        Assert.Equal("", Text(World.Find("Location_Mayhem").transform.Find("DepthText(Clone)").gameObject));
        Click("Location_crypt");
        Assert.Equal("Crypt", Text(World.Find("LocationTitle")));
        Click("StartButton");
        Assert.Equal("", FileBasedPrefs.GetString("loc", ""));
        Click("Location_catacombs");
        Click("StartButton");
        Assert.Equal("floor_catacombs", FileBasedPrefs.GetString("loc", ""));
        Assert.Equal(1, PlayerPrefs.GetInt("curDeep"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void DailyQuestList_ShowsOnlyUnfinished()
    {
        World.Start("world", d => { DailyQuests(d); Prefs("bld_bestiary", 2, "besty_count_rat", 5); });
        World.Frames(2);
        Click("Tab_Quests");
        Transform list = World.Find("DailyQuests").transform;
        Assert.Equal(1, list.childCount);
        Assert.EndsWith("(3/8)", list.GetChild(0).GetComponent<WorldMap_QuestItem>().description.text);
        Assert.Equal("+10", list.GetChild(0).GetComponent<WorldMap_QuestItem>().reward.text);
        Click("Description");
        World.Frames(2);
        Assert.Equal("RAT", World.Find("BestiaryDetails").transform.Find("Content/Title").GetComponent<Text>().text);
        Assert.Empty(Host.Exceptions);
    }

    static QuestManagerUI Floor(string quests)
    {
        // Torch progress is not set, so it starts at 0 of 2.
        World.Start("floor_catacombs", d => Prefs("radiantToday", quests, "0~rat", 8, "0~rat_value", 3, "0~rat_reward", 10, "2~torch", 2, "2~torch_reward", 5));
        World.Frames(2);
        return Object.FindObjectOfType<QuestManagerUI>();
    }

    [Fact]
    public void AskedItemCountsUp_CompletionShowsMessageAndGivesXp()
    {
        Floor("0~rat*2~torch");
        GameManager gm = GameManager.Instance;
        Character player = gm.Player_Mine(true);
        float xp = player.xp_cur;
        SO_Item torch = gm.mobsGo[0].GetComponent<Mob>().dropTrash.Find(i => i.Name == "torch"); // the floor's mobs drop what the quests ask for
        GameObject drop = torch.CreateDrop(player.transform.position + Vector3.right * 2, false);
        gm.CreateLoot(new System.Collections.Generic.List<GameObject> { drop }, drop.transform.position);
        World.Frames(30);
        player.transform.position = drop.transform.position;
        World.Frames(10);
        // One pickup counts 1 of 2, and the ready message must not show yet.
        Assert.Equal(1, FileBasedPrefs.GetInt("2~torch_value"));
        Assert.DoesNotContain(LanguageManager.Instance.GetTextValue("questReady"), gm.MessageText.text);
        gm.QM.SendCondition(QuestTypes.FIND_ITEM, "torch");
        Assert.Equal(2, FileBasedPrefs.GetInt("2~torch_value"));
        Assert.EndsWith(LanguageManager.Instance.GetTextValue("questReady"), gm.MessageText.text);
        World.Frames(40);
        Assert.Equal(xp + 50, player.xp_cur, 1);
        Assert.Equal(1, FileBasedPrefs.GetInt("todayCompleted"));
        // A finished quest no longer counts, so it stays at 2.
        gm.QM.SendCondition(QuestTypes.FIND_ITEM, "torch");
        Assert.Equal(2, FileBasedPrefs.GetInt("2~torch_value"));
    }

    [Fact]
    public void KillingAskedMobCountsUp()
    {
        Floor("");
        Mob mob = GameManager.Instance.mobsGo[0].GetComponent<Mob>();
        string id = "0~" + mob.creatureID;
        // The quest is rewritten after load, so it has to be loaded again to take effect.
        Prefs("radiantToday", id, id, 5, id + "_value", 1);
        GameManager.Instance.QM.QL.LoadRadiantQuests();
        // Far above any HP, so the mob dies in one hit.
        mob.SetDamage(100000f);
        World.Frames(2);
        Assert.Equal(2, FileBasedPrefs.GetInt(id + "_value"));
    }

    [Fact]
    public void Journal_SelectFollowUnfollow()
    {
        QuestManagerUI journal = Floor("0~rat*2~torch");
        Assert.Equal(2, journal.RadiantQuestsContainer.childCount);
        Assert.Null(World.Find("FollowButton"));
        GameManager.Instance.ShowInventory(true);
        Click("InvTab_Quests");
        UIClick.Click(journal.RadiantQuestsContainer.GetChild(0).gameObject);
        Assert.Equal("Hunt", journal.QuestTitle.text);
        Click("FollowButton");
        Assert.Equal("0~rat", FileBasedPrefs.GetString("questInList0"));
        Assert.EndsWith("(3/8)", Text(World.Find("FollowedQuest0")));
        Assert.Equal(LanguageManager.Instance.GetTextValue("questFollowOFF"), Text(World.Find("FollowButton")));
        Click("FollowButton");
        // Unfollowing empties the slot instead of removing the key.
        Assert.Equal("", FileBasedPrefs.GetString("questInList0"));
        Assert.Null(World.Find("FollowedQuest0"));
        Prefs("bld_bestiary", 2, "besty_count_rat", 5);
        UIClick.Click(journal.RadiantQuestsContainer.GetChild(0).gameObject);
        Click("BestyButton");
        World.Frames(2);
        Assert.Equal("RAT", World.Find("BestiaryDetails").transform.Find("Content/Title").GetComponent<Text>().text);
        Assert.Empty(Host.Exceptions);
    }
}
