// The camp scene `Base`: BaseManager's buildings, guild gold, daily quests, save/load/reset, the camp traders; and `characters` registered.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Maps each scene name to the method that builds its objects: "Base" to BuildBase below and
    /// "characters" to CharactersScene.Build.
    /// </summary>
    static partial void RegisterCamp()
    {
        Add("Base", BuildBase);
        Add("characters", CharactersScene.Build);
    }

    /// <summary>
    /// The order here is the building index. Entry i becomes the button Building_&lt;id&gt;, is
    /// passed as i to ButtBuildingAnimation and sits at buildingsDB[i], so entry 0, "base", becomes
    /// def_building. These twelve ids are a subset of the seventeen in SavingData.buildings, which
    /// also lists shop, hsptl, map, boat and arts.
    /// </summary>
    static readonly string[] campBuildings = { "base", "war", "arch", "wzrd", "hunt", "bers", "necr", "trader", "blacksmith", "animals", "attributes", "bestiary" };

    /// <summary>
    /// Builds the camp scene's objects and binds their buttons to BaseManager. Any listener that
    /// calls bm can only be attached after bm is declared, so some listeners are added later than
    /// their buttons.
    /// </summary>
    static void BuildBase()
    {
        // Kept in es so that BaseManager.ES can be set once bm exists.
        EventSystem es = Make.Go<EventSystem>("EventSystem");
        Make.Go<KeyBinding>("KeyBinding");
        // The popup layer gets a canvas of its own, built before the main canvas.
        CampKit.Popups();
        QuestManager qm = Make.Go<QuestManager>("QuestManager");
        qm.gameObject.AddComponent<QuestList>();
        // Three mob entries, each taken from a Mob_ prefab with its level: rat 3, skeleton 6,
        // zombie 12. The class list and the location list below also hold three entries each.
        qm.mobsNames = new List<Mob> { CampKit.Mob("rat", 3), CampKit.Mob("skeleton", 6), CampKit.Mob("zombie", 12) };
        qm.mobClasses = new List<Mob.MobClassess> { Mob.MobClassess.animal, Mob.MobClassess.undead, Mob.MobClassess.humanoid };
        qm.locationsArray = new List<Locations> { Locations.catacombs, Locations.crypt, Locations.prison };

        // The two trader objects and the closed-trader object are children of Camp, so
        // deactivating Camp also hides them.
        LocationManager_Camp camp = Make.Go<LocationManager_Camp>("Camp");
        camp.TraderObjs = new[] { Make.Go("Trader", camp.transform), Make.Go("Blacksmith", camp.transform) };
        camp.Trader_ifDisabled = Make.Go("TraderClosed", camp.transform);

        GameObject canvas = Make.Go("Canvas");
        canvas.AddComponent<Canvas>();
        MenuKit.Fading(canvas.transform);
        OnlineKit.Login();
        // Only the GameObject is kept. The save and load buttons further down are placed under its
        // child SaveLoad, which is looked up by name.
        GameObject settings = MenuKit.Settings(canvas.transform).gameObject;
        Help help = Make.Go<Help>("Help", canvas.transform);
        help.TextBox = Make.Go("HelpBox", help.transform, false);
        help.helpText = Make.Text("HelpText", help.TextBox.transform);
        // Clicking this button also calls bm._UpdDefGamepad(1); that listener is added once bm
        // exists. HelpClose calls the same method with 0.
        Button helpButton = Make.Button("HelpButton", help.transform, () => help.HelpShow("tuts_base"));
        BaseChangelog log = Make.Go<BaseChangelog>("Changelog", canvas.transform);
        log.ChangelogOBJ = Make.Go("ChangelogWindow", log.transform, false);
        log.changelogText = Make.Text("ChangelogText", log.ChangelogOBJ.transform);

        BaseManager bm = Make.Go<BaseManager>("BaseManager", canvas.transform);
        bm.ES = es;
        bm.canvasGO = canvas;
        // This listener is added here, not where the button is made, because bm is only declared
        // now. The lambda reads bm when the click happens.
        helpButton.onClick.AddListener(() => bm._UpdDefGamepad(1));
        Make.Button("HelpClose", help.TextBox.transform, () => bm._UpdDefGamepad(0), "X");
        bm.SettingsGO = settings;
        // An empty array rather than null, like days and bonuses below, so BaseManager receives
        // empty arrays instead of missing ones.
        bm.buildButtonsDB = new Button[0];
        Transform top = Make.Go("TopBar", canvas.transform).transform;
        bm.txt_coins = Make.Text("CoinsText", top);
        bm.txt_coins.gameObject.AddComponent<Animator>();
        bm.txt_gems = Make.Text("GemsText", top);
        bm.txt_gems.gameObject.AddComponent<Animator>();
        bm.coinsMainPosition = new Vector2(-300, 0);

        Transform list = Make.Go("Buildings", canvas.transform).transform;
        bm.buildingsDB = new List<Building>();
        for (int i = 0; i < campBuildings.Length; i++)
        {
            // A copy for each pass of the loop. Without it, every lambda would capture the single
            // loop variable i, and after the loop every button would pass 12, one past the last
            // index.
            int index = i;
            Building b = Make.Button("Building_" + campBuildings[i], list, () => bm.ButtBuildingAnimation(index)).gameObject.AddComponent<Building>();
            b.nameID = campBuildings[i];
            b.icon = Make.Sprite("bld_" + campBuildings[i]);
            b.iconImage = b.GetComponent<Image>();
            b.levels = new Building.Level[5];
            for (int l = 0; l < b.levels.Length; l++)
                b.levels[l] = new Building.Level { price = 500 << l };
            bm.buildingsDB.Add(b);
        }

        Transform details = Make.Go("Details", canvas.transform).transform;
        bm.nameText = Make.Text("BuildingName", details);
        bm.descText = Make.Text("BuildingDescr", details);
        bm.updText = Make.Text("BuildingUpd", details);
        bm.iconImage = Make.Image("BuildingIcon", details);
        Button buy = Make.Button("ButtonBuy", details, bm.ButBuy);
        bm.butBuyText = Make.Text("BuyText", buy.transform);
        bm.butPriceText = Make.Text("PriceText", details);
        bm.butTimeText = Make.Text("TimeText", details);
        Make.Button("ButtonNext", canvas.transform, bm.ButNext, "NEXT");
        Make.Button("ButtonSettings", canvas.transform, () => bm.ShowSettings(true), "SETTINGS");
        Make.Button("ButtonExit", canvas.transform, bm.ButtonShowExitWarning, "EXIT");
        Make.Button("ButtonLeaderboard", canvas.transform, bm.ShowLeadership, "LEADERBOARD");
        Make.Button("ButtonAchievements", canvas.transform, bm.ShowAchievements, "ACHIEVEMENTS");
        Make.Button("ButtonComunity", canvas.transform, bm.Comunity, "COMMUNITY");
        Make.Button("ButtonSupport", canvas.transform, bm.SupportMessage, "SUPPORT");
        bm.bestiaryButton = Make.Go("ButtonBestiary", canvas.transform);
        InterfaceKit.Camp(canvas.transform, bm);

        // The gold button collects gold through GetCurGold. goldGo is a coin prefab that
        // CampKit.Coin aims at (-400, 300), because its type is Coins.
        bm.btnGold = Make.Button("ButtonGold", canvas.transform, bm.GetCurGold);
        bm.btnGold.gameObject.AddComponent<Animator>();
        bm.imgGold = Make.Image("GoldFill", bm.btnGold.transform);
        bm.txtGold = Make.Text("GoldText", bm.btnGold.transform);
        bm.goldGo = CampKit.Coin("GoldCoin", MoneyType.Coins);

        // Transform.Find checks only the direct children of settings, matching by name.
        Transform save = settings.transform.Find("SaveLoad");
        Make.Button("ButtonLocalSave", save, bm.LocalSave, "SAVE");
        Make.Button("ButtonLocalLoad", save, bm.LocalLoad, "LOAD");
        Make.Button("ButtonCloudSave", save, bm.CloudSave, "CLOUD SAVE");
        Make.Button("ButtonCloudLoad", save, bm.CloudLoad, "CLOUD LOAD");
        Make.Button("ButtonReset", save, () => bm.ButResetWarning(true), "RESET");
        Make.Button("ButtonSettingsClose", settings.transform, () => bm.ShowSettings(false), "CLOSE");

        bm.Warning = Make.Go("ResetWarning", canvas.transform);
        // Each warning window gets YES and NO buttons bound to bm. CloseLoadWarning handles the
        // load-cancel button, the not-found OK button and the save-complete OK button alike.
        Make.Button("ButtonResetConfirm", bm.Warning.transform, bm.ButResetAll, "YES");
        Make.Button("ButtonResetCancel", bm.Warning.transform, () => bm.ButResetWarning(false), "NO");
        bm.ExitWindow = Make.Go("ExitWindow", canvas.transform);
        Make.Button("ButtonExitConfirm", bm.ExitWindow.transform, bm.ExitButton, "YES");
        Make.Button("ButtonExitCancel", bm.ExitWindow.transform, bm.ExitCancel, "NO");
        bm.LoadGameWarning = Make.Go("LoadWarning", canvas.transform);
        Make.Text("LoadWarningText", bm.LoadGameWarning.transform);
        Make.Button("ButtonLoadConfirm", bm.LoadGameWarning.transform, bm.LoadComplete, "YES");
        Make.Button("ButtonLoadCancel", bm.LoadGameWarning.transform, bm.CloseLoadWarning, "NO");
        bm.LoadGameNotFoundWarning = Make.Go("LoadNotFound", canvas.transform);
        // The not-found text holds both an English and a Russian string, for SimpleTextLanguage to
        // choose from.
        SimpleTextLanguage notFound = Make.Text("LoadNotFoundText", bm.LoadGameNotFoundWarning.transform).gameObject.AddComponent<SimpleTextLanguage>();
        notFound.txt_EN = "No save found";
        notFound.txt_RU = "Сохранение не найдено";
        Make.Button("ButtonLoadNotFoundOk", bm.LoadGameNotFoundWarning.transform, bm.CloseLoadWarning, "OK");
        bm.SaveGameCompleteWarning = Make.Go("SaveComplete", canvas.transform);
        Make.Text("SaveCompleteText", bm.SaveGameCompleteWarning.transform);
        Make.Button("ButtonSaveOk", bm.SaveGameCompleteWarning.transform, bm.CloseLoadWarning);
        bm.InviteWindow = Make.Go("InviteWindow", canvas.transform, false);
        Make.Button("ButtonInviteContinue", bm.InviteWindow.transform, bm.InviteContinue, "JOIN");
        Make.Button("ButtonInviteCancel", bm.InviteWindow.transform, bm.InviteCancel, "NO");
        bm.InviteRateWindow = Make.Go("InviteRateWindow", canvas.transform, false);
        Make.Button("ButtonRateContinue", bm.InviteRateWindow.transform, bm.InviteRateContinue, "RATE");
        Make.Button("ButtonRateCancel", bm.InviteRateWindow.transform, bm.InviteRateCancel, "NO");
        bm.LockScreen = Make.Go("LockScreen", canvas.transform);
        bm.SetComunityScreen = CampKit.Panel("ComunityScreen", canvas.transform, false);
        string[] sites = { "Facebook", "VK", "Forum", "Reddit" };
        for (int i = 0; i < sites.Length; i++)
        {
            // The same per-pass copy as for the buildings, so sites 0 to 3 pass Facebook, VK,
            // Forum and Reddit by index to ComunityConfirm.
            int index = i;
            Make.Button("ButtonComunity" + sites[i], bm.SetComunityScreen.transform, () => bm.ComunityConfirm(index), sites[i].ToUpper());
        }
        Make.Button("ButtonComunityClose", bm.SetComunityScreen.transform, () =>
        {
            // CampKit.Panel made this window with a PRUI_Controller. Its Hide is called before
            // BaseManager's own close.
            bm.SetComunityScreen.GetComponent<PRUI_Controller>().Hide();
            bm.ComunityClose();
        }, "X");
        bm.InviteUltimate = CampKit.Panel("InviteUltimate", canvas.transform);
        bm.UltimateButton = Make.Go("ButtonUltimate", canvas.transform);
        bm.UltimateButton.AddComponent<Animation>();
        bm.DailyXP_go = Make.Go("DailyXP", canvas.transform, false);
        Make.Button("ButtonDailyXPClose", bm.DailyXP_go.transform, bm.DailyClose, "OK");
        bm.days = new Text[0];
        bm.bonuses = new Text[0];
        bm.scroll_ult = Make.Go<Scrollbar>("ScrollUlt", canvas.transform);
        bm.buildingsScrollBG_X = Make.Go<Scrollbar>("ScrollBuildingsX", canvas.transform);
        bm.buildingsScrollBG_Y = Make.Go<Scrollbar>("ScrollBuildingsY", canvas.transform);
        bm.Changelog = Make.Go<Scrollbar>("ScrollChangelog", canvas.transform);
        bm.BuildDescr = Make.Go<Scrollbar>("ScrollDescr", canvas.transform);
        // Set after the building loop, since buildingsDB is empty until that loop runs. It is the
        // "base" building.
        bm.def_building = bm.buildingsDB[0].gameObject;

        Button quests = Make.Button("ButtonQuests", canvas.transform, () => bm.ShowDailyQuests(true), "QUESTS");
        bm.NewQuestGo = Make.Go("NewQuests", quests.transform);
        Make.Text("NewQuestsCount", bm.NewQuestGo.transform);
        GameObject daily = CampKit.Panel("DailyQuests", canvas.transform);
        bm.QuestsListObject = daily.transform;
        bm.EverydayQuestsText = Make.Text("DailyTitle", daily.transform);
        bm.EverydayQuestDayText = Make.Text("DailyDay", daily.transform);
        bm.QuestDailyProgress = Make.Image("DailyProgress", daily.transform);
        bm.CompleteGo = Make.Go("DailyAllComplete", daily.transform);
        bm.def_dailyQuestClose = Make.Button("ButtonDailyClose", daily.transform, () => bm.ShowDailyQuests(false), "CLOSE").gameObject;
        bm.QuestsContainer = Make.Go("QuestsContainer", daily.transform).transform;
        // The prefab is built by the same CampKit.QuestRow that fills the three rows created next
        // in QuestsContainer. All of these rows share one floating gem prefab.
        bm.QuestGO_Prefab = Make.Prefab("QuestRow", g => CampKit.QuestRow(g));
        for (int i = 0; i < 3; i++)
            CampKit.QuestRow(Make.Go("QuestRow" + i, bm.QuestsContainer));
    }
}
