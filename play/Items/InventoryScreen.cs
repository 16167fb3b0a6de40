// The inventory screen of the gameplay scenes: InventoryManager with its slots, equipment, details, buttons, usable slots and tabs.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the whole inventory UI in code under one root and wires every control to an
/// InventoryManager callback, or to an InventoryTabs callback for the tab buttons, both on that
/// root.
/// </summary>
public static class InventoryScreen
{
    /// <summary>The screen, inactive as saved; GameManager.ShowInventory opens it. Tab screens 1..2 (stats, quests) are holders for their owners; tab 3 holds a bestiary.</summary>
    public static InventoryManager Build(Transform parent)
    {
        // The third argument is the active flag, as the tab screens below show where only screen 0
        // gets true, so the root starts hidden.
        GameObject root = Make.Go("Inventory", parent, false);
        InventoryManager im = root.AddComponent<InventoryManager>();
        InventoryTabs tabs = root.AddComponent<InventoryTabs>();
        im.QualitiesColors = new[] { Color.white, new Color(1f, 0.5f, 0f), new Color(0.75f, 0.12f, 0f), new Color(0.6f, 0f, 0.7f), new Color(0.15f, 0.75f, 1f), Color.green };
        im.colorArtifacts = new Color(0.9f, 0.8f, 0.2f);
        im.colorUsables = new Color(0.3f, 0.8f, 0.3f);
        im.colorPassives = new Color(0.3f, 0.5f, 0.9f);
        im.defaultSprite = Make.Sprite("slot");
        im.lockIcon = Make.Sprite("lock");

        string[] tabNames = { "Inventory", "Stats", "Quests", "Bestiary" };
        tabs.buttons = new Animator[4];
        tabs.inventoryScreens = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // The loop variable of a for loop is shared by all iterations, so each lambda needs
            // its own copy; without it every tab button would call ChangeTab(4).
            int index = i;
            // The Animator sits on the button's own game object and is what the tabs array keeps,
            // not the Button.
            tabs.buttons[i] = Make.Button("InvTab_" + tabNames[i], root.transform, () => tabs.ChangeTab(index), tabNames[i]).gameObject.AddComponent<Animator>();
            tabs.inventoryScreens[i] = Make.Go("InvScreen_" + tabNames[i], root.transform, i == 0);
        }
        // The bestiary is built inside tab screen 3, so it shows and hides with that tab rather
        // than on its own.
        BestiaryUI bestiary = InterfaceKit.Bestiary(tabs.inventoryScreens[3].transform);
        bestiary.showBG = false;
        // With its own background off and its UI forced active, the bestiary is visible whenever
        // its tab holder is.
        bestiary.UI.SetActive(true);
        tabs.bestiaryOSA = bestiary.OSA;
        tabs.notReadyScreen = Make.Go("InvNotReady", root.transform, false);
        tabs.QuestDescription = Make.Go("InvQuestDescription", root.transform, false);
        tabs.B_Long = Make.Image("InvB_Long", root.transform);
        tabs.Y_Long = Make.Image("InvY_Long", root.transform);
        // Every widget from here down is parented under tab screen 0, so switching tabs hides the
        // whole bag, equipment and details at once.
        Transform screen = tabs.inventoryScreens[0].transform;

