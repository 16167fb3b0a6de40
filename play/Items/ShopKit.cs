// The hub shop of the scene `characters` (ItemsShopManager): tabs, loadout slots, item list, equipment, pets, gems to gold, the buy button prefab.
using UnityEngine;
using UnityEngine.UI;

public static class ShopKit
{
    /// <summary>
    /// Cache for the list-entry prefab. It is static, so every call to Shop hands out the same
    /// asset instead of building a new one.
    /// </summary>
    static GameObject buyButton;

    /// <summary>The shop's list entry (BuyButton): title, description, price, equip state, icons.</summary>
    public static GameObject BuyButton
    {
        get
        {
            // The prefab is built only when the cache is null. Unity's overloaded == also reports
            // a destroyed object as null, so a prefab destroyed since the last access is built
            // again here.
            if (buyButton == null)
                buyButton = Make.Prefab("BuyButton", g =>
                {
                    g.AddComponent<Image>();
                    g.AddComponent<Button>();
                    BuyButton b = g.AddComponent<BuyButton>();
                    b.Icon = Make.Image("Icon", g.transform);
                    b.Title = Make.Text("Title", g.transform);
                    b.Description = Make.Text("Description", g.transform);
                    b.GemsIcon = Make.Image("GemsIcon", g.transform);
                    // Price is a child of GemsIcon, so switching the gems icon off also hides the
                    // price.
                    b.Price = Make.Text("Price", b.GemsIcon.transform);
                    b.EquipState = Make.Text("EquipState", g.transform);
                });
            return buyButton;
        }
    }

    /// <summary>The hub shop beside the character screen, with the items database it looks up.</summary>
    public static ItemsShopManager Shop(Transform parent)
    {
        // Instantiate names the copy with a "(Clone)" suffix; the rename gives it the plain name
        // ItemsDB.
        Object.Instantiate(Resources.Load("ItemsDB"), parent).name = "ItemsDB";
        ItemsShopManager shop = Make.Go<ItemsShopManager>("ItemsShop", parent);
        Transform t = shop.transform;
        // The shop holds the shared prefab asset itself, not a copy made for this shop.
        shop.BuyButtonGO = BuyButton;
        shop.SfxOpenShop = Make.Clip("shop_open");
        shop.SfxCloseShop = Make.Clip("shop_close");
        shop.SfxGoldShop = Make.Clip("shop_gold");
        shop.SfxBuyItem = Make.Clip("shop_buy");
        shop.Title = Make.Text("ShopTitle", t);
        shop.BuyGemsAdsWarn = Make.Text("ShopHint", Make.Go("ShopHintBox", t).transform);

        // One tab per ShopTabs name, in declaration order, so tab i calls TabButton(i) for the
        // i-th enum member.
        string[] names = System.Enum.GetNames(typeof(ItemsShopManager.ShopTabs));
        shop.tabs = new Image[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Each lambda gets its own copy of the index. A for loop variable is one variable
            // shared by all iterations, so capturing i would make every tab call
            // TabButton(names.Length).
            int index = i;
            shop.tabs[i] = Make.Button("ShopTab_" + names[i], t, () => shop.TabButton(index), names[i].ToUpper()).image;
        }
        // These markers sit on tabs 2 and 6, which requires ShopTabs to have at least seven names;
        // with fewer, the array access throws.
        shop.NewUsables = Make.Text("NewUsables", shop.tabs[2].transform, "!");
        shop.NewArts = Make.Text("NewArts", shop.tabs[6].transform, "!");

        shop.AttributesScreen = Make.Go("AttributesScreen", t);
        shop.InventorySlotsScreen = Make.Go("InventorySlotsScreen", t);
        // Eight loadout buttons; button k calls SlotBut(k) for k from 0 to 7.
        shop.slots = new Button[8];
        for (int i = 0; i < 8; i++)
        {
            int index = i;
            shop.slots[i] = Make.Button("ShopSlot" + i, shop.InventorySlotsScreen.transform, () => shop.SlotBut(index));
            Make.Image("Icon", shop.slots[i].transform);
        }

        shop.EquipmentShopScreen = Make.Go("EquipmentShopScreen", t);
        // The first half holds the four slot buttons and the second half their default icons,
        // offset by four. For example, Weapon at i = 2 puts its button in equip[2] and its
        // DefaultIcon image in equip[6].
        GameObject[] equip = new GameObject[8];
        // This order fixes the index passed to ShowEquipmentShop: Head 0, Body 1, Weapon 2,
        // SecondWeapon 3.
        string[] slots = { "Head", "Body", "Weapon", "SecondWeapon" };
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            Button b = Make.Button("Equip_" + slots[i], shop.EquipmentShopScreen.transform, () => shop.ShowEquipmentShop(index));
            Make.Image("Icon", b.transform);
            Make.Text("Durability", b.transform);
            Make.Go("New", b.transform);
            equip[i] = b.gameObject;
            equip[i + 4] = Make.Image("DefaultIcon", b.transform).gameObject;
        }
        shop.HeadButton = equip[0];
        shop.BodyButton = equip[1];
        shop.WeaponButton = equip[2];
        shop.SecondWeaponButton = equip[3];
        shop.HeadDefaultIcon = equip[4];
        shop.BodyDefaultIcon = equip[5];
        shop.WeaponDefaultIcon = equip[6];
        shop.SecondDefaultIcon = equip[7];

