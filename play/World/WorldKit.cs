// The world map scene (locations, tabs, daily quests, start of a run) and the quest journal the gameplay scenes hold.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Links the scene name "world" to WorldScene through Scenes.Add; a partial method without a
    /// body is dropped, so this body is what registers the world scene.
    /// </summary>
    static partial void RegisterWorld()
    {
        Add("world", WorldKit.WorldScene);
    }
}

public static class WorldKit
{
    /// <summary>
    /// Prefabs built on first need and kept in static fields, so every location shares one depth
    /// text prefab and later journals reuse the same quest button.
    /// </summary>
    static GameObject depthText, questItem, questButton;

    public static void WorldScene()
    {
        Make.Go<EventSystem>("EventSystem");
        Make.Go<KeyBinding>("KeyBinding");
        Transform ui = Make.Go<Canvas>("Canvas").transform;
        Fading fading = Make.Go<Fading>("Fading", ui);
        fading.fadeImage = Make.Image("FadeImage", fading.transform, false);
        fading.duration = 1f;
        QuestList(Make.Go("QuestManager").AddComponent<QuestManager>());
        OnlineKit.Login();
        OnlineKit.Lobby(ui);
        OnlineKit.Leaderboards(ui);

        WorldManager wm = Make.Go<WorldManager>("WorldManager", ui);
        wm.locationsCounter = Make.Text("LocationsCounter", ui);
        wm.locationTitle = Make.Text("LocationTitle", ui);
        wm.locationDescription = Make.Text("LocationDescription", ui);
        Transform locations = Make.Go("LocationScreen", ui).transform;
        // The order of the calls fixes each button's index: these seven take 0 to 6, then
        // catacombsBoss takes 7, prisonBoss 8 and Mayhem 9. Reordering the calls changes which
        // index SelectLocation receives.
        foreach (Locations loc in new[] { Locations.catacombs, Locations.crypt, Locations.prison, Locations.tomb, Locations.waterDung, Locations.ruins, Locations.dirtDung })
            Location(wm, locations, loc);
        Location(wm, locations, Locations.catacombsBoss).BossArena = true;
        Location(wm, locations, Locations.prisonBoss).BossArena = true;
        LocationsClass endless = Location(wm, locations, Locations.Mayhem);
        // Mayhem is the only location flagged Endless and OnlyUltimate.
        endless.Endless = endless.OnlyUltimate = true;

        WorldMap_Tabs tabs = Make.Go<WorldMap_Tabs>("Tabs", ui);
        tabs.LocationScreen = locations.gameObject;
        tabs.buttons = new Button[3];
        string[] tabNames = { "Location", "Quests", "Endless" };
        for (int i = 0; i < 3; i++)
        {
            // Copying i into index gives each lambda its own value; capturing i itself would leave
            // all three buttons calling SelectTab(3) once the loop ends.
            int index = i;
            tabs.buttons[i] = Make.Button("Tab_" + tabNames[i], tabs.transform, () => tabs.SelectTab(index), tabNames[i]);
        }
        // The colours are swapped between states: a normal button is white with grey text, and a
        // pressed one is grey with white text.
        tabs.but_normal = tabs.text_pressed = Color.white;
        tabs.but_pressed = tabs.text_normal = Color.grey;
        tabs.but_next = Make.Go("Next", ui);
        Make.Button("StartButton", tabs.but_next.transform, wm.StartLocation, "Start");
        Make.Button("LeaderboardButton", locations, wm.ShowLeaderboard, "Leaderboard");
        tabs.EndlessDescription = Make.Go("EndlessDescription", ui);
        tabs.deepProgressResult = Make.Image("DeepProgress", tabs.EndlessDescription.transform);
        // The four floor buttons get no click handler and an empty label here.
        tabs.but5 = Make.Button("Floor5", tabs.but_next.transform, null, "");
        tabs.but10 = Make.Button("Floor10", tabs.but_next.transform, null, "");
        tabs.but25 = Make.Button("Floor25", tabs.but_next.transform, null, "");
        tabs.but50 = Make.Button("Floor50", tabs.but_next.transform, null, "");

        tabs.QuestsScreen = Make.Go("QuestsScreen", ui);
        WorldMap_QuestList list = tabs.QuestsScreen.AddComponent<WorldMap_QuestList>();
        list.QuestList_Parent = Make.Go("DailyQuests", tabs.QuestsScreen.transform).transform;
        list.QuestItem_Prefab = QuestItem();
        InterfaceKit.Bestiary(ui);
    }