        ScrollRect bag = Make.Go<ScrollRect>("InvBag", screen);
        im.invSizeRect = Make.Go("InvBagContent", bag.transform).AddComponent<RectTransform>();
        // Assigning the content is what lets the ScrollRect move the slot grid.
        bag.content = im.invSizeRect;
        im.VerticalBar = Make.Go<Scrollbar>("InvBagBar", screen);
        // The array length is the numeric value of InventorySize.giant, and one slot object is
        // made for each entry.
        im.inventoryMain = new Image[(int)InventorySize.giant];
        for (int i = 0; i < im.inventoryMain.Length; i++)
        {
            int index = i;
            // Left clicks arrive through the Button's onClick; the RightClick component below adds
            // the middle and right buttons.
            im.inventoryMain[i] = Slot("InvSlot_" + i, im.invSizeRect, () => im.OnSlotDown(index));
            RightClick rc = im.inventoryMain[i].gameObject.AddComponent<RightClick>();
            // The left click event is left empty but not null, because the slot's Button already
            // handles left clicks.
            rc.leftClick = new UnityEngine.Events.UnityEvent();
            rc.middleClick = new UnityEngine.Events.UnityEvent();
            rc.middleClick.AddListener(() => im.OnSlotDown_MiddleClick(index));
            rc.rightClick = new UnityEngine.Events.UnityEvent();
            rc.rightClick.AddListener(() => im.OnSlotDown_RightClick(index));
            // a selected slot scrolls the bag to its row (gamepad)
            EventTrigger.Entry select = new EventTrigger.Entry { eventID = EventTriggerType.Select };
            // Integer division gives the row: slot 9 gives 9 / 4 = 2, the third row counting from
            // zero.
            select.callback.AddListener(d => im.OnSelectMoveVerticalBar(index / 4));
            im.inventoryMain[i].gameObject.AddComponent<EventTrigger>().triggers.Add(select);
        }
        string[] equipNames = { "Ring", "Head", "Amulet", "Shield", "Body", "Weapon" };
        im.equips = new Image[6];
        for (int i = 0; i < 6; i++)
        {
            int index = i;
            // Equipment slots pass indices 0 to 5 in the order of equipNames, so index 0 is Ring
            // and 5 is Weapon.
            im.equips[i] = Slot("InvEquip_" + equipNames[i], screen, () => im.OnEquipDown(index));
        }
        im.Art_buts = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            // Artifact slots continue the same OnEquipDown numbering at 6, 7 and 8, and keep the
            // Button that Slot's returned Image shares a game object with.
            im.Art_buts[i] = Slot("InvArt_" + i, screen, () => im.OnEquipDown(6 + index)).GetComponent<Button>();
            Make.Image("Icon", im.Art_buts[i].transform);
            im.Art_buts[i].gameObject.AddComponent<TipOnSelect>().text_EN = "Build the artifacts workshop";
        }
        im.DefaultHeadIcon = Make.Image("InvDefaultHead", screen);
        im.DefaultBodyIcon = Make.Image("InvDefaultBody", screen);
        im.DefaultLeftHandIcon = Make.Image("InvDefaultLeftHand", screen);
        im.DefaultRightHandIcon = Make.Image("InvDefaultRightHand", screen);

        im.detImage = Make.Image("InvDetImage", screen);
        Make.Image("Border", im.detImage.transform);
        im.detTitle = Make.Text("InvDetTitle", screen);
        im.detClass = Make.Text("InvDetClass", screen);
        im.detStats1 = Make.Text("InvDetStats1", screen);
        im.detStats2 = Make.Text("InvDetStats2", screen);
        im.detStats3 = Make.Text("InvDetStats3", screen);
        im.detStats4 = Make.Text("InvDetStats4", screen);
        im.det_EfListTitle = Make.Text("InvEffectsTitle", screen, "Effects").gameObject;
        im.EffectsScrollDarkBg = Make.Image("InvEffectsBg", screen);
        // The details text goes inside a ContentSizeFitter under the dark background, so the
        // container grows with the text it holds.
        im.EffectsContainer = Make.Go<ContentSizeFitter>("InvEffects", im.EffectsScrollDarkBg.transform).transform;
        im.detDetails = Make.Text("InvDetDetails", im.EffectsContainer);
        im.EffectsPreviewContainer = Make.Go("InvEffectsPreview", screen).transform;
        // Two separate prefabs from the same builder, one for the effect list and one for the
        // preview container.
        im.EffectGO = EffectPrefab("_InvEffect");
        im.EffectPreviewGo = EffectPrefab("_InvEffectPreview");
        im.itemSlotCount = Make.Prefab("_InvSlotCount", go => Make.Text("Count", go.transform));
        im.inputTips_pc = Make.Text("InvInputTipsPC", screen, "LMB: select, RMB: equip or use, MMB: drop").gameObject;

        im.butEquip = Make.Button("InvEquipButton", screen, im.EquipThisItemButton, "Equip");
        im.butDrop = Make.Button("InvDropButton", screen, im.DropItemButton, "Drop");
        im.butSell = Make.Button("InvSellButton", screen, im.SellThisButton, "Sell");
        im.butSellAll = Make.Button("InvSellAllButton", screen, im.SellAllItems, "Sell all");
        im.butUse = Make.Button("InvUseButton", screen, im.UseItem, "Use");
        // Both destroy buttons open the warning first; the actual destroy waits for the Yes button
        // of that panel.
        im.butDestroy = Make.Button("InvDestroyButton", screen, im.DestroyWarningButton, "Destroy");
        im.butDestroyAll = Make.Button("InvDestroyAllButton", screen, im.DestroyALL_WarningButton, "Destroy all");
        im.usSlots = new Button[4];
        for (int i = 0; i < im.usSlots.Length; i++)
        {
            int index = i;
            // Each usable slot reports its own index, 0 to 3, and gets children Bg, Icon, a Count
            // text inside CountBg, and Selected.
            im.usSlots[i] = Make.Button("InvUsableSlot_" + i, screen, () => im.SetUsableSlotButton(index));
            Make.Image("Bg", im.usSlots[i].transform);
            Make.Image("Icon", im.usSlots[i].transform);
            Make.Text("Count", Make.Go("CountBg", im.usSlots[i].transform).transform);
            Make.Image("Selected", im.usSlots[i].transform);
        }
        // The warning panel starts hidden, and its Yes and No buttons end in DestroyWarningConfirm
        // or DestroyWarningCancel.
        im.DestroyWarning = Make.Go("InvDestroyWarning", screen, false);
        Make.Text("Text", im.DestroyWarning.transform);
        Make.Button("InvDestroyConfirm", im.DestroyWarning.transform, im.DestroyWarningConfirm, "Yes");
        Make.Button("InvDestroyCancel", im.DestroyWarning.transform, im.DestroyWarningCancel, "No");

        im.bar_HP = Make.Image("InvHPBar", screen);
        im.bar_MP = Make.Image("InvMPBar", screen);
        im.txt_HP = Make.Text("InvHPText", screen);
        im.txt_MP = Make.Text("InvMPText", screen);
        im.txt_Coins = Make.Text("InvCoinsText", screen);
        im.txt_Gems = Make.Text("InvGemsText", screen);
        // The coin and gem texts each get an Animator on their own game object, kept on the
        // manager.
        im.anim_Coins = im.txt_Coins.gameObject.AddComponent<Animator>();
        im.anim_Gems = im.txt_Gems.gameObject.AddComponent<Animator>();
        return im;
    }

    // a slot: its button, the quality border as child 0 (the item icon becomes child 1)
    static Image Slot(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        Button b = Make.Button(name, parent, onClick);
        Image border = Make.Image("Border", b.transform);
        // The quality border stays hidden until a slot shows an item.
        border.gameObject.SetActive(false);
        // The slot is handed back as the Button's Image, so callers reach the Button through
        // GetComponent, as the artifact slots do.
        return b.GetComponent<Image>();
    }

    /// <summary>
    /// A prefab whose ItemEffectContainer gets its Icon, Title and Description children filled in,
    /// shared by both effect lists.
    /// </summary>
    static GameObject EffectPrefab(string name)
    {
        return Make.Prefab(name, go =>
        {
            ItemEffectContainer c = go.AddComponent<ItemEffectContainer>();
            c.Icon = Make.Image("Icon", go.transform);
            c.Title = Make.Text("Title", go.transform);
            c.Description = Make.Text("Description", go.transform);
        });
    }
}