        shop.PetStatsScreen = Make.Go("PetStatsScreen", t);
        Make.Button("ButtonPetsList", shop.PetStatsScreen.transform, shop.ShowPetsList, "PETS");
        // The hiring window's text, icon and buttons are children of the HiringController object,
        // so hiding it hides them all.
        shop.HiringScreen = Window("PetHiring", t).AddComponent<HiringController>();
        shop.HiringScreen.Title = Make.Text("PetHiringTitle", shop.HiringScreen.transform);
        shop.HiringScreen.Stats = Make.Text("PetHiringStats", shop.HiringScreen.transform);
        shop.HiringScreen.Price = Make.Text("PetHiringPrice", shop.HiringScreen.transform);
        shop.HiringScreen.Icon = Make.Image("PetHiringIcon", shop.HiringScreen.transform);
        // Hiring confirms through WarningComplete, the same handler as the yes button of
        // BuyWarning.
        Make.Button("ButtonHirePet", shop.HiringScreen.transform, shop.WarningComplete, "HIRE");
        Make.Button("ButtonHireClose", shop.HiringScreen.transform, shop.Button_CloseHiringScreen, "X");
        // The hiring window starts switched off, unlike the other Window objects built here, which
        // stay active.
        shop.HiringScreen.gameObject.SetActive(false);

        shop.Shop = Window("Shop", t);
        shop.ScrollContentTransform = Make.Go<RectTransform>("ShopContent", shop.Shop.transform);
        // The grid layout places the entries instantiated into ShopContent.
        shop.ScrollContentTransform.gameObject.AddComponent<GridLayoutGroup>();
        shop.ScrollShop = Make.Go<Scrollbar>("ShopScroll", shop.Shop.transform);
        shop.ScrollDescr = Make.Go<Scrollbar>("ShopDescrScroll", shop.Shop.transform);
        Make.Button("ButtonCloseShop", shop.Shop.transform, () => Close(shop, shop.Shop), "X");

        shop.CrystalShop = Window("CrystalShop", t);
        shop.CrystalsContentTransform = Make.Go<RectTransform>("CrystalsContent", shop.CrystalShop.transform);
        shop.CrystalsContentTransform.gameObject.AddComponent<GridLayoutGroup>();
        shop.ScrollGems = Make.Go<Scrollbar>("GemsScroll", shop.CrystalShop.transform);
        // Both conversion buttons are placed inside the crystals content grid, so they are laid
        // out alongside the other entries there. Their labels are fixed text set here.
        shop.goldButton = Make.Button("ButtonGemsToGold", shop.CrystalsContentTransform, shop.BuyGoldButton, "15000 GOLD: 100 GEMS");
        shop.goldToGemsButton = Make.Button("ButtonGoldToGems", shop.CrystalsContentTransform, shop.BuyGemsByGoldButton, "80 GEMS: 15000 GOLD");
        shop.DiscountText = Make.Text("DiscountText", shop.CrystalShop.transform).gameObject;
        shop.FreeText = Make.Text("FreeText", shop.CrystalShop.transform).gameObject;
        shop.DisabledText = Make.Text("DisabledText", shop.CrystalShop.transform).gameObject;
        Make.Button("ButtonCloseGems", shop.CrystalShop.transform, () => Close(shop, shop.CrystalShop), "X");

        // All three confirm boxes close through CloseWarning; only their yes handlers differ.
        shop.BuyWarning = Warning("BuyWarning", t, shop.WarningComplete, shop.CloseWarning);
        shop.BuyGoldWarning = Warning("BuyGoldWarning", t, shop.BuyGold, shop.CloseWarning);
        shop.BuyGoldByGemsWarning = Warning("BuyGoldByGemsWarning", t, shop.BuyGemsByGold, shop.CloseWarning);
        return shop;
    }

    // a PRUI window whose hide trigger switches it off
    public static GameObject Window(string name, Transform parent)
    {
        // Unlike the chest panel in ItemsKit, this window is created active.
        GameObject go = Make.Go(name, parent);
        Animator anim = go.AddComponent<Animator>();
        anim.MapTrigger("OnDisable", "Hide");
        // PanelState is left at its defaults, content and active both false. Entering Hide
        // therefore deactivates the window's own object, and leaving Hide does nothing.
        anim.AddStateBehaviour("Hide", ScriptableObject.CreateInstance<MenuKit.PanelState>());
        go.AddComponent<PRUI_Controller>();
        return go;
    }

    // the close button does what the cancel key does in ChoseCharsManager
    static void Close(ItemsShopManager shop, GameObject window)
    {
        // The shop is told it is closing before the window starts its hide.
        shop.ShowShop(false);
        window.GetComponent<PRUI_Controller>().Hide();
    }

    // a confirm box, hidden: its text first, then yes and no
    static GameObject Warning(string name, Transform parent, UnityEngine.Events.UnityAction yes, UnityEngine.Events.UnityAction no)
    {
        // Created inactive. Children are added in a fixed order, text then YES then NO, and each
        // child's name is prefixed with the box name.
        GameObject go = Make.Go(name, parent, false);
        Make.Text(name + "Text", go.transform);
        Make.Button(name + "Yes", go.transform, yes, "YES");
        Make.Button(name + "No", go.transform, no, "NO");
        return go;
    }
}