    static LocationsClass Location(WorldManager wm, Transform parent, Locations loc)
    {
        // The index is read before the Add below, so it equals the new entry's position in
        // locationsList, which is the value SelectLocation gets on click.
        int index = wm.locationsList.Count;
        Button b = Make.Button("Location_" + loc, parent, () => wm.SelectLocation(index));
        LocationsClass l = b.gameObject.AddComponent<LocationsClass>();
        l.location = loc;
        // bossCustomString and the icon sprite name both come from the enum name, for example
        // "loc_crypt" for Locations.crypt.
        l.bossCustomString = loc.ToString();
        l.icon = Make.Sprite("loc_" + loc);
        l.iconImage = Make.Image("Icon", b.transform);
        l.textRoot = b.transform;
        // The depth text prefab is built on the first call and then shared by every location.
        if (depthText == null)
            depthText = Make.Prefab("DepthText", p => p.AddComponent<Text>());
        l.textObj = depthText;
        wm.locationsList.Add(l);
        return l;
    }

    static GameObject QuestItem()
    {
        // Same lazy pattern: the quest item prefab is made once and returned on every later call.
        if (questItem == null)
            questItem = Make.Prefab("QuestItem", p =>
            {
                WorldMap_QuestItem item = p.AddComponent<WorldMap_QuestItem>();
                item.defaultIcons = Icons();
                item.icon = Make.Image("Icon", p.transform);
                item.title = Make.Text("Title", p.transform);
                item.description = Make.Text("Description", p.transform);
                item.description.gameObject.AddComponent<Button>().onClick.AddListener(item.ShowBesty);
                item.reward = Make.Text("Reward", p.transform);
            });
        return questItem;
    }

    static Sprite[] Icons()
    {
        // Icon i is the sprite named "quest_" plus QuestTypes value i, so array positions line up
        // with the quest type values 0 to 4.
        Sprite[] icons = new Sprite[5];
        for (int i = 0; i < 5; i++)
            icons[i] = Make.Sprite("quest_" + (QuestTypes)i);
        return icons;
    }

    /// <summary>The QuestList beside a QuestManager, with its lists as a saved scene holds them.</summary>
    public static QuestList QuestList(QuestManager qm)
    {
        // An existing QuestList is kept as it is, and only a newly added one gets fresh empty
        // lists; both cases end with qm.QL pointing at the list.
        QuestList list = qm.GetComponent<QuestList>();
        if (list == null)
        {
            list = qm.gameObject.AddComponent<QuestList>();
            list.questsMain = new List<Quest>();
            list.questsRadiant = new List<Quest>();
            list.questsMainList = new List<Quest>();
        }
        qm.QL = list;
        return list;
    }

    /// <summary>The quest journal of a gameplay scene: followed quests on the HUD, the quest lists and details in the quests screen.</summary>
    public static QuestManagerUI Journal(GameManager gm, Transform hud, Transform screen = null)
    {
        // Returning any journal already in the scene means repeated calls never build a second
        // one.
        QuestManagerUI ui = Object.FindObjectOfType<QuestManagerUI>();
        if (ui != null)
            return ui;
        QuestList(gm.QM);
        ui = Make.Go<QuestManagerUI>("QuestJournal", hud);
        // Without a screen, the lists and details are built under the journal itself on the HUD.
        Transform panel = screen != null ? screen : ui.transform;
        ui.MainQuestsContainer = Make.Go("MainQuests", panel).transform;
        ui.RadiantQuestsContainer = Make.Go("DailyQuests", panel).transform;
        ui.QuestTitle = Make.Text("QuestTitle", panel);
        ui.QuestGoal = Make.Text("QuestGoal", panel);
        ui.QuestReward = Make.Text("QuestReward", panel);
        ui.QuestDescription = Make.Text("QuestDescription", panel);
        ui.FollowButton = Make.Button("FollowButton", panel, ui.ButtonFollowThisQuest, "Follow").gameObject;
        // tabs is read once here; the Bestiary button switches the inventory to tab 3 before
        // asking the journal to show the bestiary.
        InventoryTabs tabs = gm.Inventory.GetComponent<InventoryTabs>();
        ui.BestyButton = Make.Button("BestyButton", panel, () => { tabs.ChangeTab(3); ui.ShowBesty(); }, "Bestiary").gameObject;
        // Builds three followed-quest slots, each a text beside a Box image that has a Done child
        // inside it.
        Text[] texts = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            Transform followed = Make.Go("FollowedQuest" + i, ui.transform).transform;
            Make.Go("Done", Make.Image("Box", followed).transform);
            texts[i] = Make.Text("Text", followed);
        }
        // questTexts is a non-public field set by reflection; if it is renamed, GetField returns
        // null and this line throws.
        typeof(QuestManagerUI).GetField("questTexts", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, texts);
        if (questButton == null)
            questButton = Make.Prefab("QuestButton", p =>
            {
                QuestButton qb = p.AddComponent<QuestButton>();
                p.AddComponent<Image>();
                p.AddComponent<Button>().onClick.AddListener(qb.SelectQuestButton);
                qb.defaultIcons = Icons();
                qb.Icon = Make.Image("Icon", p.transform);
                qb.Title = Make.Text("Title", p.transform);
                qb.Description = Make.Text("Description", p.transform);
            });
        ui.QuestButton_Prefab = questButton;
        return ui;
    }
}
