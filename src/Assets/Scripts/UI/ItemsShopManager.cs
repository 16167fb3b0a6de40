/*
 * Runs the character's shop and inventory screen. It covers four equipment slots, usable, passive
 * and artifact items, pets, and the gem/gold exchange, all persisted as FileBasedPrefs integers
 * keyed by item name. Awake reads those values once (DefaultItems, then LoadBuyed) into the
 * ItemsDataBase lists and into the per-class equipped-item fields, and then draws the UI from that
 * state. UpdateShopDisplay, ShowEquipmentShop and ShowPetsList rebuild the rows of BuyButton
 * prefabs under ScrollContentTransform, and append "~" and the entry's source-array index to each
 * row's object name. A click on a row (BuyItemButton, BuyEquipmentButton, BuyPetButton) or on an
 * inventory slot (SlotBut) stores that index and then either changes the prefs at once or opens
 * BuyWarning, and WarningComplete later charges or refunds gems and redraws. The shared index
 * field, tab and equipmentTab therefore have to keep their values between the click that opens a
 * confirmation and the confirmation itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SmartLocalization;
using InControl; 

/// <summary>
/// Scene component that drives the shop screen. Other scripts reach it through the static Instance,
/// which Awake assigns, so a second copy in the scene would replace the first one as Instance.
/// </summary>
public class ItemsShopManager : MonoBehaviour
{
    /// <summary>
    /// Tab currently shown. Its integer value indexes the tabs image array in UpdateTabsImages and
    /// ShowShop. WarningComplete branches on it to decide what a confirmation buys, so it must not
    /// change while BuyWarning is open. Awake resets it to Attributes whatever the inspector holds.
    /// </summary>
    public ShopTabs tab = ShopTabs.Attributes;
    /// <summary>
    /// Equipment category the list was last built for by ShowEquipmentShop. BuyEquipmentButton and
    /// WarningComplete read it to pick the array that index points into, so it has to match the
    /// rows currently on screen.
    /// </summary>
    private equipmentTypes equipmentTab;
    /// <summary>
    /// The categories map to ShowEquipmentShop's index argument through its if chain (Head 0, Body
    /// 1, Weapon 2, SecondWeapon 3), not through a cast, so reordering the members does not change
    /// which list a button opens.
    /// </summary>
    private enum equipmentTypes
    {
        Head,
        Body,
        Weapon,
        SecondWeapon
    }

    /// <summary>
    /// Title is the heading of the list panel. Each list builder rewrites it, and so does
    /// UpdateShopDisplay for the Equipment, Usables, Passives, Artifacts and Pets tabs.
    /// </summary>
    [Header("UIs")]
    public Text Title;
    /// <summary>
    /// Footer text reused for several messages: the found counts ("found x out of y"), the pet
    /// tutorial text, or the ads notice on the crystal page. The code shows or hides the whole
    /// footer by toggling its parent object, usually following Shop's active state.
    /// </summary>
    public Text BuyGemsAdsWarn;
    /// <summary>
    /// Badges for newly unlocked usables and artifacts. Awake shows them from the "NewUsable" and
    /// "NewArts" prefs, and UpdateShopDisplay clears them, together with their prefs, when the
    /// matching tab is opened.
    /// </summary>
    public Text NewUsables;
    public Text NewArts;
    /// <summary>
    /// Pet hire panel. BuyPetButton opens it for a pet that is not owned yet, and
    /// Button_CloseHiringScreen hides it through its PRUI_Controller component.
    /// </summary>
    public HiringController HiringScreen;

    /// <summary>
    /// EquipmentShopScreen is the four-slot equipment panel shown on the Equipment tab; its slot
    /// buttons open the item lists through ShowEquipmentShop with indexes 0 to 3.
    /// </summary>
    [Header("Equipment")]
    public GameObject EquipmentShopScreen;
    /// <summary>
    /// UpdateEquipmentSlots reads each slot button by child position. Child 0 holds the Image for
    /// the equipped icon, child 2 the new-item badge, and the first Text found under the button
    /// shows durability, so the hierarchy must keep that order.
    /// </summary>
    public GameObject HeadButton;
    public GameObject BodyButton;
    public GameObject WeaponButton;
    public GameObject SecondWeaponButton;
    /// <summary>
    /// Placeholder icons shown while a slot is empty. The colour of HeadDefaultIcon's Image is also
    /// used to tint locked rows in all four equipment lists, not just the head list.
    /// </summary>
    public GameObject HeadDefaultIcon;
    public GameObject BodyDefaultIcon;
    public GameObject WeaponDefaultIcon;
    public GameObject SecondDefaultIcon;
    /// <summary>
    /// Equipped items, meaning the entry whose pref value is above 100; null means the slot is
    /// empty. Head and Body are kept once for every class. Weapons and second weapons have one
    /// field per class, so each class keeps its own loadout.
    /// </summary>
    SO_ItemHead Head;
    SO_ItemBody Body;
    /// <summary>
    /// The per-class fields are chosen by ChoseCharsManager.classIndex, 0 WARRIOR through 5
    /// NECROMANCER, in UpdateEquipmentSlots, BuyEquipmentButton and WarningComplete. There is no
    /// BERSERKER second-weapon field, which matches the second slot being disabled for class 4.
    /// </summary>
    SO_ItemWeapon Weapon_WARRIOR;
    SO_ItemShield SecondWeapon_WARRIOR;
    SO_ItemWeapon Weapon_ARCHER;
    SO_ItemShield SecondWeapon_ARCHER;
    SO_ItemWeapon Weapon_WIZARD;
    SO_ItemShield SecondWeapon_WIZARD;
    SO_ItemWeapon Weapon_HUNTER;
    SO_ItemShield SecondWeapon_HUNTER;
    SO_ItemWeapon Weapon_BERSERKER;
    SO_ItemWeapon Weapon_NECROMANCER;
    SO_ItemShield SecondWeapon_NECROMANCER;

    /// <summary>
    /// AttributesScreen and the panels below it are swapped by UpdateShopDisplay according to tab.
    /// PetStatsScreen is switched off at the start of each refresh and switched back on for the
    /// Pets tab alone.
    /// </summary>
    [Header("Objects")]
    public GameObject AttributesScreen;
    public GameObject InventorySlotsScreen;
    public GameObject PetStatsScreen;
    /// <summary>
    /// Scrolling list panel. Besides its visibility, WarningComplete checks its active state to
    /// tell a purchase from the list (active) from a sell-back out of an inventory slot (inactive).
    /// </summary>
    public GameObject Shop;
    /// <summary>
    /// Confirmation dialog, filled by ShowWarning and hidden by WarningComplete or CloseWarning.
    /// TabButton ignores tab clicks while this dialog or BuyGoldWarning is open.
    /// </summary>
    public GameObject BuyWarning;
    /// <summary>
    /// Confirmations for the two exchanges: BuyGoldWarning is shown before BuyGold and
    /// BuyGoldByGemsWarning before BuyGemsByGold; CloseWarning hides both.
    /// </summary>
    public GameObject BuyGoldWarning;
    public GameObject BuyGoldByGemsWarning;
    /// <summary>
    /// Gem and exchange page shown on the Crystals tab. Update uses its visibility to decide which
    /// scrollbar the stick moves and which help key the Y button opens.
    /// </summary>
    public GameObject CrystalShop;
    /// <summary>
    /// Parent of the generated BuyButton rows. Code sets its GridLayoutGroup cell size, its height
    /// and its position, and the gamepad navigation links follow its child order.
    /// </summary>
    public RectTransform ScrollContentTransform;
    /// <summary>
    /// Parent of the crystal page entries. These are scene objects rather than generated rows;
    /// UpdateShopDisplay sizes this container at 130 units per child and GamepadGemsSelection links
    /// them.
    /// </summary>
    public RectTransform CrystalsContentTransform;
    /// <summary>
    /// Inventory slot buttons. DrawSlots reads slots[0] through slots[7], so the array needs at
    /// least eight entries, each with an Image as child 0 that shows the item icon.
    /// </summary>
    public Button[] slots;
    /// <summary>
    /// Tab images in ShopTabs order. Awake hides entries 1, 4 and 6 until their building prefs
    /// allow them, UpdateTabsImages colours them, and ShowShop selects one by tab value.
    /// </summary>
    public Image[] tabs;
    /// <summary>
    /// Exchange buttons. goldButton turns 100 gems into 15000 money and is clickable from 100 gems.
    /// goldToGemsButton turns 15000 money into 80 gems, is shown when "Ultimate" is 1, and is
    /// clickable from 15000 money.
    /// </summary>
    public Button goldButton;
    public Button goldToGemsButton;
    /// <summary>
    /// Labels on the crystal page. Awake hides DiscountText and FreeText and shows DisabledText;
    /// the Crystals tab hides DiscountText again on every refresh.
    /// </summary>
    public GameObject DiscountText;
    public GameObject FreeText;
    public GameObject DisabledText;

    /// <summary>
    /// SfxOpenShop and SfxCloseShop play from ShowShop and the list builders, SfxGoldShop after
    /// either exchange, and SfxBuyItem after a confirmed warning. Each plays only when an
    /// SFXController exists and Start has already run.
    /// </summary>
    [Header("Audio")]
    public AudioClip SfxOpenShop;
    public AudioClip SfxCloseShop;
    public AudioClip SfxGoldShop;
    public AudioClip SfxBuyItem;

    /// <summary>
    /// BuyButtonGO is the row prefab, instantiated once per list entry. It must carry a Button and
    /// a BuyButton exposing Title, Description, Price, EquipState, GemsIcon, Icon and an effects
    /// array of transforms.
    /// </summary>
    [Header("Prefabs")]
    public GameObject BuyButtonGO;

    /// <summary>
    /// Item catalogue found in the scene by Awake. Its items list is the eight-slot inventory: it
    /// is rebuilt from prefs on each Awake and then changed by purchases and sell-backs. The
    /// itemsHead, itemsBody, itemsWeapon_* and itemsSecondWeapon_* lists hold the equipment found
    /// so far.
    /// </summary>
    private ItemsDataBase SO_ItemsDB;
    private PetUI_controller PetsCtrl;
    /// <summary>
    /// Source-array index of the last clicked row, or the slot position after SlotBut.
    /// WarningComplete reads it later, so nothing may overwrite it between the click and the
    /// confirmation.
    /// </summary>
    private int index;
    /// <summary>
    /// Scroll position of the list, restored at the end of UpdateShopDisplay. ShowShop resets it to
    /// 0. WarningComplete stores the current position before refreshing, so the list does not jump
    /// back to the top after a purchase.
    /// </summary>
    private float containerY;

    /// <summary>
    /// Member order matters. TabButton casts the button's index to this enum and the tabs array is
    /// indexed by it, so 0 Attributes through 6 Artifacts must line up with the tab buttons in the
    /// scene.
    /// </summary>
    public enum ShopTabs
    {
        Attributes, Equipment, Usables, Passives, Pets, Crystals, Artifacts
    }

    /// <summary>
    /// Set in Awake; gives other scripts a reference to the live shop without a scene search.
    /// </summary>
    public static ItemsShopManager Instance;

    /// <summary>
    /// Builds all state in a fixed order: an empty inventory list, default items unlocked, prefs
    /// loaded into the lists and equipped fields, and only then the UI drawn from them. Drawing
    /// before LoadBuyed would show empty slots and an empty equipment panel.
    /// </summary>
    void Awake()
    {
        tab = ShopTabs.Attributes;
        Instance = this;
        // An ItemsDataBase must already be in the scene or the next line throws. The inventory
        // list starts empty so that LoadBuyed can fill it purely from the counts stored in prefs.
        SO_ItemsDB = FindObjectOfType<ItemsDataBase>();
        SO_ItemsDB.items = new List<SO_Item>();
        // Must run before LoadBuyed so that default items already count as unlocked (value 1) when
        // the lists are built.
        DefaultItems();

        PetsCtrl = PetUI_controller.Instance;
        // Creates an instance of the object loaded from Resources under "PetsDB"; the pet code in
        // this class later reads PetsDB.Instance to list, load and price pets.
        Instantiate(Resources.Load("PetsDB"));
        LoadBuyed();
        BuyWarning.SetActive(false);
        BuyGoldWarning.SetActive(false);
        DiscountText.SetActive(false);
        DrawSlots();
        // Runs while initialized is still false, so it draws the slots and the equipment panel
        // without playing the close sound at scene start.
        ShowShop(false);
        UpdateTabsImages();
        // With tab reset to Attributes, this shows the attributes panel and hides the list,
        // equipment and crystal pages, along with the footer.
        UpdateShopDisplay();

        DiscountText.SetActive(false);
        FreeText.gameObject.SetActive(false);
        DisabledText.SetActive(true);

        // The gold-to-gems exchange button appears only for an "Ultimate" value of exactly 1; any
        // other value hides it, and the Crystals tab then skips its money check.
        goldToGemsButton.gameObject.SetActive(FileBasedPrefs.GetInt("Ultimate", 0) == 1);
        BuyGemsAdsWarn.transform.parent.gameObject.SetActive(false);

        NewUsables.gameObject.SetActive(FileBasedPrefs.GetInt("NewUsable", 0) == 1);
        NewArts.gameObject.SetActive(FileBasedPrefs.GetInt("NewArts", 0) == 1);

        // Tabs stay hidden until the building prefs reach a level. Equipment needs
        // "bld_blacksmith" above 0, Pets needs "bld_animals" above 0, and Artifacts needs
        // "bld_arts" above 2, so a value of 2 keeps Artifacts hidden and 3 shows it.
        tabs[1].gameObject.SetActive(FileBasedPrefs.GetInt("bld_blacksmith", 0) > 0);
        tabs[4].gameObject.SetActive(FileBasedPrefs.GetInt("bld_animals", 0) > 0);
        tabs[6].gameObject.SetActive(FileBasedPrefs.GetInt("bld_arts", 0) > 2);
    }

    /// <summary>
    /// Stays false through Awake, and every sound in this class checks it, so the ShowShop(false)
    /// call made during Awake plays no close sound.
    /// </summary>
    bool initialized;
    void Start()
    {
        initialized = true;
    }

    // Update is called once per frame
    void Update()
    {
        // While the item list is visible, the Y button opens the page's help text unless a help
        // box is already up, and the vertical stick scrolls ScrollShop. Scrollbar.value is clamped
        // to 0..1, so with the stick held fully (axis 1) at 60 frames per second the value grows
        // by about 0.017 a frame and crosses the whole range in about a second.
        if (ScrollContentTransform.gameObject.activeInHierarchy)
        {
            if (KeyBinding.GetButtonUp_Y() && !Help.Instance.TextBox.activeInHierarchy)
            {
                // The help key is picked from CrystalShop's visibility, so the gems help is shown
                // if both pages happen to be visible at the same time.
                Help.Instance.HelpShow(CrystalShop.activeInHierarchy ? "tuts_shopGems" : "tuts_shopMain");
            }
            ScrollShop.value += Input.GetAxis("StickVertical") * Time.deltaTime;
        }
        else if (CrystalShop.activeInHierarchy)
        {
            // Crystal page only: the same help handling applies, but the stick moves ScrollGems
            // instead of the item list.
            if (KeyBinding.GetButtonUp_Y() && !Help.Instance.TextBox.activeInHierarchy)
            {
                Help.Instance.HelpShow(CrystalShop.activeInHierarchy ? "tuts_shopGems" : "tuts_shopMain");
            }
            ScrollGems.value += Input.GetAxis("StickVertical") * Time.deltaTime;
        }
    }

    /// <summary>
    /// Marks each default item as unlocked by setting its count pref to 1 when it is 0. Higher
    /// counts and negative equipment values are left alone, so running this on every start keeps
    /// earned progress. Example: a default item with pref 0 becomes 1; as equipment it is then
    /// listed as found but not bought.
    /// </summary>
    void DefaultItems()
    {
        foreach (var defItem in SO_ItemsDB.defaultItems)
        {
            if (FileBasedPrefs.GetInt(defItem.Name, 0) == 0)
            {
                FileBasedPrefs.SetInt(defItem.Name, 1);
            }
        }
    }

    /// <summary>
    /// Goes through ShowShop(false), which redraws the slots and the equipment panel. When the
    /// Equipment tab is current, it then redraws the equipment slot icons and durability texts once
    /// more from the equipped fields.
    /// </summary>
    public void UpdateSlotsScreen()
    {
        ShowShop(false);
        if (tab == ShopTabs.Equipment)
            UpdateEquipmentSlots();
    }

    /// <summary>
    /// Turns pref values into runtime state. For usable, passive and artifact items, a value n
    /// means unlocked with n - 1 copies held, and those copies are added to the inventory list. For
    /// equipment, 0 means not found, 1 to 99 found but not bought, 100 equipped with no durability
    /// left, above 100 equipped with value - 100 durability, and below 0 owned but unequipped with
    /// |value| durability.
    /// </summary>
    void LoadBuyed()
    {
        foreach (var item in SO_ItemsDB.usableItems)
        {
            // Counts down from the stored value while it is above 1, adding value - 1 copies: a
            // value of 3 adds two copies, and 1 or 0 adds none. The inventory list is not capped
            // here, so the stored counts alone decide its length.
            for (int i = FileBasedPrefs.GetInt(item.Name, 0); i > 1; i--)
            {
                SO_ItemsDB.items.Add(item);
            }
        }
        // Passive items follow the same value - 1 copies rule, so a passive bought once and stored
        // as 2 comes back as one inventory entry.
        foreach (var item in SO_ItemsDB.passiveItems)
        {
            for (int i = FileBasedPrefs.GetInt(item.Name, 0); i > 1; i--)
            {
                SO_ItemsDB.items.Add(item);
            }
        }
        // Artifacts follow the same value - 1 copies rule and land in the same inventory list as
        // usables and passives.
        foreach (var item in SO_ItemsDB.artifactItems)
        {
            for (int i = FileBasedPrefs.GetInt(item.Name, 0); i > 1; i--)
            {
                SO_ItemsDB.items.Add(item);
            }
        }
        // Head pieces: any non-zero value puts the item in the found list, which ShowEquipmentShop
        // shows as an unlocked row with details and a click handler.
        foreach (var item in SO_ItemsDB.equipmentHead)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsHead.Add(item);
            }
            // A value above 100 marks the equipped piece. If several pieces in one list are above
            // 100, the later one in the array ends up in the field.
            if (level > 100)
            {
                Head = item;
            }
            else if (level == 100)
            {
                // Exactly 100 is an equipped piece with no durability left. Resetting it to 1
                // leaves it found but not owned, so it has to be bought again, and the field stays
                // null so the slot shows as empty.
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Body armour follows the head rules: the found list, the equipped field above 100, and
        // the reset to 1 at exactly 100.
        foreach (var item in SO_ItemsDB.equipmentBody)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsBody.Add(item);
            }
            if (level > 100)
            {
                Body = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Weapons are stored per class. Each class's catalogue array fills its own found list and
        // equipped field, so switching class shows a different weapon loadout.
        foreach (var item in SO_ItemsDB.equipmentWeapon_WARRIOR)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsWeapon_WARRIOR.Add(item);
            }
            if (level > 100)
            {
                Weapon_WARRIOR = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Archer weapons, same rules as the warrior list.
        foreach (var item in SO_ItemsDB.equipmentWeapon_ARCHER)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsWeapon_ARCHER.Add(item);
            }
            if (level > 100)
            {
                Weapon_ARCHER = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Wizard weapons, same rules as the warrior list.
        foreach (var item in SO_ItemsDB.equipmentWeapon_WIZARD)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsWeapon_WIZARD.Add(item);
            }
            if (level > 100)
            {
                Weapon_WIZARD = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Hunter weapons, same rules as the warrior list.
        foreach (var item in SO_ItemsDB.equipmentWeapon_HUNTER)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsWeapon_HUNTER.Add(item);
            }
            if (level > 100)
            {
                Weapon_HUNTER = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Berserker weapons, same rules; there is no Berserker second-weapon list further down.
        foreach (var item in SO_ItemsDB.equipmentWeapon_BERSERKER)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsWeapon_BERSERKER.Add(item);
            }
            if (level > 100)
            {
                Weapon_BERSERKER = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Necromancer weapons, same rules as the warrior list.
        foreach (var item in SO_ItemsDB.equipmentWeapon_NECROMANCER)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsWeapon_NECROMANCER.Add(item);
            }
            if (level > 100)
            {
                Weapon_NECROMANCER = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Second weapons are also per class and use the same value encoding as the rest of the
        // equipment.
        foreach (var item in SO_ItemsDB.equipmentSecondWeapon_WARRIOR)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsSecondWeapon_WARRIOR.Add(item);
            }
            if (level > 100)
            {
                SecondWeapon_WARRIOR = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Archer second weapons, same rules.
        foreach (var item in SO_ItemsDB.equipmentSecondWeapon_ARCHER)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsSecondWeapon_ARCHER.Add(item);
            }
            if (level > 100)
            {
                SecondWeapon_ARCHER = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Wizard second weapons, same rules.
        foreach (var item in SO_ItemsDB.equipmentSecondWeapon_WIZARD)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsSecondWeapon_WIZARD.Add(item);
            }
            if (level > 100)
            {
                SecondWeapon_WIZARD = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Hunter second weapons, same rules.
        foreach (var item in SO_ItemsDB.equipmentSecondWeapon_HUNTER)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsSecondWeapon_HUNTER.Add(item);
            }
            if (level > 100)
            {
                SecondWeapon_HUNTER = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Necromancer second weapons, same rules; this is the last list loaded.
        foreach (var item in SO_ItemsDB.equipmentSecondWeapon_NECROMANCER)
        {
            int level = FileBasedPrefs.GetInt(item.Name, 0);
            if (level != 0)
            {
                SO_ItemsDB.itemsSecondWeapon_NECROMANCER.Add(item);
            }
            if (level > 100)
            {
                SecondWeapon_NECROMANCER = item;
            }
            else if (level == 100)
            {
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
    }

    //Кнопки в магазине
    public void SlotBut(int index)
    {
        // Handler for an inventory slot, where index is the slot position. An empty slot (index at
        // or past the inventory count) opens the item list instead. Otherwise the slot's item is
        // offered back at its refund: the full PriceNormal for unique items, and PriceNormal / 10
        // with integer division for the rest, so 95 gives 9.
        if (index >= SO_ItemsDB.items.Count)
        {
            ShowShop(true);
            return;
        }
        // Stored for WarningComplete, which takes its sell-back path while Shop is inactive and
        // then refunds and removes items[index].
        this.index = index;
        if (SO_ItemsDB.items[index].unique)
        {
            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buyBack") + " " + SO_ItemsDB.items[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
        }
        else
        {
            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buyBack") + " " + (SO_ItemsDB.items[index].PriceNormal / 10) + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
        }
    }
    //Показываем магазин
    public void ShowShop(bool show)
    {
        // Opens (true) or closes (false) the list view. Both paths end by redrawing the inventory
        // slots and the equipment panel.
        if (show)
        {
            // Shop is switched on here and not off; the false path leaves its active state as the
            // caller had it.
            Shop.SetActive(show);
        }

        // Reset so that the next UpdateShopDisplay places the list at the top instead of at the
        // last saved position.
        containerY = 0;
        if (show)
        {
            // SFXController may be absent, and sounds also wait for Start, so opening the shop
            // during scene setup stays silent.
            if (SFXController.Instance && initialized)
            {
                SFXController.Instance.PlaySFX(SfxOpenShop);
            }
            // Rebuilds the rows for the current tab before the footer reads Shop's state on the
            // next line.
            UpdateShopDisplay();
            BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);

            // Delayed because Destroy on the old rows takes effect only at the end of the frame;
            // selecting at once could pick a row that is about to disappear.
            Invoke("GamepadShopSelection", 0.1f);
        }
        else if (CrystalShop)
        {
            // Reached when closing and CrystalShop is assigned and not destroyed (Unity's object
            // truth test). It plays the close sound and hides the footer.
            if (SFXController.Instance && initialized)
            {
                SFXController.Instance.PlaySFX(SfxCloseShop);
            }
            if (show)
            {
                CrystalShop.SetActive(show);
            } 
            BuyGemsAdsWarn.transform.parent.gameObject.SetActive(show);
            // The ads notice is empty when "ads" is -1 or "Ultimate" is 1, and is the localized
            // "ui_adsWand" text otherwise.
            BuyGemsAdsWarn.text = FileBasedPrefs.GetInt("ads", 0) == -1
                || FileBasedPrefs.GetInt("Ultimate", 0) == 1 ? "" : LanguageManager.Instance.GetTextValue("ui_adsWand");
        }
        // When the "input" player pref is 2, the EventSystem selection moves from the list to the
        // current tab's image in the tab bar.
        if (!show && PlayerPrefs.GetInt("input") == 2)
        {
            // Looks up a shop in the scene to read its tab; with this single instance that is the
            // same value as this.tab.
            FindObjectOfType<EventSystem>().SetSelectedGameObject(tabs[(int)FindObjectOfType<ItemsShopManager>().tab].gameObject);
        }
        DrawSlots();
        UpdateEquipmentSlots();        
    }

    //Кнопки вкладок
    public void TabButton(int index)
    {
        // Ignores tab clicks while a confirmation is open. WarningComplete branches on tab using
        // the index already stored, so switching tabs now would apply that index to another tab's
        // array.
        if (BuyWarning.activeInHierarchy || BuyGoldWarning.activeInHierarchy)
        {
            return;
        }

        bool petsShop = false;
        //При переключении на лист питомцов и резком закрытии они иногда дублируются. Поэтому флаг закрывать магазин и открывать обратно
        if (tab == ShopTabs.Pets)
        {
            petsShop = false;
        }


        // The button's index is cast straight to ShopTabs, so the tab buttons must pass 0
        // Attributes through 6 Artifacts.
        this.tab = (ShopTabs)index;
        UpdateTabsImages();

        if (petsShop)
        {
            ShowShop(true);
        }
        else
        {
            // Rebuilds the panels and rows for the new tab. containerY is kept, so the new list
            // opens at the position the previous one was left at.
            UpdateShopDisplay();
        }
    }
    /// <summary>
    /// Highlights the current tab in grey and dims the others to a dark 0.15 grey. Every entry of
    /// tabs is visited, including those Awake hid.
    /// </summary>
    private void UpdateTabsImages()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            if (i == (int)tab)
            {
                tabs[i].color = Color.grey;
            }
            else
            {
                tabs[i].color = new Color(0.15f,0.15f,0.15f, 1);
            }
        }
    }

    /// <summary>
    /// Builds one row per pet for the current character, in PetsDB.Instance.AllPets order, and
    /// opens the list with its title and tutorial footer.
    /// </summary>
    public void ShowPetsList()
    {
        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(SfxOpenShop);
        }
        Shop.SetActive(true);

        // The old rows are queued for destruction and leave at the end of the frame, which
        // GamepadShopSelection's delayed call accounts for.
        if (ScrollContentTransform.childCount > 0)
        {
            for (int i = ScrollContentTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(ScrollContentTransform.GetChild(i).gameObject);
            }
        }
        
        int i1 = 0;
        bool buy = false;

        // The gem balance is read once and reused for every affordability check in the loop.
        int gems = FileBasedPrefs.GetInt("gems", 0);        

        Title.text = LanguageManager.Instance.GetTextValue("ui_shopPets");
        BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("tutorial_pets");
        BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);

        // The loop counter i1, not pet, drives LoadPet, so AllPets must be in the same order as
        // the PetsDB.Pets enum. i1 also becomes the row's name suffix that BuyPetButton parses.
        foreach (var pet in PetsDB.Instance.AllPets)
        {
            Mob mob = PetsDB.Instance.LoadPet((PetsDB.Pets)i1, false).GetComponent<Mob>();

            var GetButton = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
            // The per-character pet state is an int pref whose key joins creatureID and the
            // "curChar" value: above 0 means selected, below 0 owned, 0 not owned. Any non-zero
            // value colours the title orange and appends the pet's level.
            if (FileBasedPrefs.GetInt(mob.creatureID + FileBasedPrefs.GetInt("curChar", 0), 0) == 0)
            {
                GetButton.Title.text = LanguageManager.Instance.GetTextValue("mobName_" + mob.creatureID);
            }
            else
            {
                GetButton.Title.text = "<color=ORANGE>" + LanguageManager.Instance.GetTextValue("mobName_" + mob.creatureID) 
                    + " (" + mob.lvl + " " + LanguageManager.Instance.GetTextValue("main_lvl_short") + ")</color>";
            }
            
            // The stats line shows max HP with one decimal, attack damage with two, and attack
            // speed as the AIController's animSpeed times 100 with one decimal, so 1.25 shows as
            // 125.0%.
            GetButton.Description.text = LanguageManager.Instance.GetTextValue("skillUI_hp0") +
                ": " + mob.HP_max.ToString("F1");
            GetButton.Description.text += "\n";
            GetButton.Description.text += LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") +
                ": " + mob.attackDamage.ToString("F2");
            GetButton.Description.text += ", ";
            GetButton.Description.text += LanguageManager.Instance.GetTextValue("skillUI_AtckSpd") +
                ": " + (mob.GetComponent<AIController>().animSpeed * 100).ToString("F1") + "%";

            // Affordable rows start out clickable. Owned and selected pets are then made clickable
            // whatever the balance, because clicking them selects or deselects instead of buying.
            buy = gems >= mob.mobPrice;

            if (FileBasedPrefs.GetInt(mob.creatureID + FileBasedPrefs.GetInt("curChar", 0), 0) > 0)
            {
                GetButton.GemsIcon.color = Color.clear;
                GetButton.Price.text = "";
                GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("ui_shopPetSelected");
                buy = true;
            }
            else if (FileBasedPrefs.GetInt(mob.creatureID + FileBasedPrefs.GetInt("curChar", 0), 0) < 0)
            {
                GetButton.GemsIcon.color = Color.clear;
                GetButton.Price.text = "";
                GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("ui_shopPetBuyed");
                buy = true;
            }
            else
            {
                GetButton.Price.text = mob.mobPrice.ToString();
            }

            GetButton.GetComponent<Button>().interactable = buy;

            GetButton.Icon.sprite = mob.icon;

            // All rows share one handler; BuyPetButton learns which pet was clicked from the
            // selected object's name.
            GetButton.GetComponent<Button>().onClick.AddListener(() => BuyPetButton());
            GetButton.gameObject.name += "~" + i1;
            i1++;
        }
        ScrollContentTransform.localPosition = Vector2.zero;
        // The content height is 130 units per row, so eight pets give 1040; the list is moved to
        // the top first.
        ScrollContentTransform.sizeDelta = new Vector2(ScrollContentTransform.sizeDelta.x, 130 * i1);

        Invoke("GamepadShopSelection", 0.1f);
    }

    /// <summary>
    /// Builds the list for one equipment category: index 0 head, 1 body, 2 weapon, 3 second weapon,
    /// the last two for the class in ChoseCharsManager.classIndex. Other values add no rows and
    /// leave the list at zero height.
    /// </summary>
    public void ShowEquipmentShop(int index)
    {

        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(SfxOpenShop);
        }
        Shop.SetActive(true);

        if (ScrollContentTransform.childCount > 0)
        {
            for (int i = ScrollContentTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(ScrollContentTransform.GetChild(i).gameObject);
            }
        }
        int i1 = 0;
        bool buy = false;
        
        int gems = FileBasedPrefs.GetInt("gems", 0);
        // A ChoseCharsManager must exist in the scene; its classIndex, 0 to 5, selects the
        // per-class arrays below.
        int Class = FindObjectOfType<ChoseCharsManager>().classIndex;
        
        Title.text = LanguageManager.Instance.GetTextValue("ui_shopEquipment");
        BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);

        if (index == 0)
        {
            // Stored so that BuyEquipmentButton and WarningComplete index the head array with the
            // row number.
            equipmentTab = equipmentTypes.Head;

            // Opening the head list clears its new-item pref, which UpdateEquipmentSlots reads to
            // show the badge on the head slot.
            FileBasedPrefs.SetInt("NewHead", 0);

            // One row per head in the catalogue, found or not, so the row position i1 equals the
            // array index that BuyEquipmentButton later reads back.
            foreach (var head in SO_ItemsDB.equipmentHead)
            {
                var GetButton = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
                // Heads in the found list get details, a price or state, and a click handler; the
                // others become locked rows.
                if(SO_ItemsDB.itemsHead.Contains(head))
                {
                    // An empty TitleEN falls back to the localized key "item_" plus Name.
                    // Otherwise a "lang" value of 1 picks TitleRU and any other value picks
                    // TitleEN.
                    GetButton.Title.text = (head.TitleEN == "" ? LanguageManager.Instance.GetTextValue("item_" + head.Name)
                    : (FileBasedPrefs.GetInt("lang", 0) == 1 ? head.TitleRU : head.TitleEN));
                    GetButton.Description.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + head.Armor;
                    GetButton.Description.text += "\n";
                    // The view stat is shown as FOW_main divided by 4, times 100, as a percentage.
                    GetButton.Description.text += LanguageManager.Instance.GetTextValue("itemStats_helmetView") + ": " + (head.FOW_main / 4) * 100 + "%";
                    // The price is a tenth of PriceNormal with integer division, so 250 gives 25
                    // gems. The row is affordable when the balance reaches it.
                    buy = gems >= head.PriceNormal / 10;

                    // A zero pref keeps the row disabled even though the head is in the found
                    // list.
                    if (FileBasedPrefs.GetInt(head.Name, 0) == 0)
                    {
                        buy = false;
                    }
                    else if (FileBasedPrefs.GetInt(head.Name, 0) > 100)
                    {
                        // Equipped: durability is value - 100 over the blacksmith-adjusted maximum
                        // maxDurability + bld_blacksmith - 1. With maxDurability 5 and
                        // bld_blacksmith 2, a stored 104 shows (4/6). The row stays clickable so
                        // BuyEquipmentButton can unequip it.
                        GetButton.Title.text += "<color=GREY> (" + (FileBasedPrefs.GetInt(head.Name, 0) - 100) + "/" + (head.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.GemsIcon.color = Color.clear;
                        GetButton.Price.text = "";
                        GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
                        buy = true;
                    }
                    else if (FileBasedPrefs.GetInt(head.Name, 0) < 0)
                    {
                        // Owned but unequipped: a stored -3 shows (3/6) with the same maximum, and
                        // clicking the row equips it.
                        GetButton.Title.text += "<color=GREY> (" + Mathf.Abs(FileBasedPrefs.GetInt(head.Name, 0)) + "/" + (head.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.GemsIcon.color = Color.clear;
                        GetButton.Price.text = "";
                        GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
                        buy = true;
                    }
                    else
                    {
                        // Found but not bought: shown at full durability with its price. The
                        // purchase in WarningComplete stores maximum + 100, so it starts equipped
                        // at full durability.
                        GetButton.Title.text += "<color=GREY> (" + (head.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + "/" + (head.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.Price.text = (head.PriceNormal / 10).ToString();
                    }

                    // Affordability decides clickability for found, unbought heads; the two owned
                    // states set buy to true above.
                    GetButton.GetComponent<Button>().interactable = buy;

                    // Shows up to effects.Length effect icons, and effects past that count get no
                    // icon. Child 1 of each effect slot must hold the Image.
                    if (head.defaultEffects != null && head.defaultEffects.Count > 0)
                    {
                        for (int i2 = 0; i2 < head.defaultEffects.Count; i2++)
                        {
                            if (i2 < GetButton.effects.Length)
                            {
                                GetButton.effects[i2].gameObject.SetActive(true);
                                // A buff icon is used when UseEffectDescription is set and
                                // effectBuff exists; otherwise the effect's own Icon is used.
                                GetButton.effects[i2].GetChild(1).GetComponent<Image>().sprite = (head.defaultEffects[i2].UseEffectDescription &&
                                    head.defaultEffects[i2].effectBuff != null ? head.defaultEffects[i2].effectBuff.icon : head.defaultEffects[i2].Icon);
                            }
                        }
                    }

                    GetButton.Icon.sprite = head.Icon;

                    GetButton.GetComponent<Button>().onClick.AddListener(() => BuyEquipmentButton());
                }
                else
                {
                    // Locked row: title and description hidden, icon tinted with the head
                    // placeholder colour, not clickable and without a click handler.
                    GetButton.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
                    GetButton.Description.text = "???";
                    GetButton.GemsIcon.color = Color.clear;
                    GetButton.Icon.sprite = head.Icon;
                    GetButton.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
                    GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
                    GetButton.EquipState.color = Color.grey;
                    GetButton.Price.text = "";
                    GetButton.GetComponent<Button>().interactable = false;
                }
                // The "~" plus array-index suffix is parsed back by BuyEquipmentButton to find the
                // clicked head.
                GetButton.gameObject.name += "~" + i1;
                i1++;
            }
            // The footer reads "found: x out of y", with the found list count against the
            // catalogue length.
            BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " + SO_ItemsDB.itemsHead.Count + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + SO_ItemsDB.equipmentHead.Length;
        }
        else if (index == 1)
        {
            // The body list uses the same layout and state rules as the head list, with armour and
            // speed stats and the "NewBody" badge pref.
            equipmentTab = equipmentTypes.Body;

            FileBasedPrefs.SetInt("NewBody", 0);


            foreach (var body in SO_ItemsDB.equipmentBody)
            {
                var GetButton = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
                if (SO_ItemsDB.itemsBody.Contains(body))
                {
                    GetButton.Title.text = (body.TitleEN == "" ? LanguageManager.Instance.GetTextValue("item_" + body.Name)
                    : (FileBasedPrefs.GetInt("lang", 0) == 1 ? body.TitleRU : body.TitleEN));
                    GetButton.Description.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + body.Armor;
                    GetButton.Description.text += "\n";
                    // Speed is shown as the raw Speed value followed by a percent sign, unlike the
                    // scaled values in the weapon list.
                    GetButton.Description.text += LanguageManager.Instance.GetTextValue("itemStats_weaponSpeed") + ": " + body.Speed + "%";
                    buy = gems >= body.PriceNormal / 10;

                    if (FileBasedPrefs.GetInt(body.Name, 0) == 0)
                    {
                        buy = false;
                    }
                    else if (FileBasedPrefs.GetInt(body.Name, 0) > 100)
                    {
                        GetButton.Title.text += "<color=GREY> (" + (FileBasedPrefs.GetInt(body.Name, 0) - 100) + "/" + (body.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.GemsIcon.color = Color.clear;
                        GetButton.Price.text = "";
                        GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
                        buy = true;
                    }
                    else if (FileBasedPrefs.GetInt(body.Name, 0) < 0)
                    {
                        GetButton.Title.text += "<color=GREY> (" + (Mathf.Abs(FileBasedPrefs.GetInt(body.Name, 0))) + "/" + (body.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.GemsIcon.color = Color.clear;
                        GetButton.Price.text = "";
                        GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
                        buy = true;
                    }
                    else
                    {
                        GetButton.Title.text += "<color=GREY> (" + (body.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + "/" + (body.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.Price.text = (body.PriceNormal / 10).ToString();
                    }

                    GetButton.GetComponent<Button>().interactable = buy;
                    if (body.defaultEffects != null && body.defaultEffects.Count > 0)
                    {
                        for (int i2 = 0; i2 < body.defaultEffects.Count; i2++)
                        {
                            if (i2 < GetButton.effects.Length)
                            {
                                GetButton.effects[i2].gameObject.SetActive(true);
                                GetButton.effects[i2].GetChild(1).GetComponent<Image>().sprite = (body.defaultEffects[i2].UseEffectDescription &&
                                    body.defaultEffects[i2].effectBuff != null ? body.defaultEffects[i2].effectBuff.icon : body.defaultEffects[i2].Icon);
                            }
                        }
                    }

                    GetButton.Icon.sprite = body.Icon;

                    GetButton.GetComponent<Button>().onClick.AddListener(() => BuyEquipmentButton());
                }
                else
                {
                    GetButton.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
                    GetButton.Description.text = "???";
                    GetButton.GemsIcon.color = Color.clear;
                    GetButton.Icon.sprite = body.Icon;
                    // Locked body rows also take the head placeholder colour.
                    GetButton.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
                    GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
                    GetButton.EquipState.color = Color.grey;
                    GetButton.Price.text = "";
                    GetButton.GetComponent<Button>().interactable = false;
                }
                GetButton.gameObject.name += "~" + i1;
                i1++;
            }


            BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " + SO_ItemsDB.itemsBody.Count + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + SO_ItemsDB.equipmentBody.Length;
        }
        else if (index == 2)
        {
            equipmentTab = equipmentTypes.Weapon;

            // Weapon badges are kept per class, under the key "NewWeapon" plus classIndex, so
            // clearing one class leaves the others.
            FileBasedPrefs.SetInt("NewWeapon" + Class, 0);


            // Classes 0 to 4 pick their own array; any other value falls through to the
            // NECROMANCER array.
            foreach (var weapon in (Class == 0 ? SO_ItemsDB.equipmentWeapon_WARRIOR : (Class == 1 ? SO_ItemsDB.equipmentWeapon_ARCHER : (Class == 2 ? SO_ItemsDB.equipmentWeapon_WIZARD : 
                (Class == 3 ? SO_ItemsDB.equipmentWeapon_HUNTER : (Class == 4 ? SO_ItemsDB.equipmentWeapon_BERSERKER :  SO_ItemsDB.equipmentWeapon_NECROMANCER))))))
            {
                var GetButton = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
                // The found check names each class explicitly, including 5 for NECROMANCER.
                bool itemBuyed = Class == 0 && SO_ItemsDB.itemsWeapon_WARRIOR.Contains(weapon) || Class == 1 && SO_ItemsDB.itemsWeapon_ARCHER.Contains(weapon) || Class == 2 && SO_ItemsDB.itemsWeapon_WIZARD.Contains(weapon)
                    || Class == 3 && SO_ItemsDB.itemsWeapon_HUNTER.Contains(weapon) || Class == 4 && SO_ItemsDB.itemsWeapon_BERSERKER.Contains(weapon) || Class == 5 && SO_ItemsDB.itemsWeapon_NECROMANCER.Contains(weapon);

                if (itemBuyed)
                {
                    GetButton.Title.text = (weapon.TitleEN == "" ? LanguageManager.Instance.GetTextValue("item_" + weapon.Name)
                    : (FileBasedPrefs.GetInt("lang", 0) == 1 ? weapon.TitleRU : weapon.TitleEN));
                    // Damage is shown as the _damageMin-_damageMax range taken from the weapon.
                    GetButton.Description.text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + weapon._damageMin + "-" + weapon._damageMax;
                    GetButton.Description.text += ",  ";
                    // Attack speed is SpeedAttack times 50 as a percentage, with a plus sign when
                    // positive: 1 shows +50% and -1 shows -50%.
                    GetButton.Description.text += LanguageManager.Instance.GetTextValue("itemStats_weaponSpeed") + ": " + (weapon.SpeedAttack > 0? "+" : "") + weapon.SpeedAttack * 50 + "%";
                    GetButton.Description.text += "\n";
                    GetButton.Description.text += LanguageManager.Instance.GetTextValue("itemStats_critical") + ": " + weapon.CriticalChance + "%";
                    buy = gems >= weapon.PriceNormal / 10;
                    if (FileBasedPrefs.GetInt(weapon.Name, 0) == 0)
                    {
                        buy = false;
                    }
                    else if (FileBasedPrefs.GetInt(weapon.Name, 0) > 100)
                    {
                        GetButton.Title.text += "<color=GREY> (" + (FileBasedPrefs.GetInt(weapon.Name, 0) - 100) + "/" + (weapon.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.GemsIcon.color = Color.clear;
                        GetButton.Price.text = "";
                        GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
                        buy = true;
                    }
                    else if (FileBasedPrefs.GetInt(weapon.Name, 0) < 0)
                    {
                        GetButton.Title.text += "<color=GREY> (" + (Mathf.Abs(FileBasedPrefs.GetInt(weapon.Name, 0))) + "/" + (weapon.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.GemsIcon.color = Color.clear;
                        GetButton.Price.text = "";
                        GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
                        buy = true;
                    }
                    else
                    {
                        GetButton.Title.text += "<color=GREY> (" + (weapon.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + "/" + (weapon.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.Price.text = (weapon.PriceNormal / 10).ToString();
                    }

                    GetButton.GetComponent<Button>().interactable = buy;
                    if (weapon.defaultEffects != null && weapon.defaultEffects.Count > 0)
                    {
                        for (int i2 = 0; i2 < weapon.defaultEffects.Count; i2++)
                        {
                            if (i2 < GetButton.effects.Length)
                            {
                                GetButton.effects[i2].gameObject.SetActive(true);
                                GetButton.effects[i2].GetChild(1).GetComponent<Image>().sprite = (weapon.defaultEffects[i2].UseEffectDescription &&
                                    weapon.defaultEffects[i2].effectBuff != null ? weapon.defaultEffects[i2].effectBuff.icon : weapon.defaultEffects[i2].Icon);
                            }
                        }
                    }

                    GetButton.Icon.sprite = weapon.Icon;

                    GetButton.GetComponent<Button>().onClick.AddListener(() => BuyEquipmentButton());
                }
                else
                {
                    GetButton.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
                    GetButton.Description.text = "???";
                    GetButton.GemsIcon.color = Color.clear;
                    GetButton.Icon.sprite = weapon.Icon;
                    GetButton.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
                    GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
                    GetButton.EquipState.color = Color.grey;
                    GetButton.Price.text = "";
                    GetButton.GetComponent<Button>().interactable = false;
                }
                GetButton.gameObject.name += "~" + i1;
                i1++;
            }


            BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " + (Class == 0 ? SO_ItemsDB.itemsWeapon_WARRIOR.Count : 
                (Class == 1 ? SO_ItemsDB.itemsWeapon_ARCHER.Count : (Class == 2 ? SO_ItemsDB.itemsWeapon_WIZARD.Count : (Class == 3 ? SO_ItemsDB.itemsWeapon_HUNTER.Count : 
                (Class == 4 ? SO_ItemsDB.itemsWeapon_BERSERKER.Count :  SO_ItemsDB.itemsWeapon_NECROMANCER.Count))))) + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " +
                (Class == 0 ? SO_ItemsDB.equipmentWeapon_WARRIOR.Length : (Class == 1 ? SO_ItemsDB.equipmentWeapon_ARCHER.Length : (Class == 2 ? SO_ItemsDB.equipmentWeapon_WIZARD.Length :
                (Class == 3 ? SO_ItemsDB.equipmentWeapon_HUNTER.Length : (Class == 4 ? SO_ItemsDB.equipmentWeapon_BERSERKER.Length :  SO_ItemsDB.equipmentWeapon_NECROMANCER.Length)))));
        }
        else if (index == 3)
        {
            // The second-weapon list follows the weapon list, with class-specific descriptions.
            equipmentTab = equipmentTypes.SecondWeapon;

            // The second-weapon badge key is "NewShield" plus classIndex.
            FileBasedPrefs.SetInt("NewShield" + Class, 0);


            // Classes 0 to 3 pick their own array; any other value, class 4 included, uses the
            // NECROMANCER array.
            foreach (var sWeapon in Class == 0 ? SO_ItemsDB.equipmentSecondWeapon_WARRIOR : (Class == 1 ? SO_ItemsDB.equipmentSecondWeapon_ARCHER : (Class == 2 ? SO_ItemsDB.equipmentSecondWeapon_WIZARD :
                (Class == 3 ? SO_ItemsDB.equipmentSecondWeapon_HUNTER : SO_ItemsDB.equipmentSecondWeapon_NECROMANCER))))
            {
                var GetButton = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
                // There is no BERSERKER found list, and NECROMANCER items count as found for class
                // 5 alone, so under class 4 every row is locked.
                bool itemBuyed = Class == 0 && SO_ItemsDB.itemsSecondWeapon_WARRIOR.Contains(sWeapon) || Class == 1 && SO_ItemsDB.itemsSecondWeapon_ARCHER.Contains(sWeapon) || Class == 2 && SO_ItemsDB.itemsSecondWeapon_WIZARD.Contains(sWeapon)
                    || Class == 3 && SO_ItemsDB.itemsSecondWeapon_HUNTER.Contains(sWeapon) || Class == 5 && SO_ItemsDB.itemsSecondWeapon_NECROMANCER.Contains(sWeapon);

                if (itemBuyed)
                {
                    GetButton.Title.text = (sWeapon.TitleEN == "" ? LanguageManager.Instance.GetTextValue("item_" + sWeapon.Name)
                    : (FileBasedPrefs.GetInt("lang", 0) == 1 ? sWeapon.TitleRU : sWeapon.TitleEN));
                    // The description depends on class. 0 shows armour and DamageDefence as a
                    // percentage (0.5 shows +50%). 1 and 3 show the Armor value as damage. 2 shows
                    // Armor as max mana and DamageDefence as a mana reduction. 5 shows the item's
                    // own description chosen by "lang" (0 English, otherwise Russian).
                    switch (Class)
                    {
                        case 0:
                            GetButton.Description.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + sWeapon.Armor;
                            GetButton.Description.text += "\n";
                            GetButton.Description.text += LanguageManager.Instance.GetTextValue("itemStats_shieldDamageDefence") + ": +" + (sWeapon.DamageDefence*100) + "%";
                            break;
                        case 1:
                        case 3:
                            GetButton.Description.text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": +" + sWeapon.Armor;
                            break;
                        case 2:
                            GetButton.Description.text = LanguageManager.Instance.GetTextValue("itemStats_maxMana") + ": +" + sWeapon.Armor;
                            GetButton.Description.text += "\n";
                            GetButton.Description.text += LanguageManager.Instance.GetTextValue("itemStats_manaMod") + ": -" + (sWeapon.DamageDefence * 100) + "%";
                            break;
                        case 5:
                            GetButton.Description.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? sWeapon.DescriptionEN : sWeapon.DescriptionRU;
                            break;
                        default: break;
                    }
                    
                    buy = gems >= sWeapon.PriceNormal / 10;
                    if (FileBasedPrefs.GetInt(sWeapon.Name, 0) == 0)
                    {
                        buy = false;
                    }
                    else if (FileBasedPrefs.GetInt(sWeapon.Name, 0) > 100)
                    {
                        GetButton.Title.text += "<color=GREY> (" + (FileBasedPrefs.GetInt(sWeapon.Name, 0) - 100) + "/" + (sWeapon.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.GemsIcon.color = Color.clear;
                        GetButton.Price.text = "";
                        GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
                        buy = true;
                    }
                    else if (FileBasedPrefs.GetInt(sWeapon.Name, 0) < 0)
                    {
                        GetButton.Title.text += "<color=GREY> (" + (Mathf.Abs(FileBasedPrefs.GetInt(sWeapon.Name, 0))) + "/" + (sWeapon.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.GemsIcon.color = Color.clear;
                        GetButton.Price.text = "";
                        GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
                        buy = true;
                    }
                    else
                    {
                        GetButton.Title.text += "<color=GREY> (" + (sWeapon.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + "/" + (sWeapon.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1) + ")</color>";
                        GetButton.Price.text = (sWeapon.PriceNormal / 10).ToString();
                    }

                    GetButton.GetComponent<Button>().interactable = buy;
                    if (sWeapon.defaultEffects != null && sWeapon.defaultEffects.Count > 0)
                    {
                        for (int i2 = 0; i2 < sWeapon.defaultEffects.Count; i2++)
                        {
                            if (i2 < GetButton.effects.Length)
                            {
                                GetButton.effects[i2].gameObject.SetActive(true);
                                GetButton.effects[i2].GetChild(1).GetComponent<Image>().sprite = (sWeapon.defaultEffects[i2].UseEffectDescription &&
                                    sWeapon.defaultEffects[i2].effectBuff != null ? sWeapon.defaultEffects[i2].effectBuff.icon : sWeapon.defaultEffects[i2].Icon);
                            }
                        }
                    }

                    GetButton.Icon.sprite = sWeapon.Icon;

                    GetButton.GetComponent<Button>().onClick.AddListener(() => BuyEquipmentButton());
                }
                else
                {
                    GetButton.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
                    GetButton.Description.text = "???";
                    GetButton.GemsIcon.color = Color.clear;
                    GetButton.Icon.sprite = sWeapon.Icon;
                    GetButton.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
                    GetButton.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
                    GetButton.EquipState.color = Color.grey;
                    GetButton.Price.text = "";
                    GetButton.GetComponent<Button>().interactable = false;
                }
                GetButton.gameObject.name += "~" + i1;
                i1++;
            }
            // The footer counts use the same per-class choice and the same NECROMANCER fallback as
            // the array above.
            BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " + (Class == 0 ? SO_ItemsDB.itemsSecondWeapon_WARRIOR.Count : 
                (Class == 1 ? SO_ItemsDB.itemsSecondWeapon_ARCHER.Count : (Class == 2 ? SO_ItemsDB.itemsSecondWeapon_WIZARD.Count : (Class == 3 ? SO_ItemsDB.itemsSecondWeapon_HUNTER.Count : SO_ItemsDB.itemsSecondWeapon_NECROMANCER.Count)))) + " " +
                LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + (Class == 0 ? SO_ItemsDB.equipmentSecondWeapon_WARRIOR.Length :  (Class == 1 ? SO_ItemsDB.equipmentSecondWeapon_ARCHER.Length : 
                (Class == 2 ? SO_ItemsDB.equipmentSecondWeapon_WIZARD.Length : (Class == 3 ? SO_ItemsDB.equipmentSecondWeapon_HUNTER.Length : SO_ItemsDB.equipmentSecondWeapon_NECROMANCER.Length))));
        }

        // The list starts at the top and is sized at 130 units per row. Unlike UpdateShopDisplay,
        // this does not restore containerY.
        ScrollContentTransform.localPosition = Vector2.zero;
        ScrollContentTransform.sizeDelta = new Vector2(ScrollContentTransform.sizeDelta.x, 130 * i1);

        // Rows were rebuilt, so the gamepad selection is set after the short delay once the
        // destroyed rows have gone.
        Invoke("GamepadShopSelection", 0.1f);
    }

    /// <summary>
    /// Redraws the four slot buttons from the equipped fields: icon and durability text when
    /// filled, the placeholder when empty, and each slot's new-item badge from its pref. It runs
    /// after refreshes that can change equipment.
    /// </summary>
    private void UpdateEquipmentSlots()
    {
        //Head
        HeadButton.transform.GetChild(2).gameObject.SetActive(FileBasedPrefs.GetInt("NewHead", 0) == 1);
        // Empty head slot: the icon is made transparent, the placeholder is shown and the
        // durability text is cleared.
        if (Head == null)
        {
            HeadButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            HeadDefaultIcon.SetActive(true);
            HeadButton.GetComponentInChildren<Text>().text = "";
        }
        else
        {
            HeadButton.transform.GetChild(0).GetComponent<Image>().sprite = Head.Icon;
            HeadButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            HeadDefaultIcon.SetActive(false);
            // Durability is shown as the stored value minus 100 over the adjusted maximum; 103
            // with maxDurability 4 and bld_blacksmith 1 shows 3/4.
            HeadButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Head.Name, 0) - 100) + "/" + (Head.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
        }

        //Body
        BodyButton.transform.GetChild(2).gameObject.SetActive(FileBasedPrefs.GetInt("NewBody", 0) == 1);
        // The body slot uses the same empty and filled handling as the head slot.
        if (Body == null)
        {
            BodyButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            BodyDefaultIcon.SetActive(true);
            BodyButton.GetComponentInChildren<Text>().text = "";
        }
        else
        {
            BodyButton.transform.GetChild(0).GetComponent<Image>().sprite = Body.Icon;
            BodyButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            BodyDefaultIcon.SetActive(false);
            BodyButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Body.Name, 0) - 100) + "/" + (Body.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
        }

        //Weapon
        var Class = FindObjectOfType<ChoseCharsManager>().classIndex;
        // The weapon and second-weapon slots depend on the class chosen in ChoseCharsManager, and
        // the badge key carries the class number.
        WeaponButton.transform.GetChild(2).gameObject.SetActive(FileBasedPrefs.GetInt("NewWeapon" + Class, 0) == 1);
        // True when the current class's weapon field is null. A classIndex outside 0 to 5 skips
        // this test, and none of the branches below then sets a sprite.
        if ((Class == 0 && Weapon_WARRIOR == null) || (Class == 1 && Weapon_ARCHER == null) || (Class == 2 && Weapon_WIZARD == null) 
            || (Class == 3 && Weapon_HUNTER == null)|| (Class == 4 && Weapon_BERSERKER == null) || Class == 5 && Weapon_NECROMANCER == null)
        {
            WeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            WeaponDefaultIcon.SetActive(true);
            WeaponButton.GetComponentInChildren<Text>().text = "";
        }
        else
        {
            if (Class == 0)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_WARRIOR.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100) + "/" + (Weapon_WARRIOR.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
            } else if (Class == 1)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_ARCHER.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100) + "/" + (Weapon_ARCHER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
            }
            else if (Class == 2)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_WIZARD.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100) + "/" + (Weapon_WIZARD.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
            }
            else if (Class == 3)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_HUNTER.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100) + "/" + (Weapon_HUNTER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
            }
            else if (Class == 4)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_BERSERKER.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100) + "/" + (Weapon_BERSERKER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
            }
            else if (Class == 5)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_NECROMANCER.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100) + "/" + (Weapon_NECROMANCER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
            }
            // Shared by every class branch: the icon is made opaque and the placeholder hidden
            // once a sprite is set.
            WeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            WeaponDefaultIcon.SetActive(false);
        }



        //SecondWeapon
        if (Class == 4)
        {
            // Class 4 has no second weapon, so its slot button is disabled and the icon, badge and
            // text are cleared.
            SecondWeaponButton.GetComponent<Button>().interactable = false;
            SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            SecondWeaponButton.transform.GetChild(2).gameObject.SetActive(false);
            SecondWeaponButton.GetComponentInChildren<Text>().text = "";
        }
        else
        {
            // Other classes re-enable the button, since a class 4 view may have disabled it
            // earlier.
            SecondWeaponButton.GetComponent<Button>().interactable = true;
            SecondWeaponButton.transform.GetChild(2).gameObject.SetActive(FileBasedPrefs.GetInt("NewShield" + Class, 0) == 1);
            // The same empty test for second weapons, covering every class except 4.
            if ((Class == 0 && SecondWeapon_WARRIOR == null) || (Class == 1 && SecondWeapon_ARCHER == null) || (Class == 2 && SecondWeapon_WIZARD == null) 
                || (Class == 3 && SecondWeapon_HUNTER == null) || Class == 5 && SecondWeapon_NECROMANCER == null)
            {
                SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
                SecondWeaponButton.GetComponentInChildren<Text>().text = "";
                SecondDefaultIcon.SetActive(true);
            }
            else
            {
                if (Class == 0)
                {
                    SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_WARRIOR.Icon;
                    SecondWeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100) + "/" + (SecondWeapon_WARRIOR.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
                }
                else if (Class == 1)
                {
                    SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_ARCHER.Icon;
                    SecondWeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100) + "/" + (SecondWeapon_ARCHER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
                }
                else if (Class == 2)
                {
                    SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_WIZARD.Icon;
                    SecondWeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100) + "/" + (SecondWeapon_WIZARD.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
                }
                else if (Class == 3)
                {
                    SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_HUNTER.Icon;
                    SecondWeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100) + "/" + (SecondWeapon_HUNTER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
                }
                else if (Class == 5)
                {
                    SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_NECROMANCER.Icon;
                    SecondWeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100) + "/" + (SecondWeapon_NECROMANCER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1);
                }
                SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                SecondDefaultIcon.SetActive(false);
            }
        }
            
    }

    /// <summary>
    /// Main refresh. It clears the rows and sizes the grid cells, then switches panels per tab, and
    /// for Usables, Passives and Artifacts rebuilds the rows. It ends by restoring the list
    /// position and redrawing the slots.
    /// </summary>
    public void UpdateShopDisplay()
    {
        if (ScrollContentTransform.childCount > 0)
        {
            // Destroyed children leave only at the end of the frame, so childCount still includes
            // them until then.
            for (int i = ScrollContentTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(ScrollContentTransform.GetChild(i).gameObject);
            }
        }

        // i1 counts catalogue entries, shown or not, and becomes the row suffix; count counts only
        // the rows shown, for the footer.
        int i1 = 0;
        int count = 0;
        bool buy = false;
        //чтоб не проверять состояние дохера раз через функция
        int gems = FileBasedPrefs.GetInt("gems", 0);

        PetStatsScreen.SetActive(false);
        // The cell width is half the root canvas width minus 100 units, and the height is 140.
        // With a root 1920 wide that gives 860 by 140, and both grids share it.
        Vector2 newSize = new Vector2((ScrollContentTransform.root.GetComponent<RectTransform>().rect.width/2 - 100), 140);
        ScrollContentTransform.GetComponent<GridLayoutGroup>().cellSize = newSize;
        CrystalsContentTransform.GetComponent<GridLayoutGroup>().cellSize = newSize;
        switch (tab)
        {
            case ShopTabs.Attributes:
                // The Attributes tab shows its own panel and hides the list, the crystal page and
                // the footer.
                AttributesScreen.SetActive(true);
                CrystalShop.SetActive(false);
                InventorySlotsScreen.SetActive(false);
                EquipmentShopScreen.SetActive(false);
                Shop.SetActive(false);

                BuyGemsAdsWarn.transform.parent.gameObject.SetActive(false);
                break;
            case ShopTabs.Equipment:
                // The Equipment tab hides the list so the four-slot panel can be used, and redraws
                // its slots.
                Title.text = LanguageManager.Instance.GetTextValue("ui_shopEquipment");
                AttributesScreen.SetActive(false);
                CrystalShop.SetActive(false);
                InventorySlotsScreen.SetActive(false);
                EquipmentShopScreen.SetActive(true);
                Shop.SetActive(false);
                UpdateEquipmentSlots();
                BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
                break;
            case ShopTabs.Usables:
            case ShopTabs.Passives:
                // Opening Usables clears its new-item flag and badge; Passives has no such flag.
                if (tab == ShopTabs.Usables)
                {
                    FileBasedPrefs.SetInt("NewUsable", 0);
                    NewUsables.gameObject.SetActive(false);
                }
                Title.text = LanguageManager.Instance.GetTextValue(tab == ShopTabs.Usables ? "ui_shopUsables" :
                    "ui_shopPassives");
                EquipmentShopScreen.SetActive(false);
                InventorySlotsScreen.SetActive(true);
                AttributesScreen.SetActive(false);
                // The array is chosen by tab, so the row suffixes index usableItems or
                // passiveItems, as BuyItemButton expects.
                foreach (var item in tab == ShopTabs.Usables ? SO_ItemsDB.usableItems : SO_ItemsDB.passiveItems)
                {
                    // Items with a count above 0, meaning unlocked, are listed; i1 still advances
                    // for the others so the suffixes stay array indexes.
                    if (FileBasedPrefs.GetInt(item.Name, 0) > 0)
                    {
                        BuyButton GetButton = (Instantiate(BuyButtonGO, ScrollContentTransform) as GameObject).GetComponent<BuyButton>();
                        // The item's own title is used when TitleEN is set, English for "lang" 0
                        // and otherwise Russian; else the localized "trash_" plus Name.
                        if (!string.IsNullOrEmpty(item.TitleEN))
                        {
                            GetButton.Title.text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU);
                        }
                        else
                        {
                            GetButton.Title.text = LanguageManager.Instance.GetTextValue("trash_" + item.Name);
                        }
                        if (tab == ShopTabs.Passives)
                        {
                            // Passive rows carry a fixed (1/1) marker.
                            GetButton.Title.text += " <color=grey>(1/1)</color>";
                        }


                        if (item.unique)
                        {
                            // Unique items cost the full PriceNormal. The description comes from
                            // the short text, or from the localized "itemUsableTypes_" plus Name.
                            GetButton.Description.text = !string.IsNullOrEmpty(item.DescriptionEN_short) ? FileBasedPrefs.GetInt("lang", 0) == 0 ?
                                item.DescriptionEN_short : item.DescriptionRU_short : LanguageManager.Instance.GetTextValue("itemUsableTypes_" + item.Name);
                            GetButton.Price.text = item.PriceNormal.ToString();
                            buy = gems >= item.PriceNormal;
                            // An _OBLIVION item needs a selected pet, so it is disabled while the
                            // "pet" plus curChar string is empty.
                            if (item.itemClass == ItemsClasses._OBLIVION && 
                                string.IsNullOrEmpty(FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), "")))
                            {
                                buy = false;
                            }
                            //если есть бафф от этого итема или похожему, запрещаем покупать
                            if(item.effect)
                            { 
                                // Any usable already held with the same buffType disables this
                                // one, so two items granting that buff cannot be held together.
                                // The cast applies only to inventory entries that are
                                // SO_ItemUsable.
                                foreach (var owArt in SO_ItemsDB.items)
                                {
                                    if(owArt is SO_ItemUsable && (owArt as SO_ItemUsable).effect.buffType == item.effect.buffType)
                                    {
                                        buy = false;
                                    }
                                }
                            }
                            // Unique rows do not apply the eight-slot check that the other rows
                            // apply.
                            GetButton.GetComponent<Button>().interactable = buy;
                        }
                        else
                        {
                            // Other items cost PriceNormal / 10, and their fallback description
                            // key uses the effect's buffType.
                            GetButton.Description.text = !string.IsNullOrEmpty(item.DescriptionEN_short) ? FileBasedPrefs.GetInt("lang", 0) == 0 ?
                                item.DescriptionEN_short : item.DescriptionRU_short : LanguageManager.Instance.GetTextValue("itemUsableTypes_" + item.effect.buffType.ToString());
                            GetButton.Price.text = (item.PriceNormal / 10).ToString();
                            buy = gems >= item.PriceNormal / 10;
                            // A passive with a count above 1 is already held once, so a second
                            // copy cannot be bought.
                            if(item.passive && FileBasedPrefs.GetInt(item.Name, 0) > 1)
                            {
                                buy = false;
                            }
                            // Eight is the inventory size that DrawSlots draws, so a full
                            // inventory disables the row.
                            GetButton.GetComponent<Button>().interactable = buy && SO_ItemsDB.items.Count < 8;
                        }

                        GetButton.Icon.sprite = item.Icon;

                        GetButton.GetComponent<Button>().onClick.AddListener(() => BuyItemButton());
                        GetButton.gameObject.name += "~" + i1;
                        count++;
                    }
                    i1++;
                }
                // Footer with the number of unlocked items against the catalogue length for the
                // tab.
                BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + " " + count + " " +
                    LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + (tab == ShopTabs.Usables ? 
                    SO_ItemsDB.usableItems.Length : SO_ItemsDB.passiveItems.Length);
                BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
                CrystalShop.SetActive(false);
                break;
            case ShopTabs.Artifacts:
                // Opening Artifacts clears its flag. The title is fixed text chosen by "lang", not
                // a localization key.
                FileBasedPrefs.SetInt("NewArts", 0);
                NewArts.gameObject.SetActive(false);
                Title.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? "ARTIFACTS" : "АРТЕФАКТЫ";
                EquipmentShopScreen.SetActive(false);
                InventorySlotsScreen.SetActive(true);
                AttributesScreen.SetActive(false);
                foreach (var item in SO_ItemsDB.artifactItems)
                {
                    if (FileBasedPrefs.GetInt(item.Name, 0) > 0)
                    {
                        BuyButton GetButton = (Instantiate(BuyButtonGO, ScrollContentTransform) as GameObject).GetComponent<BuyButton>();
                        if (!string.IsNullOrEmpty(item.TitleEN))
                        {
                            GetButton.Title.text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU);
                        }
                        else
                        {
                            GetButton.Title.text = LanguageManager.Instance.GetTextValue("trash_" + item.Name);
                        }
                        GetButton.Title.text += " <color=grey>(1/1)</color>";

                        // The description formats the first ArtEffects entry's text with value in
                        // place of {0}; artifacts without effects keep the prefab's description.
                        if (item.ArtEffects != null && item.ArtEffects.Length > 0)
                        {
                            GetButton.Description.text = string.Format((FileBasedPrefs.GetInt("lang", 0) == 0 ? item.ArtEffects[0].Descr_EN : item.ArtEffects[0].Descr_RU), item.ArtEffects[0].value);
                        }
                        GetButton.Price.text = (item.PriceNormal / 10).ToString();
                        
                        buy = gems >= item.PriceNormal / 10;
                        // Artifacts are limited by the gem balance and the eight-slot inventory.
                        GetButton.GetComponent<Button>().interactable = buy && SO_ItemsDB.items.Count < 8;

                        GetButton.Icon.sprite = item.Icon;

                        GetButton.GetComponent<Button>().onClick.AddListener(() => BuyItemButton());
                        GetButton.gameObject.name += "~" + i1;
                        count++;
                    }
                    i1++;
                }
                BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + " " + count + " " +
                    LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + SO_ItemsDB.artifactItems.Length;
                BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
                CrystalShop.SetActive(false);
                break;
            case ShopTabs.Pets:
                // The Pets tab shows PetStatsScreen instead of the list. PetsCtrl.CheckMyPet
                // refreshes that screen, and the selection is set after the short delay.
                Title.text = LanguageManager.Instance.GetTextValue("ui_shopEquipment");
                PetStatsScreen.SetActive(true);
                CrystalShop.SetActive(false);
                InventorySlotsScreen.SetActive(false);
                EquipmentShopScreen.SetActive(false);
                Shop.SetActive(false);
                AttributesScreen.SetActive(false);
                BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
                PetsCtrl.CheckMyPet();

                Invoke("GamepadShopSelection", 0.1f);
                break;
            case ShopTabs.Crystals:
                // The Crystals tab shows the exchange page and keeps InventorySlotsScreen visible.
                DiscountText.SetActive(false);
                CrystalShop.SetActive(true);
                Shop.SetActive(false);
                EquipmentShopScreen.SetActive(false);
                InventorySlotsScreen.SetActive(true);
                AttributesScreen.SetActive(false);
                // The crystal page height is 130 units per scene child, so 6 entries give 780, and
                // the page is moved to the top.
                CrystalsContentTransform.sizeDelta = new Vector2(CrystalsContentTransform.sizeDelta.x, 130 * CrystalsContentTransform.childCount);
                CrystalsContentTransform.localPosition = Vector2.zero;

                BuyGemsAdsWarn.transform.parent.gameObject.SetActive(true);
                BuyGemsAdsWarn.text = FileBasedPrefs.GetInt("ads", 0) == -1 
                    || FileBasedPrefs.GetInt("Ultimate", 0) == 1 ? "" : LanguageManager.Instance.GetTextValue("ui_adsWand");
                if (goldToGemsButton.gameObject.activeInHierarchy)
                {
                    // Gold-to-gems needs the 15000 money that BuyGemsByGold takes; this check runs
                    // only while the button is visible.
                    goldToGemsButton.interactable = FileBasedPrefs.GetInt("money", 0) >= 15000;
                }
                // Gems-to-gold needs the 100 gems that BuyGold takes.
                if (gems >= 100)
                {
                    goldButton.interactable = true;
                }
                else
                {
                    goldButton.interactable = false;
                }

                Invoke("GamepadGemsSelection", 0.1f);
                break;
        }
        // Puts the list back at containerY, which WarningComplete saves before refreshing and
        // ShowShop resets to 0.
        ScrollContentTransform.localPosition = new Vector2(0, containerY);
        DrawSlots();
    }

    /// <summary>
    /// Links the visible, clickable rows of the list for gamepad up and down, skipping disabled
    /// rows. It then selects the first linked row, or clears the selection when none is clickable,
    /// and is invoked 0.1 seconds after rows are rebuilt.
    /// </summary>
    void GamepadShopSelection()
    {
        if (ScrollContentTransform.gameObject.activeInHierarchy && ScrollContentTransform.childCount > 0)
        {
            Navigation navigation;
            bool selectedFlag = false;
            int firstItemActive = -1;
            int childIndex = -1;
            for (int i = 0; i < ScrollContentTransform.childCount; i++)
            {
                // A row takes part only if it is active, has a Button and that Button is
                // interactable.
                if (ScrollContentTransform.GetChild(i).gameObject.activeInHierarchy &&
                    ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>() &&
                    ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>().interactable)
                {
                    if (!selectedFlag)
                    {
                        firstItemActive = i;
                        selectedFlag = true;
                    }

                    // Navigation is a struct, so it is copied, changed and assigned back to each
                    // button; changing the copy alone would have no effect. Each row links up to
                    // the previous clickable row, and that row links down to this one.
                    navigation = ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation;
                    if (childIndex != -1)
                    {
                        navigation.selectOnUp = ScrollContentTransform.GetChild(childIndex).gameObject.GetComponent<Button>();
                        ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation = navigation;

                        navigation = ScrollContentTransform.GetChild(childIndex).gameObject.GetComponent<Button>().navigation;
                        navigation.selectOnDown = ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>();
                        ScrollContentTransform.GetChild(childIndex).gameObject.GetComponent<Button>().navigation = navigation;

                    }

                    childIndex = i;
                }
            }

            if(firstItemActive != -1)
            {
                // The first clickable row found becomes the EventSystem selection.
                FindObjectOfType<EventSystem>().SetSelectedGameObject(ScrollContentTransform.GetChild(firstItemActive).gameObject);
            }
            else
            {
                FindObjectOfType<EventSystem>().SetSelectedGameObject(null);
            }
        }
    }

    /// <summary>
    /// Applies the same linking and first selection to the crystal page entries.
    /// </summary>
    void GamepadGemsSelection()
    {
        if (CrystalsContentTransform.gameObject.activeInHierarchy && CrystalsContentTransform.childCount > 0)
        {
            Navigation navigation;
            bool selectedFlag = false;
            int firstItemActive = -1;
            int childIndex = -1;
            for (int i = 0; i < CrystalsContentTransform.childCount; i++)
            {
                if (CrystalsContentTransform.GetChild(i).gameObject.activeInHierarchy)
                {
                    //если есть файл платформы и это не Windows, то отключаем только кнопку
                    if (CrystalsContentTransform.GetChild(i).gameObject.GetComponent<PlatformTool>() &&
                        !CrystalsContentTransform.GetChild(i).gameObject.GetComponent<PlatformTool>().Windows)
                    {
                        // Entries carrying a PlatformTool whose Windows flag is false are disabled
                        // before linking, so they drop out of navigation.
                        CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().interactable = false;
                    }
                    if (CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>() &&
                        CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().interactable)
                    {
                        if (!selectedFlag)
                        {
                            firstItemActive = i;
                            selectedFlag = true;
                        }

                        navigation = CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation;
                        if (childIndex != -1)
                        {
                            navigation.selectOnUp = CrystalsContentTransform.GetChild(childIndex).gameObject.GetComponent<Button>();
                            CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation = navigation;

                            navigation = CrystalsContentTransform.GetChild(childIndex).gameObject.GetComponent<Button>().navigation;
                            navigation.selectOnDown = CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>();
                            CrystalsContentTransform.GetChild(childIndex).gameObject.GetComponent<Button>().navigation = navigation;

                        }

                        childIndex = i;
                    }
                }
            }

            if (firstItemActive != -1)
            {
                FindObjectOfType<EventSystem>().SetSelectedGameObject(CrystalsContentTransform.GetChild(firstItemActive).gameObject);
            }
            else
            {
                FindObjectOfType<EventSystem>().SetSelectedGameObject(null);
            }
        }
    }

    /// <summary>
    /// Paints eight inventory slots. The first items.Count slots show the item's icon over grey and
    /// the rest turn transparent; items past the eighth are not drawn.
    /// </summary>
    public void DrawSlots()
    {
        for (int i = 0; i < 8; i++)
        {
            if (i < SO_ItemsDB.items.Count)
            {
                slots[i].transform.GetChild(0).GetComponent<Image>().color = Color.grey;
                slots[i].transform.GetChild(0).GetComponent<Image>().sprite = SO_ItemsDB.items[i].Icon;
            }
            else
            {
                slots[i].transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            }
        }
    }

    /// <summary>
    /// Row handler for Usables, Passives and Artifacts. It reads the row's array index from the
    /// clicked object's name, stores it, and opens a confirmation with the price that
    /// WarningComplete will charge.
    /// </summary>
    public void BuyItemButton()
    {
        // Relies on the clicked row being the EventSystem's current selection. The name ends in
        // "~" plus the index, so a clone named BuyButton(Clone)~7 gives 7.
        string[] split = new string(EventSystem.current.currentSelectedGameObject.name.ToCharArray()).Split(new char[] { '~' });
        int i = (int.Parse("" + split[split.Length - 1]));
        index = i;

        if (tab == ShopTabs.Usables)
        {
            // Four usable classes get their own wording, with the class name from charClass; they
            // are priced at the full PriceNormal.
            if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVION)
            {                
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_resSkills") + " " + charClass() + " " +
                    LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal +
                    " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
            else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVIONGREAT)
            {
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_resSkillsBack") + " " + charClass() + " " + 
                    LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal +
                    " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
            else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP)
            {
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buySkill") + " " + charClass() + " " +
                    LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal +
                    " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
            else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP_GREAT)
            {
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buySkillGreat") + " " + charClass() + " " +
                    LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal +
                    " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
            else if (SO_ItemsDB.usableItems[index].unique)
            {
                // Other usables show the full price when unique and PriceNormal / 10 otherwise,
                // matching the row built by UpdateShopDisplay.
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.usableItems[i].PriceNormal +
                         " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
            else
            {
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.usableItems[i].PriceNormal / 10 +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
        }
        else if (tab == ShopTabs.Passives)
        {
            // Passives use the same unique-or-tenth pricing.
            if (SO_ItemsDB.passiveItems[index].unique)
            {
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.passiveItems[i].PriceNormal +
                         " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
            else
            {
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.passiveItems[i].PriceNormal / 10 +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
        }
        else if (tab == ShopTabs.Artifacts)
        {
            // Artifacts are priced at a tenth of PriceNormal.
            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.artifactItems[i].PriceNormal / 10 +
                        " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
        }
    }

    public void Button_CloseHiringScreen()
    {
        // Hides the pet hire panel through its PRUI_Controller; WarningComplete's Pets branch
        // calls this after a purchase.
        HiringScreen.GetComponent<PRUI_Controller>().Hide();
    }

    /// <summary>
    /// Row handler for pets. Depending on the current character's pet state, it selects an owned
    /// pet, deselects the selected one, or opens the hire screen for a pet not yet owned.
    /// </summary>
    public void BuyPetButton()
    {        
        string[] split = new string(EventSystem.current.currentSelectedGameObject.name.ToCharArray()).Split(new char[] { '~' });
        int i = (int.Parse("" + split[split.Length - 1]));
        index = i;

        // The pet is fetched by the same enum index that ShowPetsList used to build the row.
        Mob pet = PetsDB.Instance.GetPet((PetsDB.Pets)index).GetComponent<Mob>();

        // Owned but not selected: the previously selected pet, whose key is kept in the "pet" plus
        // curChar string, drops to -1, and this one becomes the selection with value 1.
        if (FileBasedPrefs.GetInt(pet.creatureID + FileBasedPrefs.GetInt("curChar", 0), 0) < 0)
        {
            //если есть выбранный питомец - выделяем ему минус
            if(FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), "") != "")
            {
                FileBasedPrefs.SetInt(FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), ""), -1);
            }
            FileBasedPrefs.SetString("pet" + FileBasedPrefs.GetInt("curChar", 0), pet.creatureID + FileBasedPrefs.GetInt("curChar", 0));
            FileBasedPrefs.SetInt(pet.creatureID + FileBasedPrefs.GetInt("curChar", 0), 1);
            UpdateShopDisplay();
        }
        //если питомец выбран - выделяем ему узамен минус
        else if (FileBasedPrefs.GetInt(pet.creatureID + FileBasedPrefs.GetInt("curChar", 0), 0) > 0)
        {
            // Selected: clicking again returns it to owned (-1) and clears the selection string.
            FileBasedPrefs.SetInt(pet.creatureID + FileBasedPrefs.GetInt("curChar", 0), -1);
            FileBasedPrefs.SetString("pet" + FileBasedPrefs.GetInt("curChar", 0), "");
            UpdateShopDisplay();
        }
        else
        {
            // Not owned: health and stamina are topped up so the hire panel shows full values.
            // WarningComplete's Pets branch later uses the index stored above.
            pet.HP_cur = pet.HP_max;
            pet.ST_cur = pet.ST_max;

            HiringScreen.gameObject.SetActive(true);
            HiringScreen.ShowPetStats(pet);
        }
    }

    /// <summary>
    /// Row handler for equipment. Using equipmentTab and, for weapons, the class, it equips an
    /// owned piece, unequips the equipped one, or asks to buy a found one.
    /// </summary>
    public void BuyEquipmentButton()
    {
        string[] split = new string(EventSystem.current.currentSelectedGameObject.name.ToCharArray()).Split(new char[] { '~' });
        int i = (int.Parse("" + split[split.Length - 1]));
        index = i;
        switch (equipmentTab)
        {
            //Head
            case equipmentTypes.Head:
                // Owned and unequipped: the old head turns back into a negative durability and the
                // new one becomes durability + 100. With the old head at 104 and the clicked one
                // at -3, they end at -4 and 103.
                if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentHead[i].Name, 0) < 0)
                {
                    if (Head != null)
                    {
                        Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(Head.Name, 0) - 100));
                        FileBasedPrefs.SetInt(Head.Name, -(FileBasedPrefs.GetInt(Head.Name, 0) - 100));
                    }
                    Head = SO_ItemsDB.equipmentHead[i];
                    Debug.Log("New head: " + (Mathf.Abs(FileBasedPrefs.GetInt(Head.Name, 0)) + 100));
                    FileBasedPrefs.SetInt(Head.Name, Mathf.Abs(FileBasedPrefs.GetInt(Head.Name, 0)) + 100);
                    UpdateShopDisplay();
                }
                else if (SO_ItemsDB.equipmentHead[i] == Head)
                {
                    // Clicking the equipped head unequips it, so 104 becomes -4 and the slot
                    // empties.
                    FileBasedPrefs.SetInt(Head.Name, -(FileBasedPrefs.GetInt(Head.Name, 0) - 100));
                    Head = null;
                    UpdateShopDisplay();
                }
                else
                {
                    // Found but not bought: a confirmation at PriceNormal / 10, and
                    // WarningComplete finishes the purchase with the stored index.
                    ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentHead[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                }
                break;
            // Body rows use the same equip, unequip and buy rules, with the Body field.
            case equipmentTypes.Body:
                //Body
                if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentBody[i].Name, 0) < 0)
                {
                    if (Body != null)
                    {
                        Debug.Log("Old body: " + -(FileBasedPrefs.GetInt(Body.Name, 0) - 100));
                        FileBasedPrefs.SetInt(Body.Name, -(FileBasedPrefs.GetInt(Body.Name, 0) - 100));
                    }
                    Body = SO_ItemsDB.equipmentBody[i];
                    Debug.Log("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(Body.Name, 0)) + 100));
                    FileBasedPrefs.SetInt(Body.Name, Mathf.Abs(FileBasedPrefs.GetInt(Body.Name, 0)) + 100);
                    UpdateShopDisplay();
                }
                else if (SO_ItemsDB.equipmentBody[i] == Body)
                {
                    FileBasedPrefs.SetInt(Body.Name, -(FileBasedPrefs.GetInt(Body.Name, 0) - 100));
                    Body = null;
                    UpdateShopDisplay();
                }
                else
                {
                    ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentBody[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                }
                break;
            case equipmentTypes.Weapon:
                // Weapons use the array and field for the current classIndex, and each case
                // repeats the head rules; classIndex values outside 0 to 5 do nothing.
                var Class = FindObjectOfType<ChoseCharsManager>().classIndex;
                switch (Class)
                {
                    //Weapon
                    case 0:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_WARRIOR[i].Name, 0) < 0)
                        {
                            if (Weapon_WARRIOR != null)
                            {
                                Debug.Log("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100));
                            }
                            Weapon_WARRIOR = SO_ItemsDB.equipmentWeapon_WARRIOR[i];
                            Debug.Log("New Weapon: " + (Mathf.Abs((FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0))) + 100));
                            FileBasedPrefs.SetInt(Weapon_WARRIOR.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_WARRIOR[i] == Weapon_WARRIOR)
                        {
                            FileBasedPrefs.SetInt(Weapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100));
                            Weapon_WARRIOR = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentWeapon_WARRIOR[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    case 1:
                        // Archer weapons, same rules.
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_ARCHER[i].Name, 0) < 0)
                        {
                            if (Weapon_ARCHER != null)
                            {
                                Debug.Log("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_ARCHER.Name, -(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100));
                            }
                            Weapon_ARCHER = SO_ItemsDB.equipmentWeapon_ARCHER[i];
                            Debug.Log("New Weapon: " + (Mathf.Abs((FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0))) + 100));
                            FileBasedPrefs.SetInt(Weapon_ARCHER.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_ARCHER[i] == Weapon_ARCHER)
                        {
                            FileBasedPrefs.SetInt(Weapon_ARCHER.Name, -(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100));
                            Weapon_ARCHER = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentWeapon_ARCHER[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    case 2:
                        // Wizard weapons, same rules.
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_WIZARD[i].Name, 0) < 0)
                        {
                            if (Weapon_WIZARD != null)
                            {
                                Debug.Log("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_WIZARD.Name, -(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100));
                            }
                            Weapon_WIZARD = SO_ItemsDB.equipmentWeapon_WIZARD[i];
                            Debug.Log("New Weapon: " + (Mathf.Abs((FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0))) + 100));
                            FileBasedPrefs.SetInt(Weapon_WIZARD.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_WIZARD[i] == Weapon_WIZARD)
                        {
                            FileBasedPrefs.SetInt(Weapon_WIZARD.Name, -(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100));
                            Weapon_WIZARD = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentWeapon_WIZARD[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    //Hunter
                    case 3:
                        // Hunter weapons, same rules.
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_HUNTER[i].Name, 0) < 0)
                        {
                            if (Weapon_HUNTER != null)
                            {
                                Debug.Log("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_HUNTER.Name, -(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100));
                            }
                            Weapon_HUNTER = SO_ItemsDB.equipmentWeapon_HUNTER[i];
                            Debug.Log("New Weapon: " + (Mathf.Abs((FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0))) + 100));
                            FileBasedPrefs.SetInt(Weapon_HUNTER.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_HUNTER[i] == Weapon_HUNTER)
                        {
                            FileBasedPrefs.SetInt(Weapon_HUNTER.Name, -(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100));
                            Weapon_HUNTER = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentWeapon_HUNTER[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    //BERSERKER
                    case 4:
                        // Berserker weapons, same rules.
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_BERSERKER[i].Name, 0) < 0)
                        {
                            if (Weapon_BERSERKER != null)
                            {
                                Debug.Log("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_BERSERKER.Name, -(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100));
                            }
                            Weapon_BERSERKER = SO_ItemsDB.equipmentWeapon_BERSERKER[i];
                            Debug.Log("New Weapon: " + (Mathf.Abs((FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0))) + 100));
                            FileBasedPrefs.SetInt(Weapon_BERSERKER.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_BERSERKER[i] == Weapon_BERSERKER)
                        {
                            FileBasedPrefs.SetInt(Weapon_BERSERKER.Name, -(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100));
                            Weapon_BERSERKER = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentWeapon_BERSERKER[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    case 5:
                        // Necromancer weapons, same rules.
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_NECROMANCER[i].Name, 0) < 0)
                        {
                            if (Weapon_NECROMANCER != null)
                            {
                                Debug.Log("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100));
                            }
                            Weapon_NECROMANCER = SO_ItemsDB.equipmentWeapon_NECROMANCER[i];
                            Debug.Log("New Weapon: " + (Mathf.Abs((FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0))) + 100));
                            FileBasedPrefs.SetInt(Weapon_NECROMANCER.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_NECROMANCER[i] == Weapon_NECROMANCER)
                        {
                            FileBasedPrefs.SetInt(Weapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100));
                            Weapon_NECROMANCER = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentWeapon_NECROMANCER[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    default: break;
                }
                
                break;

            // Second weapons follow the same per-class pattern. Class 4 has no case, so a click
            // under it does nothing.
            case equipmentTypes.SecondWeapon:
                //SecondWeapon
                var Class1 = FindObjectOfType<ChoseCharsManager>().classIndex;
                switch(Class1)
                {
                    case 0:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_WARRIOR[i].Name, 0) < 0)
                        {
                            if (SecondWeapon_WARRIOR != null)
                            {
                                Debug.Log("Old body: " + -(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100));
                                FileBasedPrefs.SetInt(SecondWeapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100));
                            }
                            SecondWeapon_WARRIOR = SO_ItemsDB.equipmentSecondWeapon_WARRIOR[i];
                            Debug.Log("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(SecondWeapon_WARRIOR.Name, Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentSecondWeapon_WARRIOR[i] == SecondWeapon_WARRIOR)
                        {
                            FileBasedPrefs.SetInt(SecondWeapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100));
                            SecondWeapon_WARRIOR = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentSecondWeapon_WARRIOR[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    case 1:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_ARCHER[i].Name, 0) < 0)
                        {
                            if (SecondWeapon_ARCHER != null)
                            {
                                Debug.Log("Old body: " + -(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(SecondWeapon_ARCHER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100));
                            }
                            SecondWeapon_ARCHER = SO_ItemsDB.equipmentSecondWeapon_ARCHER[i];
                            Debug.Log("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(SecondWeapon_ARCHER.Name, Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentSecondWeapon_ARCHER[i] == SecondWeapon_ARCHER)
                        {
                            FileBasedPrefs.SetInt(SecondWeapon_ARCHER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100));
                            SecondWeapon_ARCHER = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentSecondWeapon_ARCHER[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    case 2:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_WIZARD[i].Name, 0) < 0)
                        {
                            if (SecondWeapon_WIZARD != null)
                            {
                                Debug.Log("Old body: " + -(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100));
                                FileBasedPrefs.SetInt(SecondWeapon_WIZARD.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100));
                            }
                            SecondWeapon_WIZARD = SO_ItemsDB.equipmentSecondWeapon_WIZARD[i];
                            Debug.Log("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(SecondWeapon_WIZARD.Name, Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentSecondWeapon_WIZARD[i] == SecondWeapon_WIZARD)
                        {
                            FileBasedPrefs.SetInt(SecondWeapon_WIZARD.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100));
                            SecondWeapon_WIZARD = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentSecondWeapon_WIZARD[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    //Hunter
                    case 3:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_HUNTER[i].Name, 0) < 0)
                        {
                            if (SecondWeapon_HUNTER != null)
                            {
                                Debug.Log("Old body: " + -(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(SecondWeapon_HUNTER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100));
                            }
                            SecondWeapon_HUNTER = SO_ItemsDB.equipmentSecondWeapon_HUNTER[i];
                            Debug.Log("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(SecondWeapon_HUNTER.Name, Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentSecondWeapon_HUNTER[i] == SecondWeapon_HUNTER)
                        {
                            FileBasedPrefs.SetInt(SecondWeapon_HUNTER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100));
                            SecondWeapon_HUNTER = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentSecondWeapon_HUNTER[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    case 5:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[i].Name, 0) < 0)
                        {
                            if (SecondWeapon_NECROMANCER != null)
                            {
                                Debug.Log("Old body: " + -(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(SecondWeapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100));
                            }
                            SecondWeapon_NECROMANCER = SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[i];
                            Debug.Log("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(SecondWeapon_NECROMANCER.Name, Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[i] == SecondWeapon_NECROMANCER)
                        {
                            FileBasedPrefs.SetInt(SecondWeapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100));
                            SecondWeapon_NECROMANCER = null;
                            UpdateShopDisplay();
                        }
                        else
                        {
                            ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + (SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[i].PriceNormal / 10) +
                            " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        }
                        break;
                    default: break;
                }
                break;
        }
    }

    /// <summary>
    /// Returns the localized class name for classIndex 0 to 5, used in the usable confirmation
    /// texts; any other value gives "???".
    /// </summary>
    string charClass()
    {
        int Class = FindObjectOfType<ChoseCharsManager>().classIndex;
        if (Class == 0)
        {
            return LanguageManager.Instance.GetTextValue("WARRIOR");
        }
        else if (Class == 1)
        {
            return LanguageManager.Instance.GetTextValue("ARCHER");
        }
        else if (Class == 2)
        {
            return LanguageManager.Instance.GetTextValue("WIZARD");
        }
        else if (Class == 3)
        {
            return LanguageManager.Instance.GetTextValue("HUNTER");
        }
        else if (Class == 4)
        {
            return LanguageManager.Instance.GetTextValue("BERSERKER");
        }
        else if (Class == 5)
        {
            return LanguageManager.Instance.GetTextValue("NECROMANCER");
        }
        return "???";
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Отторгжаем буфер покупки
    /// </summary>
    public void ShowWarning(string text)
    {
        // Opens the confirmation dialog with the given text. What confirming does is decided later
        // by WarningComplete from tab, equipmentTab and index.
        BuyWarning.SetActive(true);
        BuyWarning.GetComponentInChildren<Text>().text = text;
    }
   
    /// <summary>
    /// Окончательно покупаем
    /// </summary>
    public void WarningComplete()
    {        
        // Confirms the pending action. With the list open it buys the row stored in index for the
        // current tab; with the list closed it sells back inventory slot index. Gems are deducted
        // without checking the balance again, because affordability was checked when the row was
        // made clickable.
        if (Shop.activeInHierarchy)
        {
            if (tab == ShopTabs.Equipment)
            {
                switch (equipmentTab)
                {
                    case equipmentTypes.Head:
                        // Equipment purchase: the previously equipped piece returns to owned with
                        // a negative durability, and the new piece is equipped at full durability
                        // + 100. The price is a tenth of PriceNormal. With maxDurability 5 and
                        // bld_blacksmith 2, the stored value is 106.
                        if (Head != null)
                        {
                            Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(Head.Name, 0) - 100));
                            FileBasedPrefs.SetInt(Head.Name, -(FileBasedPrefs.GetInt(Head.Name, 0) - 100));
                        }
                        Head = SO_ItemsDB.equipmentHead[index];
                        Debug.Log("New head: " + (Mathf.Abs(FileBasedPrefs.GetInt(Head.Name, 0)) + 100));
                        FileBasedPrefs.SetInt(Head.Name, Head.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                        FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Head.PriceNormal / 10);
                        UpdateShopDisplay();
                        break;
                    case equipmentTypes.Body:
                        if (Body != null)
                        {
                            Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(Body.Name, 0) - 100));
                            FileBasedPrefs.SetInt(Body.Name, -(FileBasedPrefs.GetInt(Body.Name, 0) - 100));
                        }
                        // Body purchase, same steps with the Body field.
                        Body = SO_ItemsDB.equipmentBody[index];
                        Debug.Log("New head: " + (Mathf.Abs(FileBasedPrefs.GetInt(Body.Name, 0)) + 100));
                        FileBasedPrefs.SetInt(Body.Name, Body.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                        FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Body.PriceNormal / 10);
                        UpdateShopDisplay();
                        break;
                    case equipmentTypes.Weapon:
                        // Weapon purchase for the current classIndex, same steps per class field.
                        var Class = FindObjectOfType<ChoseCharsManager>().classIndex;
                        switch (Class)
                        {
                            case 0:
                                if (Weapon_WARRIOR != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100));
                                }
                                Weapon_WARRIOR = SO_ItemsDB.equipmentWeapon_WARRIOR[index];
                                Debug.Log("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(Weapon_WARRIOR.Name, Weapon_WARRIOR.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_WARRIOR.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 1:
                                if (Weapon_ARCHER != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_ARCHER.Name, -(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100));
                                }
                                Weapon_ARCHER = SO_ItemsDB.equipmentWeapon_ARCHER[index];
                                Debug.Log("New Weapon: " + (Weapon_ARCHER.maxDurability) + 100);
                                FileBasedPrefs.SetInt(Weapon_ARCHER.Name, Weapon_ARCHER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_ARCHER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 2:
                                if (Weapon_WIZARD != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_WIZARD.Name, -(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100));
                                }
                                Weapon_WIZARD = SO_ItemsDB.equipmentWeapon_WIZARD[index];
                                Debug.Log("New Weapon: " + (Weapon_WIZARD.maxDurability) + 100);
                                FileBasedPrefs.SetInt(Weapon_WIZARD.Name, Weapon_WIZARD.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_WIZARD.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 3:
                                if (Weapon_HUNTER != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_HUNTER.Name, -(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100));
                                }
                                Weapon_HUNTER = SO_ItemsDB.equipmentWeapon_HUNTER[index];
                                Debug.Log("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(Weapon_HUNTER.Name, Weapon_HUNTER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_HUNTER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 4:
                                if (Weapon_BERSERKER != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_BERSERKER.Name, -(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100));
                                }
                                Weapon_BERSERKER = SO_ItemsDB.equipmentWeapon_BERSERKER[index];
                                Debug.Log("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(Weapon_BERSERKER.Name, Weapon_BERSERKER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_BERSERKER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 5:
                                if (Weapon_NECROMANCER != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100));
                                }
                                Weapon_NECROMANCER = SO_ItemsDB.equipmentWeapon_NECROMANCER[index];
                                Debug.Log("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(Weapon_NECROMANCER.Name, Weapon_NECROMANCER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_NECROMANCER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            default:break;
                        }
                        break;
                    case equipmentTypes.SecondWeapon:
                        // Second-weapon purchase per class; class 4 has no case here either.
                        var Class1 = FindObjectOfType<ChoseCharsManager>().classIndex;
                        switch (Class1)
                        {
                            case 0:
                                if (SecondWeapon_WARRIOR != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(SecondWeapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100));
                                }
                                SecondWeapon_WARRIOR = SO_ItemsDB.equipmentSecondWeapon_WARRIOR[index];
                                Debug.Log("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(SecondWeapon_WARRIOR.Name, SecondWeapon_WARRIOR.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SecondWeapon_WARRIOR.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 1:
                                if (SecondWeapon_ARCHER != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(SecondWeapon_ARCHER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100));
                                }
                                SecondWeapon_ARCHER = SO_ItemsDB.equipmentSecondWeapon_ARCHER[index];
                                Debug.Log("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(SecondWeapon_ARCHER.Name, SecondWeapon_ARCHER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SecondWeapon_ARCHER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break; 
                            case 2:
                                if (SecondWeapon_WIZARD != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(SecondWeapon_WIZARD.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100));
                                }
                                SecondWeapon_WIZARD = SO_ItemsDB.equipmentSecondWeapon_WIZARD[index];
                                Debug.Log("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(SecondWeapon_WIZARD.Name, SecondWeapon_WIZARD.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SecondWeapon_WIZARD.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 3:
                                if (SecondWeapon_HUNTER != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(SecondWeapon_HUNTER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100));
                                }
                                SecondWeapon_HUNTER = SO_ItemsDB.equipmentSecondWeapon_HUNTER[index];
                                Debug.Log("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(SecondWeapon_HUNTER.Name, SecondWeapon_HUNTER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SecondWeapon_HUNTER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 5:
                                if (SecondWeapon_NECROMANCER != null)
                                {
                                    Debug.Log("Old head: " + -(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(SecondWeapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100));
                                }
                                SecondWeapon_NECROMANCER = SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[index];
                                Debug.Log("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(SecondWeapon_NECROMANCER.Name, SecondWeapon_NECROMANCER.maxDurability + FileBasedPrefs.GetInt("bld_blacksmith", 0) - 1 + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SecondWeapon_NECROMANCER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            default: break;
                        }
                        break;
                }
            }
            else if (tab == ShopTabs.Usables)
            {
                // Скилл разлочивания
                if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVION)
                {
                    // _OBLIVION calls ResetCurrentPet on the pet controller and charges the full
                    // price; nothing is added to the inventory.
                    FindObjectOfType<PetUI_controller>().ResetCurrentPet();
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal);
                }
                //Скилл сброса на дефолт
                else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVIONGREAT)
                {
                    // _OBLIVIONGREAT calls ChoseCharsManager.ResetSkills with the item's use sound
                    // and charges the full price.
                    FindObjectOfType<ChoseCharsManager>().ResetSkills(SO_ItemsDB.usableItems[index].useSound, true);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal);
                }
                else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP)
                {
                    // _ADD_XP and _ADD_XP_GREAT call AddLvl or AddLvlGreat, and the list is kept
                    // open for them further down.
                    FindObjectOfType<ChoseCharsManager>().AddLvl(SO_ItemsDB.usableItems[index].useSound);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal);
                }
                else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP_GREAT)
                {
                    FindObjectOfType<ChoseCharsManager>().AddLvlGreat(SO_ItemsDB.usableItems[index].useSound);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal);
                }
                else if (SO_ItemsDB.usableItems[index].unique)
                {
                    // Other usables go into the inventory list and their count pref rises by one,
                    // which LoadBuyed turns back into copies on the next start: a count of 1
                    // becomes 2, meaning one copy.
                    SO_ItemsDB.items.Add(SO_ItemsDB.usableItems[index]);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal);
                    FileBasedPrefs.SetInt(SO_ItemsDB.usableItems[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.usableItems[index].Name, 0) + 1);
                }
                else
                {
                    SO_ItemsDB.items.Add(SO_ItemsDB.usableItems[index]);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal / 10);
                    FileBasedPrefs.SetInt(SO_ItemsDB.usableItems[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.usableItems[index].Name, 0) + 1);
                }
            }
            else if (tab == ShopTabs.Passives)
            {
                if (SO_ItemsDB.passiveItems[index].unique)
                {
                    // Passives are added with the same count increment as usables, at full or
                    // tenth price.
                    SO_ItemsDB.items.Add(SO_ItemsDB.passiveItems[index]);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.passiveItems[index].PriceNormal);
                    FileBasedPrefs.SetInt(SO_ItemsDB.passiveItems[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.passiveItems[index].Name, 0) + 1);
                }
                else
                {
                    SO_ItemsDB.items.Add(SO_ItemsDB.passiveItems[index]);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.passiveItems[index].PriceNormal / 10);
                    FileBasedPrefs.SetInt(SO_ItemsDB.passiveItems[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.passiveItems[index].Name, 0) + 1);
                }
            }
            else if (tab == ShopTabs.Artifacts)
            {
                // Artifacts are added and counted the same way, at a tenth of PriceNormal.
                SO_ItemsDB.items.Add(SO_ItemsDB.artifactItems[index]);
                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.artifactItems[index].PriceNormal / 10);
                FileBasedPrefs.SetInt(SO_ItemsDB.artifactItems[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.artifactItems[index].Name, 0) + 1);
            }
            else if (tab == ShopTabs.Pets)
            {
                // Pet purchase: the previous selection becomes owned (-1), the new pet is selected
                // with 1, and mobPrice is charged. The hire screen then closes and the list is
                // rebuilt.
                Mob pet = PetsDB.Instance.GetPet((PetsDB.Pets)index).GetComponent<Mob>();

                if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), "") != "")
                {
                    FileBasedPrefs.SetInt(FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), ""), -1);
                }
                FileBasedPrefs.SetString("pet" + FileBasedPrefs.GetInt("curChar", 0), pet.creatureID + FileBasedPrefs.GetInt("curChar", 0));
                FileBasedPrefs.SetInt(pet.creatureID + FileBasedPrefs.GetInt("curChar", 0), 1);
                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - pet.mobPrice);

                Button_CloseHiringScreen();
                UpdateShopDisplay();

                Invoke("GamepadShopSelection", 0.1f);
            }
        } //если извлектаем предмет из слота
        else
        {
            // Sell-back: the refund mirrors the price, full for unique items and a tenth
            // otherwise. The count pref drops by one only while it is above 1, so the item stays
            // unlocked in the list.
            if (SO_ItemsDB.items[index].unique)
            {
                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + SO_ItemsDB.items[index].PriceNormal);
                if (FileBasedPrefs.GetInt(SO_ItemsDB.items[index].Name, 0) > 1)
                {
                    FileBasedPrefs.SetInt(SO_ItemsDB.items[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.items[index].Name, 0) - 1);
                }
            }
            else
            {
                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + SO_ItemsDB.items[index].PriceNormal / 10);
                if (FileBasedPrefs.GetInt(SO_ItemsDB.items[index].Name, 0) > 1)
                {
                    FileBasedPrefs.SetInt(SO_ItemsDB.items[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.items[index].Name, 0) - 1);
                }
            }
            
            // Removed after the refund so that items[index] is still this item while the refund is
            // read; later slots shift down by one.
            SO_ItemsDB.items.RemoveAt(index);
        }

        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(SfxBuyItem);
        }
        BuyWarning.SetActive(false);
        var GemsText = FindObjectOfType<ChoseCharsManager>().GemsText;
        // The 0,0 format adds group separators, but below 10 it would pad a leading zero (5 as
        // 05), so small balances use ToString.
        GemsText.text = FileBasedPrefs.GetInt("gems", 0) >= 10 ?
            string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0)) : FileBasedPrefs.GetInt("gems", 0).ToString();

        // After the level-adding usables, the list stays open; other confirmations run
        // ShowShop(false).
        if (SO_ItemsDB.usableItems[index].itemClass != ItemsClasses._ADD_XP && SO_ItemsDB.usableItems[index].itemClass != ItemsClasses._ADD_XP_GREAT)
        {
            ShowShop(false);
        }
        DrawSlots();

        // Saves the scroll position so that the refresh below restores it.
        containerY = ScrollContentTransform.localPosition.y;  
        if (Shop.gameObject.activeInHierarchy)
        {
            UpdateShopDisplay();
        }
    }
    
    /// <summary>
    /// Cancels any of the three confirmations without changes; index and tab keep their values.
    /// </summary>
    public void CloseWarning()
    {
        BuyWarning.SetActive(false);
        BuyGoldWarning.SetActive(false);
        BuyGoldByGemsWarning.SetActive(false);
        DrawSlots();
    }



    /// <summary>
    /// Scrollbars moved by the vertical stick in Update: ScrollShop for the list and ScrollGems for
    /// the crystal page.
    /// </summary>
    public Scrollbar ScrollShop;
    public Scrollbar ScrollGems;
    public Scrollbar ScrollDescr;

    /// <summary>
    /// Opens the gems-to-gold confirmation; the refresh also resets the exchange buttons'
    /// clickability.
    /// </summary>
    public void BuyGoldButton()
    {
        BuyGoldWarning.SetActive(true);
        UpdateShopDisplay();
    }

    public void BuyGold()
    {
        // Exchanges 100 gems for 15000 money, then refreshes both counters with the same below-10
        // formatting rule. The balance check is goldButton's clickability, set on the Crystals
        // tab.
        FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - 100);
        FileBasedPrefs.SetInt("money", FileBasedPrefs.GetInt("money", 0) + 15000);
        FindObjectOfType<ChoseCharsManager>().GemsText.text = FileBasedPrefs.GetInt("gems", 0) < 10 ?
            FileBasedPrefs.GetInt("gems", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0));
        FindObjectOfType<ChoseCharsManager>().CoinsText.text = FileBasedPrefs.GetInt("money", 0) < 10 ?
            FileBasedPrefs.GetInt("money", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("money", 0));

        BuyGoldWarning.SetActive(false);
        UpdateShopDisplay();

        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(SfxGoldShop);
        }
    }

    public void BuyGemsByGoldButton()
    {
        // Opens the gold-to-gems confirmation and refreshes the page.
        BuyGoldByGemsWarning.SetActive(true);
        UpdateShopDisplay();
    }

    public void BuyGemsByGold()
    {
        // Exchanges 15000 money for 80 gems; goldToGemsButton is clickable from 15000 money.
        FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + 80);
        FileBasedPrefs.SetInt("money", FileBasedPrefs.GetInt("money", 0) - 15000);
        FindObjectOfType<ChoseCharsManager>().GemsText.text = FileBasedPrefs.GetInt("gems", 0) < 10 ?
            FileBasedPrefs.GetInt("gems", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0));
        FindObjectOfType<ChoseCharsManager>().CoinsText.text = FileBasedPrefs.GetInt("money", 0) < 10 ?
            FileBasedPrefs.GetInt("money", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("money", 0));

        BuyGoldByGemsWarning.SetActive(false);
        UpdateShopDisplay();

        if (SFXController.Instance && initialized)
        {
            SFXController.Instance.PlaySFX(SfxGoldShop);
        }
    }
}
