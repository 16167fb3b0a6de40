/*
 * Runs the inventory screen for the local player's character. It copies the character's inventory
 * list, its equipped slots and its artifact slots into UI images. It shows a details panel for the
 * chosen item and carries out equip, unequip, use, drop, sell, put-in-chest and destroy actions.
 * Slot handlers set selectedIndex: 0 and up index character.inventory, and -1 to -9 stand for
 * ring, head, amulet, shield, body, weapon and the three artifact slots. The action buttons then
 * act on whatever selectedIndex names. Most actions change the character and then call
 * DisplayInventory, which redraws every slot and then the details panel, so the screen is rebuilt
 * from character state each time. In a network session, drops are respawned through BoltNetwork
 * and equipment changes are sent to the character's network controller.
 */
using Photon.Bolt;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using SmartLocalization;

public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Fetched again from GameManager on every access, so each use sees the current local player;
    /// nothing is cached in this class.
    /// </summary>
    private Character character { get { return GameManager.Instance.Player_Mine(true); } }
    private GameManager GM { get { return GameManager.Instance; } }

    /// <summary>
    /// Quality border colors read by CreateChildImage: entry 1 for UNCOMMON2 through entry 4 for
    /// LEGENDARY5. COMMON1 hides the border instead of reading entry 0.
    /// </summary>
    public Color[] QualitiesColors = new Color[5];

    /// <summary>
    /// When true, the details panel offers Sell and Sell-all buttons priced for the trader. When
    /// chest is true and sell is false, butSell is relabelled as a put-in-chest button instead, and
    /// the usable quick slots are not offered.
    /// </summary>
    public bool sell;
    public bool chest;

    [Header("Slots")]
    public Image[] inventoryMain;
    public RectTransform invSizeRect;
    public Sprite defaultSprite;
    /// <summary>
    /// Prefab placed under a slot's icon the first time that slot shows a usable stack larger than
    /// one; its Text shows the stack count.
    /// </summary>
    public GameObject itemSlotCount;
    public GameObject inputTips_pc;

    /// <summary>
    /// Six equipment slot images in the order ring, head, amulet, shield, body, weapon. OnEquipDown
    /// button index i maps to selectedIndex -(i+1) in the same order.
    /// </summary>
    [Header("Equip")]
    public Image[] equips;

    [Header("Details")]
    public Image detImage;
    public Text detTitle;
    public Text detClass;
    public Text detStats1;
    public Text detStats2;
    public Text detStats3;
    public Text detStats4;
    public GameObject det_EfListTitle;
    public Image EffectsScrollDarkBg;
    public Text detDetails;
    public Transform EffectsContainer;
    public GameObject EffectGO;
    public Transform EffectsPreviewContainer;
    public GameObject EffectPreviewGo;
    public Color colorArtifacts;
    public Color colorUsables;
    public Color colorPassives;
    public Button butEquip;
    public Button butDrop;
    public Button butSell;
    public Button butSellAll;
    public Button butUse;
    public Button butDestroy;
    public Button butDestroyAll;
    /// <summary>
    /// Quick-slot buttons for usables. Child 1 holds the icon, child 2 the count text and child 3
    /// the highlight drawn for curUsableIndex. Only the first usablesSize buttons are shown.
    /// </summary>
    public Button[] usSlots;
    /// <summary>
    /// Set by DestroyWarningButton (false) or DestroyALL_WarningButton (true), and read by
    /// DestroyWarningConfirm to destroy either the single selection or every matching copy.
    /// </summary>
    public bool destroyAll;
    /// <summary>
    /// Values 0 and up are inventory indices. -1..-6 are ring, head, amulet, shield, body and
    /// weapon, and -7..-9 are the three artifact slots. Drop, Sell, Equip and Destroy all branch on
    /// its sign and value.
    /// </summary>
    public int selectedIndex = -1;
    public Image DefaultHeadIcon;
    public Image DefaultBodyIcon;
    public Image DefaultLeftHandIcon;
    public Image DefaultRightHandIcon;
    public GameObject DestroyWarning;

    /// <summary>
    /// Three artifact slot buttons. Child 0 is a colored frame shown when an artifact is equipped,
    /// and child 1 is the icon image, which also carries the lock sprite for slots not yet opened.
    /// </summary>
    [Header("Artifacts")]
    public Button[] Art_buts;
    public Sprite lockIcon;

    [Header("Advanced Stats")]
    public Image bar_HP;
    public Image bar_MP;
    public Text txt_HP;
    public Text txt_MP;
    public Text txt_Coins;
    public Text txt_Gems;
    public Animator anim_Coins;
    public Animator anim_Gems;

    [Header("Audio")]
    public AudioClip InvOpenSound;
    public AudioClip InvCloseSound;
    public AudioClip EquipItemSound;
    public AudioClip UnequipItemSound;
    public AudioClip SelectItemSound;
    public AudioClip SellSound;
    /// <summary>
    /// Resolved in Init. Every play call checks it first, because the lookup can leave it null.
    /// </summary>
    SFXController SFX;

    [Header("Gamepad")]
    public Scrollbar VerticalBar;
    /// <summary>
    /// Quick slot whose highlight (child 3) is drawn white when the details panel lists the usable
    /// slots.
    /// </summary>
    public int curUsableIndex;

    /// <summary>
    /// Set at the end of Init. DisplayInventory runs Init lazily until this is true.
    /// </summary>
    bool inited;

    public void Init()
    {
        // Slots are laid out four per row, 140 units per row. For example, capacity 16 gives 16/4
        // = 4 rows and a height of 560.
        invSizeRect.sizeDelta = new Vector2(0, ((int) character.invSize + character.inv_mod) / 4 * 140);

        // Walks down from the last slot image and hides every slot at or past the capacity, so
        // only usable slots stay visible.
        for (int i = inventoryMain.Length - 1; i >= ((int)character.invSize + character.inv_mod); i--)
        {
            inventoryMain[i].gameObject.SetActive(false);
        }
        // Removes null entries, walking backwards so that removing one does not shift the indices
        // still to be visited.
        if (character.inventory.Count > 0)
        {
            for (int i = character.inventory.Count - 1; i >= 0; i--)
            {
                if (character.inventory[i] == null)
                {
                    character.inventory.RemoveAt(i);
                }
            }
        }

        invSizeRect.position = Vector3.zero;

        if (SFXController.Instance) { SFX = SFXController.Instance; }
        else { SFX = FindObjectOfType<SFXController>(); }

        // A normalizedPosition of (1,1) is the top-left of a ScrollRect, so the grid opens
        // scrolled to the first row.
        GetComponentInChildren<ScrollRect>().normalizedPosition = Vector2.one;

        // Open artifact slots come from the saved "bld_arts" level plus one, clamped to 1..3. A
        // saved 0 gives 1 slot, a saved 1 gives 2, and any value of 2 or more gives 3.
        int openedArtsCount = Mathf.Clamp(FileBasedPrefs.GetInt("bld_arts", 0) + 1, 1, 3);
        // Opened slots become clickable, and every opened slot after the first has its TipOnSelect
        // turned off. Locked slots show lockIcon on a dark 80% overlay. The child 0 frame starts
        // hidden until DisplayInventory finds an equipped artifact.
        for (int i = 0; i < 3; i++)
        {
            Art_buts[i].interactable = i < openedArtsCount;
            if (i != 0 && i < openedArtsCount)
            {
                Art_buts[i].GetComponent<TipOnSelect>().enabled = false;
            }
            Art_buts[i].transform.GetChild(0).gameObject.SetActive(false);
            Art_buts[i].transform.GetChild(1).GetComponent<Image>().sprite = i < openedArtsCount ? null : lockIcon;
            Art_buts[i].transform.GetChild(1).GetComponent<Image>().color = i < openedArtsCount ? Color.clear : new Color(0, 0, 0, 0.8f);
        }
        inited = true;
    }

    /// <summary>
    /// Reports full when the item count has reached invSize + inv_mod. Without a GameManager
    /// instance it reports not full.
    /// </summary>
    public bool IsInventoryFull()
    {
        if (!GameManager.Instance || (GameManager.Instance.Player_Mine(true).inventory.Count < (int) GameManager.Instance.Player_Mine(true).invSize + GameManager.Instance.Player_Mine(true).inv_mod)) { return false; }
        else { return true; }
    }

    /// <summary>
    /// For gamepad input, scrolls so that row v of the selected slot is visible, using value = 1 -
    /// v/rows. With 5 rows and v = 2 this gives 0.6. The last row is forced to 0 (the bottom),
    /// because the formula gives 1 - 4/5 = 0.2 there.
    /// </summary>
    public void OnSelectMoveVerticalBar(int v)
    {
        if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
        {
            if (!character) { Init(); }
            int s = ((int)character.invSize + character.inv_mod) / 4;
            VerticalBar.value = 1 - ((float)v / (float)s);
            if (v + 1 == ((int)character.invSize + character.inv_mod) / 4) { VerticalBar.value = 0; }
        }
    }
    /// <summary>
    /// Fills the HP and stamina bars with current/max ratios, and shows both as whole numbers
    /// rounded up. Coins show curMoney + moneyMod, and gems come from the saved "gems" value.
    /// </summary>
    public void UpdateStats()
    {
        // Any exception while filling these fields is caught and ignored, so a stats refresh never
        // interrupts the action that asked for it.
        try
        {
            bar_HP.fillAmount = character.HP_cur / character.HP_max;
            bar_MP.fillAmount = character.ST_cur / character.ST_max;
            txt_HP.text = Mathf.CeilToInt(character.HP_cur).ToString() + "/" + Mathf.CeilToInt(character.HP_max).ToString();
            txt_MP.text = Mathf.CeilToInt(character.ST_cur).ToString() + "/" + Mathf.CeilToInt(character.ST_max).ToString();
            // Values below 10 are printed plainly, because the "0,0" format pads to two digits (5
            // would read "05"). From 10 upward, digit grouping applies, so 12345 reads "12,345"
            // with the current culture's separator.
            txt_Coins.text = GM.curMoney + GM.moneyMod < 10 ? (GM.curMoney + GM.moneyMod).ToString() : string.Format("{0:0,0}", (GM.curMoney + GM.moneyMod));
            txt_Gems.text = FileBasedPrefs.GetInt("gems", 0) < 10 ? FileBasedPrefs.GetInt("gems", 0).ToString() : string.Format("{0:0,0}", (FileBasedPrefs.GetInt("gems", 0)));
        }
        catch { }
    }
    /// <summary>
    /// Redraws the equipment slots, the opened artifact slots and the inventory grid from the
    /// character. It then shows details for curItem, and a null curItem clears the panel.
    /// </summary>
    public void DisplayInventory(List<SO_Item> itemsList, SO_Item curItem = null)
    {
        if (!inited) { Init(); }
        // mainEquip true gives a new icon child a 25-unit inset. Empty slots pass a null icon,
        // which hides the border and clears the image.
        CreateChildImage(equips[0].transform, character.Ring ? character.Ring.Icon : null, true, null, character.Ring ? character.Ring.Quality : 0);
        CreateChildImage(equips[1].transform, character.Head ? character.Head.Icon : null, true, null, character.Head ? character.Head.Quality : 0);
        CreateChildImage(equips[2].transform, character.Amulet ? character.Amulet.Icon : null, true, null, character.Amulet ? character.Amulet.Quality : 0);
        CreateChildImage(equips[3].transform, character.Shield ? character.Shield.Icon : null, true, null, character.Shield ? character.Shield.Quality : 0);
        CreateChildImage(equips[4].transform, character.Body ? character.Body.Icon : null, true, null, character.Body ? character.Body.Quality : 0);
        CreateChildImage(equips[5].transform, character.Weapon ? character.Weapon.Icon : null, true, null, character.Weapon ? character.Weapon.Quality : 0);

        // The placeholder silhouettes appear only while the matching slot is empty.
        DefaultHeadIcon.gameObject.SetActive(!character.Head);
        DefaultBodyIcon.gameObject.SetActive(!character.Body);
        DefaultLeftHandIcon.gameObject.SetActive(!character.Shield);
        DefaultRightHandIcon.gameObject.SetActive(!character.Weapon);

        DestroyWarning.SetActive(false);
        // Only artifact slots opened in Init are refreshed. An equipped artifact shows its icon
        // tinted light grey with the child 0 frame in colorArtifacts, and an empty slot gets a
        // clear icon and a hidden frame.
        if (Art_buts[0].interactable)
        {
            Art_buts[0].transform.GetChild(1).GetComponent<Image>().sprite = character.Art1 ? character.Art1.Icon : null;
            Art_buts[0].transform.GetChild(1).GetComponent<Image>().color = character.Art1 == null ? Color.clear : new Color(0.85f, 0.85f, 0.85f, 1f);
            if (character.Art1)
            {
                Art_buts[0].transform.GetChild(0).gameObject.SetActive(true);
                Art_buts[0].transform.GetChild(0).GetComponent<Image>().color = colorArtifacts;
            }
            else
            {
                Art_buts[0].transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        if (Art_buts[1].interactable)
        {
            Art_buts[1].transform.GetChild(1).GetComponent<Image>().sprite = character.Art2 ? character.Art2.Icon : null;
            Art_buts[1].transform.GetChild(1).GetComponent<Image>().color = character.Art2 == null ? Color.clear : new Color(0.85f, 0.85f, 0.85f, 1f);
            if (character.Art2)
            {
                Art_buts[1].transform.GetChild(0).gameObject.SetActive(true);
                Art_buts[1].transform.GetChild(0).GetComponent<Image>().color = colorArtifacts;
            }
            else
            {
                Art_buts[1].transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        if (Art_buts[2].interactable)
        {
            Art_buts[2].transform.GetChild(1).GetComponent<Image>().sprite = character.Art3 ? character.Art3.Icon : null;
            Art_buts[2].transform.GetChild(1).GetComponent<Image>().color = character.Art3 == null ? Color.clear : new Color(0.85f, 0.85f, 0.85f, 1f);
            if (character.Art3)
            {
                Art_buts[2].transform.GetChild(0).gameObject.SetActive(true);
                Art_buts[2].transform.GetChild(0).GetComponent<Image>().color = colorArtifacts;
            }
            else
            {
                Art_buts[2].transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        // Picks each slot's border quality. Equipment uses its own Quality and artifact trash uses
        // its Quality. Usables use PASSIVE or USABLE. Everything else uses COMMON1, which hides
        // the border. Usables are also passed as itU so their stack count is drawn, and
        // CustomInvIconBorder overrides the default 12-unit inset.
        for (int i = 0; i < (int) character.invSize + character.inv_mod; i++)
        {
            // Slots past the end of the list, or holding a null entry, are cleared to an empty
            // image.
            if (itemsList.Count > i && itemsList[i])
            {
                CreateChildImage
                    (inventoryMain[i].transform, 
                    itemsList[i].Icon, 
                    false, 
                    ((itemsList[i] is SO_ItemUsable) ? (SO_ItemUsable)itemsList[i] : null), 
                    (itemsList[i] is SO_ItemEquip) ? ((SO_ItemEquip)itemsList[i]).Quality : 
                    ((itemsList[i] is SO_ItemTrash && ((SO_ItemTrash)itemsList[i]).Artifact) ? ((SO_ItemTrash)itemsList[i]).Quality : 
                    ((itemsList[i] is SO_ItemUsable) ? (((SO_ItemUsable)itemsList[i]).passive ? Qualities.PASSIVE : Qualities.USABLE) : Qualities.COMMON1)), 
                    itemsList[i].CustomInvIconBorder);
            }
            else { CreateChildImage(inventoryMain[i].transform, null, false, null, Qualities.COMMON1); }
        }
        // OnEquipDown relabels this button "unequip". When an inventory item is shown, it is set
        // back to "equip".
        if (curItem != null)
        {
            butEquip.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemEquip");
        }

        DisplayItemDetails(curItem);
    }

    /// <summary>
    /// Handles a click on an inventory slot: plays the select sound, records the index and shows
    /// that item. A click on an empty slot clears the panel but leaves selectedIndex unchanged.
    /// </summary>
    public void OnSlotDown(int index)
    {
        butEquip.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemEquip");
        DestroyWarning.SetActive(false);
        if (character.inventory.Count > index)
        {
            if (SFX) { SFX.PlaySFX(SelectItemSound, SFX.transform.position); }
            selectedIndex = index;
            DisplayItemDetails(character.inventory[index]);
        }
        else if (character.inventory.Count <= index)
        {
            DisplayItemDetails(null);
        }
    }
    /// <summary>
    /// Right-click quick action. Equipment is equipped, except shields whose characterClasses list
    /// lacks this character's class. Non-passive usables are used and artifacts are equipped.
    /// Passive usables and ordinary trash do nothing. A negative index selects an equipped slot,
    /// and EquipThisItemButton takes its unequip path.
    /// </summary>
    public void OnSlotDown_RightClick(int index)
    {
        DestroyWarning.SetActive(false);

        if (index >= 0 && character.inventory.Count > index)
        {
            selectedIndex = index;

            if (character.inventory[index] is SO_ItemEquip)
            {
                if ((character.inventory[index] is SO_ItemShield) && !((SO_ItemShield)character.inventory[index]).characterClasses.Contains(character.charClass)) { }
                else { EquipThisItemButton(); }
            }
            else if (character.inventory[index] is SO_ItemUsable && !((SO_ItemUsable)character.inventory[index]).passive) { UseItem(); }
            else if (character.inventory[index] is SO_ItemTrash && ((SO_ItemTrash)character.inventory[index]).Artifact) { EquipThisItemButton(); }
        }
        else if (index < 0)
        {
            selectedIndex = index;
            EquipThisItemButton();
        }
    }
    /// <summary>
    /// Middle-click drops the item, or destroys it when Left Shift is held. selectedIndex is set
    /// first because Drop reads its sign to decide between removing from the inventory and clearing
    /// an equipment slot.
    /// </summary>
    public void OnSlotDown_MiddleClick(int index)
    {
        selectedIndex = index;
        if (index >= 0)
        {
            if (character.inventory.Count > index)
            {
                if (Input.GetKey(KeyCode.LeftShift)) { QuickDestroy(character.inventory[index], index); }
                else { Drop(character.inventory[index]); }
            }
        }
        else
        {
            // Negative indices name equipped slots in the order ring, head, amulet, shield, body,
            // weapon, then artifacts 1 to 3.
            switch (index)
            {
                case -1:
                    if (Input.GetKey(KeyCode.LeftShift)) { QuickDestroy(character.Ring, index); }
                    else { Drop(character.Ring); }
                    break;
                case -2:
                    if (Input.GetKey(KeyCode.LeftShift)) { QuickDestroy(character.Head, index); }
                    else { Drop(character.Head); }
                    break;
                case -3:
                    if (Input.GetKey(KeyCode.LeftShift)) { QuickDestroy(character.Amulet, index); }
                    else { Drop(character.Amulet); }
                    break;
                case -4:
                    if (Input.GetKey(KeyCode.LeftShift)) { QuickDestroy(character.Shield, index); }
                    else { Drop(character.Shield); }
                    break;
                case -5:
                    if (Input.GetKey(KeyCode.LeftShift)) { QuickDestroy(character.Body, index); }
                    else { Drop(character.Body); }
                    break;
                case -6:
                    if (Input.GetKey(KeyCode.LeftShift)) { QuickDestroy(character.Weapon, index); }
                    else { Drop(character.Weapon); }
                    break;
                case -7:
                    if (Input.GetKey(KeyCode.LeftShift)) { QuickDestroy(character.Art1, index); }
                    else { Drop(character.Art1); }
                    break;
                case -8:
                    if (Input.GetKey(KeyCode.LeftShift)) { QuickDestroy(character.Art2, index); }
                    else { Drop(character.Art2); }
                    break;
                case -9:
                    if (Input.GetKey(KeyCode.LeftShift)) { QuickDestroy(character.Art3, index); }
                    else { Drop(character.Art3); }
                    break;
            }
        }
    }
    /// <summary>
    /// Usables and unique items are skipped. Otherwise DestroyThis pays the scrap coins and removes
    /// the item, then the character re-checks its defaults and the screen is redrawn.
    /// </summary>
    void QuickDestroy(SO_Item item, int index)
    {
        if (item != null && !(item is SO_ItemUsable) && !item.unique)
        {
            DestroyThis(item, index);
            character.EquipCheckDefaults();
            DisplayInventory(character.inventory);

            if (SFX && SellSound) { SFX.PlaySFX(SellSound, SFX.transform.position); }
        }
    }

    /// <summary>
    /// Maps equipment button index 0..8 to selectedIndex -1..-9, that is -(index+1), and shows that
    /// slot's item. selectedIndex is set before DisplayItemDetails so that the panel skips the
    /// comparison and sell lines that need index 0 or above.
    /// </summary>
    public void OnEquipDown(int index)
    {
        switch (index)
        {
            case 0:
                selectedIndex = -1;
                DisplayItemDetails(character.Ring);
                break;
            case 1:
                selectedIndex = -2;
                DisplayItemDetails(character.Head);
                break;
            case 2:
                selectedIndex = -3;
                DisplayItemDetails(character.Amulet);
                break;
            case 3:
                selectedIndex = -4;
                DisplayItemDetails(character.Shield);
                break;
            case 4:
                selectedIndex = -5;
                DisplayItemDetails(character.Body);
                break;
            case 5:
                selectedIndex = -6;
                DisplayItemDetails(character.Weapon);
                break;
            case 6:
                selectedIndex = -7;
                DisplayItemDetails(character.Art1);
                break;
            case 7:
                selectedIndex = -8;
                DisplayItemDetails(character.Art2);
                break;
            case 8:
                selectedIndex = -9;
                DisplayItemDetails(character.Art3);
                break;
        }
        // Destroy-all is hidden because it applies only to copies held in the inventory. The
        // action button is relabelled for unequipping.
        DestroyWarning.SetActive(false);
        butDestroyAll.gameObject.SetActive(false);
        butEquip.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemUnequip");
    }

    /// <summary>
    /// Counts inventory items whose Name matches and which are either not equipment or have Quality
    /// 0. If the item itself is equipment with a quality or any effects, count is forced to 1,
    /// because such an item is never grouped. Returns true only for an inventory selection with
    /// count above 1. Example: three plain swords of one name with a plain one selected gives count
    /// 3 and true; selecting a rare one gives 1 and false.
    /// </summary>
    public bool CanDestroyOrSellALL(SO_Item item, out int count)
    {
        count = 0;
        // Null entries are removed first so the loop can read Name from every entry.
        InventoryNormalize();
        foreach (SO_Item itemEq in character.inventory)
        {
            if (itemEq.Name == item.Name)
            {
                if (!(itemEq is SO_ItemEquip) || (itemEq as SO_ItemEquip).Quality == 0)
                {
                    count++;
                }
            }
        }
        if (item is SO_ItemEquip)
        {
            if ((int)((SO_ItemEquip)item).Quality != 0 || (item is SO_ItemHead && ((SO_ItemHead)item).effects.Count > 0) || item is SO_ItemBody && ((SO_ItemBody)item).effects.Count > 0 || item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects.Count > 0 || item is SO_ItemShield && ((SO_ItemShield)item).effects?.Count > 0)
            {
                count = 1;
            }
        }

        return selectedIndex < 0 ? false : count > 1;
    }

    /// <summary>
    /// Rebuilds the details panel for item, or for nothing when item is null. It first resets every
    /// text line, effect row and button, then fills the lines and buttons by item class, with sell
    /// prices and comparisons against the equipped item. The result depends on the sell, chest and
    /// selectedIndex state that is current when it is called.
    /// </summary>
    public void DisplayItemDetails(SO_Item item)
    {
        detTitle.text = "";
        detClass.text = "";
        detStats1.text = "";
        detStats2.text = "";
        detStats3.text = "";
        detStats4.text = "";
        detDetails.text = "";
        det_EfListTitle.SetActive(false);
        EffectsPreviewContainer.gameObject.SetActive(false);
        detTitle.color = new Color(0.95f, 0.95f, 0.95f, 1f);
        detDetails.color = new Color(0.95f, 0.95f, 0.95f, 1f);
        // detDetails lives inside EffectsContainer, so it is kept while the old effect rows are
        // destroyed.
        for (int i = EffectsContainer.childCount - 1; i >= 0; i--)
        {
            if (EffectsContainer.GetChild(i) != detDetails.transform)
            {
                Destroy(EffectsContainer.GetChild(i).gameObject);
            }
        }
        for (int i = EffectsPreviewContainer.childCount - 1; i >= 0; i--)
        {
            if (EffectsPreviewContainer.GetChild(i) != detDetails.transform)
            {
                Destroy(EffectsPreviewContainer.GetChild(i).gameObject);
            }
        }
        // The usable quick slots start hidden and are shown again only for a non-passive usable
        // outside chest mode.
        for (int i = 0; i < usSlots.Length; i++)
        {
            usSlots[i].gameObject.SetActive(false);
        }
        if (item != null)
        {
            inputTips_pc.SetActive(false);
            detImage.gameObject.SetActive(true);

            CreateChildImage(detImage.transform, item.Icon, false, null, item is SO_ItemEquip ? ((SO_ItemEquip)item).Quality : 0);

            // Saved "lang" 0 selects the English text; any other value selects the Russian one.
            if (!string.IsNullOrEmpty(item.DescriptionRU) || !string.IsNullOrEmpty(item.DescriptionEN))
            {
                detDetails.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? item.DescriptionEN : item.DescriptionRU;
            }

            // For equipment above COMMON1, a quality line goes to detStats3, or to detStats4 for
            // weapons with a critical chance, because the weapon branch below may put critical
            // chance in detStats3. The key is "itemRareN_" plus the item's gender, with N running
            // from 1 for UNCOMMON2 to 4 for LEGENDARY5.
            if (item is SO_ItemEquip)
            {
                string text = "";
                if (((SO_ItemEquip)item).Quality != Qualities.COMMON1) {
                    switch (((SO_ItemEquip)item).Quality)
                    {
                        case Qualities.UNCOMMON2:
                            if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).CriticalChance != 0)
                            {
                                detStats4.text = LanguageManager.Instance.GetTextValue("itemQuality") + ": " + LanguageManager.Instance.GetTextValue("itemRare1_" + ((SO_ItemEquip)item).gender);
                            }
                            else
                            {
                                detStats3.text = LanguageManager.Instance.GetTextValue("itemQuality") + ": " + LanguageManager.Instance.GetTextValue("itemRare1_" + ((SO_ItemEquip)item).gender);
                            }
                            break;
                        case Qualities.RARE3:
                            if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).CriticalChance != 0)
                            {
                                detStats4.text = LanguageManager.Instance.GetTextValue("itemQuality") + ": " + LanguageManager.Instance.GetTextValue("itemRare2_" + ((SO_ItemEquip)item).gender);
                            }
                            else
                            {
                                detStats3.text = LanguageManager.Instance.GetTextValue("itemQuality") + ": " + LanguageManager.Instance.GetTextValue("itemRare2_" + ((SO_ItemEquip)item).gender);
                            }
                            break;
                        case Qualities.EPIC4:
                            if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).CriticalChance != 0)
                            {
                                detStats4.text = LanguageManager.Instance.GetTextValue("itemQuality") + ": " + LanguageManager.Instance.GetTextValue("itemRare3_" + ((SO_ItemEquip)item).gender);
                            }
                            else
                            {
                                detStats3.text = LanguageManager.Instance.GetTextValue("itemQuality") + ": " + LanguageManager.Instance.GetTextValue("itemRare3_" + ((SO_ItemEquip)item).gender);
                            }
                            break;
                        case Qualities.LEGENDARY5:
                            if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).CriticalChance != 0)
                            {
                                detStats4.text = LanguageManager.Instance.GetTextValue("itemQuality") + ": " + LanguageManager.Instance.GetTextValue("itemRare4_" + ((SO_ItemEquip)item).gender);
                            }
                            else
                            {
                                detStats3.text = LanguageManager.Instance.GetTextValue("itemQuality") + ": " + LanguageManager.Instance.GetTextValue("itemRare4_" + ((SO_ItemEquip)item).gender);
                            }
                            break;
                    }
                }

                // Each effect gets a full row in EffectsContainer and a compact row in
                // EffectsPreviewContainer. Only the first matching list among weapon, body, head
                // and shield is shown. For a shield, its effects list takes precedence over
                // effectsWeapon.
                if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects.Count > 0)
                {
                    foreach (ItemEffect effectInstance in ((SO_ItemWeapon)item).effects)
                    {
                        Instantiate(EffectGO, EffectsContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance);
                        Instantiate(EffectPreviewGo, EffectsPreviewContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance, false, true);
                    }
                    det_EfListTitle.SetActive(true);
                    EffectsPreviewContainer.gameObject.SetActive(true);
                }
                else if (item is SO_ItemBody && ((SO_ItemBody)item).effects.Count > 0)
                {
                    foreach (ItemEffect effectInstance in ((SO_ItemBody)item).effects)
                    {
                        Instantiate(EffectGO, EffectsContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance);
                        Instantiate(EffectPreviewGo, EffectsPreviewContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance, false, true);
                    }
                    det_EfListTitle.SetActive(true);
                    EffectsPreviewContainer.gameObject.SetActive(true);
                }
                else if (item is SO_ItemHead && ((SO_ItemHead)item).effects.Count > 0)
                {
                    foreach (ItemEffect effectInstance in ((SO_ItemHead)item).effects)
                    {
                        Instantiate(EffectGO, EffectsContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance);
                        Instantiate(EffectPreviewGo, EffectsPreviewContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance, false, true);
                    }
                    det_EfListTitle.SetActive(true);
                    EffectsPreviewContainer.gameObject.SetActive(true);
                }
                else if (item is SO_ItemShield) {
                    if (((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0)
                    {
                        foreach (ItemEffect effectInstance in ((SO_ItemShield)item).effects)
                        {
                            Instantiate(EffectGO, EffectsContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance);
                            Instantiate(EffectPreviewGo, EffectsPreviewContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance, false, true);
                        }
                        det_EfListTitle.SetActive(true);
                        EffectsPreviewContainer.gameObject.SetActive(true);
                    }
                    else if (((SO_ItemShield)item).effectsWeapon != null && ((SO_ItemShield)item).effectsWeapon.Count > 0)
                    {
                        foreach (ItemEffect effectInstance in ((SO_ItemShield)item).effectsWeapon)
                        {
                            Instantiate(EffectGO, EffectsContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance);
                            Instantiate(EffectPreviewGo, EffectsPreviewContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance, false, true);
                        }
                        det_EfListTitle.SetActive(true);
                        EffectsPreviewContainer.gameObject.SetActive(true);
                    }
                }

                // Switching the fit mode away and back marks the ContentSizeFitter as changed, so
                // the container's height is recalculated for the rows just added.
                EffectsContainer.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.MinSize;
                EffectsContainer.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                // An item with its own title text uses TitleEN or TitleRU. Otherwise the name
                // comes from localization under "item_" plus the item's Name.
                if (!string.IsNullOrEmpty(item.TitleEN))
                {
                    text += FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU;
                }
                else
                {
                    text += LanguageManager.Instance.GetTextValue("item_" + item.Name);
                }

                // Items with a quality get the title modifier of the last effect in their list
                // appended after a space.
                if (((SO_ItemEquip)item).Quality != 0)
                {
                    if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects != null && ((SO_ItemWeapon)item).effects.Count > 0)
                    {
                        text += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemWeapon)item).effects[((SO_ItemWeapon)item).effects.Count - 1].TitleMod_EN : ((SO_ItemWeapon)item).effects[((SO_ItemWeapon)item).effects.Count - 1].TitleMod_RU);
                    }
                    else if (item is SO_ItemBody && ((SO_ItemBody)item).effects != null && ((SO_ItemBody)item).effects.Count > 0)
                    {
                        text += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemBody)item).effects[((SO_ItemBody)item).effects.Count - 1].TitleMod_EN : ((SO_ItemBody)item).effects[((SO_ItemBody)item).effects.Count - 1].TitleMod_RU);
                    }
                    else if (item is SO_ItemHead && ((SO_ItemHead)item).effects != null && ((SO_ItemHead)item).effects.Count > 0)
                    {
                        text += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemHead)item).effects[((SO_ItemHead)item).effects.Count - 1].TitleMod_EN : ((SO_ItemHead)item).effects[((SO_ItemHead)item).effects.Count - 1].TitleMod_RU);
                    }
                    else if (item is SO_ItemShield && ((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0)
                    {
                        text += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemShield)item).effects[((SO_ItemShield)item).effects.Count - 1].TitleMod_EN : ((SO_ItemShield)item).effects[((SO_ItemShield)item).effects.Count - 1].TitleMod_RU);
                    }
                    else if (item is SO_ItemShield && ((SO_ItemShield)item).effectsWeapon != null && ((SO_ItemShield)item).effectsWeapon.Count > 0)
                    {
                        text += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemShield)item).effectsWeapon[((SO_ItemShield)item).effectsWeapon.Count-1].TitleMod_EN : ((SO_ItemShield)item).effectsWeapon[((SO_ItemShield)item).effectsWeapon.Count - 1].TitleMod_RU);
                    }
                }
                detTitle.text = text;
                detClass.text = LanguageManager.Instance.GetTextValue("itemClass") + ": " + LanguageManager.Instance.GetTextValue("itemClass_" + item.itemClass.ToString());
            }
            else
            {
                // Non-equipment titles fall back to the "trash_" plus Name key, and a usable stack
                // of 3 gets " (x3)" appended.
                if (!string.IsNullOrEmpty(item.TitleEN)) { detTitle.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU; }
                else { detTitle.text = LanguageManager.Instance.GetTextValue("trash_" + item.Name); }

                if ((item is SO_ItemUsable) && ((SO_ItemUsable)item).count > 1) { detTitle.text += " (x" + ((SO_ItemUsable)item).count + ")"; }
            }

            // Default button set: equip and drop are shown, destroy only for non-unique items, and
            // destroy-all when CanDestroyOrSellALL finds several plain copies. Sell, Sell-all and
            // Use stay hidden until the class branch below turns them on.
            butEquip.gameObject.SetActive(true);
            butDrop.gameObject.SetActive(true);

            butDestroy.gameObject.SetActive(!item.unique);
            int count;
            butDestroyAll.gameObject.SetActive(CanDestroyOrSellALL(item, out count));

            butSell.gameObject.SetActive(false);
            butSellAll.gameObject.SetActive(false);
            butUse.gameObject.SetActive(false);

            butDestroy.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_itemDestroy");
            butDestroyAll.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_itemDestroyAll");


            // For equipment, the class line is replaced by the item's ItemPrice text.
            if (item is SO_ItemEquip) { detClass.text = ((SO_ItemEquip)item).ItemPrice; }
            switch (item.itemClass)
            {
                // Usables can't be equipped or destroyed from here. The type, value and time lines
                // each fill the first empty field among detClass, detStats1, detStats2 and
                // detStats3. For a non-passive usable, detClass already holds the price, so type
                // goes to detStats1, value to detStats2 and time to detStats3.
                case ItemsClasses.Usable:
                    butEquip.gameObject.SetActive(false);
                    butDestroy.gameObject.SetActive(false);
                    butDestroyAll.gameObject.SetActive(false);

                    if (!((SO_ItemUsable)item).passive) {
                        detClass.text = LanguageManager.Instance.GetTextValue("ui_price") +": "+ item.Price+" "+ LanguageManager.Instance.GetTextValue("ui_coins");
                    }

                    // The type line is written only when the localization has a non-empty entry
                    // for the effect's buffType; otherwise detStats1 is blanked.
                    if (!((SO_ItemUsable)item).passive && !string.IsNullOrEmpty(LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((SO_ItemUsable)item).effect.buffType.ToString())))
                    {
                        if (detClass.text == "") { detClass.text = LanguageManager.Instance.GetTextValue("itemUsable_type") + ": " + LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((SO_ItemUsable)item).effect.buffType.ToString()); }
                        else { detStats1.text = LanguageManager.Instance.GetTextValue("itemUsable_type") + ": " + LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((SO_ItemUsable)item).effect.buffType.ToString()); }
                    }
                    else { detStats1.text = ""; }
                    if (((SO_ItemUsable)item).effect.value != 0)
                    {
                        if (detClass.text == "") { detClass.text = LanguageManager.Instance.GetTextValue("itemUsable_value") + ": +" + ((SO_ItemUsable)item).effect.value; }
                        else if (detStats1.text == "") { detStats1.text = LanguageManager.Instance.GetTextValue("itemUsable_value") + ": +" + ((SO_ItemUsable)item).effect.value; }
                        else { detStats2.text = LanguageManager.Instance.GetTextValue("itemUsable_value") + ": +" + ((SO_ItemUsable)item).effect.value; }
                    }
                    else { detStats2.text = ""; }
                    // Passive usables show the localized "passive" text in place of a duration;
                    // others show effect.time when it is positive.
                    if (((SO_ItemUsable)item).passive || ((SO_ItemUsable)item).effect.time > 0)
                    {
                        if (detClass.text == "") { detClass.text = LanguageManager.Instance.GetTextValue("itemUsable_time") + ": " + (((SO_ItemUsable)item).passive ? LanguageManager.Instance.GetTextValue("itemUsable_timePassive") : ((SO_ItemUsable)item).effect.time.ToString()); }
                        else if (detStats1.text == "") { detStats1.text = LanguageManager.Instance.GetTextValue("itemUsable_time") + ": " + (((SO_ItemUsable)item).passive ? LanguageManager.Instance.GetTextValue("itemUsable_timePassive") : ((SO_ItemUsable)item).effect.time.ToString()); }
                        else if (detStats2.text == "") { detStats2.text = LanguageManager.Instance.GetTextValue("itemUsable_time") + ": " + (((SO_ItemUsable)item).passive ? LanguageManager.Instance.GetTextValue("itemUsable_timePassive") : ((SO_ItemUsable)item).effect.time.ToString()); }
                        else { detStats3.text = LanguageManager.Instance.GetTextValue("itemUsable_time") + ": " + (((SO_ItemUsable)item).passive ? LanguageManager.Instance.GetTextValue("itemUsable_timePassive") : ((SO_ItemUsable)item).effect.time.ToString()); }
                    }
                    else { detStats3.text = ""; }

                    if (((SO_ItemUsable)item).effect != null)
                    {
                        Instantiate(EffectGO, EffectsContainer).GetComponent<ItemEffectContainer>().Initialize(((SO_ItemUsable)item).effect);
                    }

                    // Quick-slot assignment is offered for non-passive usables outside chest mode.
                    // Buttons at or past usablesSize are hidden, and visible ones mirror
                    // character.usables with icon and count.
                    if (!((SO_ItemUsable)item).passive && !chest)
                    {
                        butUse.gameObject.SetActive(true);
                        butUse.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemUsable_use");
                        for (int i = 0; i < usSlots.Length; i++)
                        {
                            usSlots[i].gameObject.SetActive(i < character.usablesSize);
                            if (usSlots[i].gameObject.activeInHierarchy)
                            {
                                if (character.usables[i] != null)
                                {
                                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.white;
                                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().sprite = character.usables[i].Icon;
                                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = character.usables[i].count.ToString();
                                }
                                else
                                {
                                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.clear;
                                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = "";
                                }

                                if (i == curUsableIndex) { usSlots[i].transform.GetChild(3).GetComponentInChildren<Image>().color = Color.white; }
                                else { usSlots[i].transform.GetChild(3).GetComponentInChildren<Image>().color = Color.clear; }
                            }
                        }
                    }

                    // While trading, the quick slots are hidden and a Sell button appears once the
                    // saved trader level "bld_trader" is at least 2. Passive usables sell for
                    // Price*3, others for Price/2, scaled by 1 + buff_itemsPriceMod/100 and
                    // truncated. Example: Price 40 with a +25 mod gives 20 * 1.25 = 25.
                    if (sell && selectedIndex >= 0)
                    {
                        for (int i = 0; i < usSlots.Length; i++)
                        {
                            usSlots[i].gameObject.SetActive(false);
                        }
                        butSell.gameObject.SetActive(true);
                        if (FileBasedPrefs.GetInt("bld_trader", 0) >= 2)
                        {
                            butSell.interactable = true;
                            butSell.GetComponentInChildren<Text>().color = new Color(0.6f, 0.55f, 0.5f, 1f);

                            if (((SO_ItemUsable)item).passive)
                            {
                                butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + ((int)((item.Price * 3) * (1 + character.buff_itemsPriceMod/100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            }
                            else
                            {
                                butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + ((int)((item.Price / 2) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            }

                            // A stack shows the single-unit price on its own line, and Sell-all
                            // shows the truncated unit price times the count. Example: 25 coins
                            // each times 3 gives 75.
                            if (((SO_ItemUsable)item).count > 1)
                            {
                                butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + "\n (" + ((int)((item.Price / 2) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";

                                butSellAll.gameObject.SetActive(true);
                                butSellAll.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Sell all" : "Продать все") + "\n (" + (int)((item.Price / 2) * (1 + character.buff_itemsPriceMod / 100f)) * ((SO_ItemUsable)item).count + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            }
                        }
                        else
                        {
                            // Below trader level 2, CantSell shows a disabled button naming the
                            // required level.
                            CantSell(2);
                        }
                    }
                    break;
                // Weapons show their damage range. A red warning is appended when the weapon's
                // type differs from the character's weaponType.
                case ItemsClasses.Melee:
                case ItemsClasses.Distance:
                    detStats1.text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + ((SO_ItemWeapon)item)._damageMin + "-" + ((SO_ItemWeapon)item)._damageMax;

                    if (((SO_ItemWeapon)item).weaponType != character.weaponType)
                    {
                        if (!string.IsNullOrEmpty(detDetails.text)) { detDetails.text += "\n"; }
                        detDetails.text += FileBasedPrefs.GetInt("lang", 0) == 0 ? "<color=RED>Weapons are not intended to be used by this character. He can take it in his hands, but the effects of skills will not work\nReplaces a quick (normal) attack</color>" : "<color=RED>Оружие не предназначено для использования этим персонажем. Он может взять его в руки, но эффекты навыков не будут работать\nЗаменяет быструю (обычную) атаку</color>";
                    }
                    // The comparison with the equipped weapon runs only for inventory items
                    // (selectedIndex 0 or above), so an equipped weapon isn't compared with
                    // itself. It uses the average change of min and max. Example: 10-20 against an
                    // equipped 8-14 gives dMin 2 and dMax 6, average 4, shown as green "(+4.0)".
                    if (character.Weapon && selectedIndex >= 0)
                    {
                        float dMin = ((SO_ItemWeapon)item)._damageMin - character.Weapon._damageMin;
                        float dMax = ((SO_ItemWeapon)item)._damageMax - character.Weapon._damageMax;
                        bool plus = (dMin + dMax) / 2 > 0;

                        if ((dMin + dMax) / 2 != 0) { detStats1.text += " " + (plus ? "<color=Green>(+" : "<color=Red>(-") + Mathf.Abs((dMin + dMax) / 2).ToString("F1") + ")</color>"; }
                    }
                    // SpeedAttack is shown as a percent at 50 per unit, so 0.2 reads "+10%". When
                    // the speed line is used, critical chance moves to detStats3; otherwise it
                    // takes detStats2.
                    if (((SO_ItemWeapon)item).SpeedAttack != 0)
                    {
                        detStats2.text = LanguageManager.Instance.GetTextValue("itemStats_weaponSpeed") + ": " + (((SO_ItemWeapon)item).SpeedAttack > 0 ? "+" : "") + ((SO_ItemWeapon)item).SpeedAttack * 50 + "%";
                        if (character.Weapon && selectedIndex >= 0 && ((SO_ItemWeapon)item).SpeedAttack != character.Weapon.SpeedAttack) {
                            detStats2.text += " " + (((SO_ItemWeapon)item).SpeedAttack > character.Weapon.SpeedAttack ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemWeapon)item).SpeedAttack - character.Weapon.SpeedAttack) * 50).ToString("F1") + "%)</color>";
                        }
                        if (((SO_ItemWeapon)item).CriticalChance != 0)
                        {
                            detStats3.text = LanguageManager.Instance.GetTextValue("itemStats_critical") + ": " + ((SO_ItemWeapon)item).CriticalChance + "%";
                            if (character.Weapon && selectedIndex >= 0 && ((SO_ItemWeapon)item).CriticalChance != character.Weapon.CriticalChance) {
                                detStats3.text += " " + (((SO_ItemWeapon)item).CriticalChance > character.Weapon.CriticalChance ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemWeapon)item).CriticalChance - character.Weapon.CriticalChance)) + ")</color>";
                            }
                        }
                    }
                    else if (((SO_ItemWeapon)item).CriticalChance != 0)
                    {
                        detStats2.text = LanguageManager.Instance.GetTextValue("itemStats_critical") + ": " + ((SO_ItemWeapon)item).CriticalChance + "%";
                        if (character.Weapon && selectedIndex >= 0 && ((SO_ItemWeapon)item).CriticalChance != character.Weapon.CriticalChance) {
                            detStats2.text += " " + (((SO_ItemWeapon)item).CriticalChance > character.Weapon.CriticalChance ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemWeapon)item).CriticalChance - character.Weapon.CriticalChance)) + "%)</color>";
                        }
                    }
                    
                    // Weapons sell for Price/10, scaled by the price mod, once the trader level is
                    // at least 3. Example: Price 200 with no mod gives 20 each, and Sell-all with
                    // 3 plain copies shows 60.
                    if (sell && selectedIndex >= 0)
                    {
                        if (FileBasedPrefs.GetInt("bld_trader", 0) >= 3)
                        {
                            butSell.gameObject.SetActive(true);
                            butSell.interactable = true;
                            butSell.GetComponentInChildren<Text>().color = new Color(0.6f, 0.55f, 0.5f, 1f);
                            butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";

                            if (CanDestroyOrSellALL(item, out count))
                            {
                                butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + "\n (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                                butSellAll.gameObject.SetActive(true);
                                butSellAll.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Sell all" : "Продать все") + "\n (" + (int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f)) * count + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            }
                        }
                        else
                        {
                            CantSell(3);
                        }
                    }
                    break;
                // The armor line appears only for items whose slot is Shield. DamageDefence is
                // shown as a percent, so 0.25 reads "+25%", with the difference from the equipped
                // shield.
                case ItemsClasses.Shield:
                    if (((SO_ItemEquip)item).EquipSlot == EquipmentSlots.Shield)
                    {
                        detStats1.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + ((SO_ItemShield)item).Armor;
                        if (character.Shield && selectedIndex >= 0 && ((SO_ItemShield)item).Armor != character.Shield.Armor) {
                            detStats1.text += " " + (((SO_ItemShield)item).Armor > character.Shield.Armor ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemShield)item).Armor - character.Shield.Armor)) + ")</color>";
                        }
                    }
                    detStats2.text = LanguageManager.Instance.GetTextValue("itemStats_shieldDamageDefence") + ": +" + (((SO_ItemShield)item).DamageDefence * 100).ToString() + "%";
                    if (character.Shield && selectedIndex >= 0 && ((SO_ItemShield)item).DamageDefence != character.Shield.DamageDefence) {
                        detStats2.text += " " + (((SO_ItemShield)item).DamageDefence > character.Shield.DamageDefence ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemShield)item).DamageDefence - character.Shield.DamageDefence) * 100).ToString("F0") + "%)</color>";
                    }
                    if (sell && selectedIndex >= 0)
                    {
                        if (FileBasedPrefs.GetInt("bld_trader", 0) >= 3)
                        {
                            butSell.gameObject.SetActive(true);
                            butSell.interactable = true;
                            butSell.GetComponentInChildren<Text>().color = new Color(0.6f, 0.55f, 0.5f, 1f);
                            butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";

                            if (CanDestroyOrSellALL(item, out count))
                            {
                                butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + "\n (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                                butSellAll.gameObject.SetActive(true);
                                butSellAll.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Sell all" : "Продать все") + "\n (" + (int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f)) * count + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            }
                        }
                        else
                        {
                            CantSell(3);
                        }
                    }
                    break;
                // Items of this class get no stat lines, only the sell option.
                case ItemsClasses.Alternative:
                    if (sell && selectedIndex >= 0)
                    {
                        if (FileBasedPrefs.GetInt("bld_trader", 0) >= 3)
                        {
                            butSell.gameObject.SetActive(true);
                            butSell.interactable = true;
                            butSell.GetComponentInChildren<Text>().color = new Color(0.6f, 0.55f, 0.5f, 1f);
                            butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";

                            if (CanDestroyOrSellALL(item, out count))
                            {
                                butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + "\n (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                                butSellAll.gameObject.SetActive(true);
                                butSellAll.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Sell all" : "Продать все") + "\n (" + (int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f)) * count + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            }
                        }
                        else
                        {
                            CantSell(3);
                        }
                    }
                    break;
                // Arrow items are SO_ItemShield, with Armor shown as damage rounded to whole
                // numbers. A berserker holding an off-hand weapon sees that weapon's price text
                // instead.
                case ItemsClasses.Arrow:
                    if (character.charClass == CharacterClasses.BERSERKER && character.ShieldWeapon) { detClass.text = character.ShieldWeapon.ItemPrice; }
                    detStats1.text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + ((SO_ItemShield)item).Armor.ToString("F0");
                    if (character.Shield && selectedIndex >= 0 && ((SO_ItemShield)item).Armor != character.Shield.Armor) {
                        detStats1.text += " " + (((SO_ItemShield)item).Armor > character.Shield.Armor ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemShield)item).Armor - character.Shield.Armor)) + ")</color>";
                    }
                    if (sell && selectedIndex >= 0)
                    {
                        if (FileBasedPrefs.GetInt("bld_trader", 0) >= 3)
                        {
                            butSell.gameObject.SetActive(true);
                            butSell.interactable = true;
                            butSell.GetComponentInChildren<Text>().color = new Color(0.6f, 0.55f, 0.5f, 1f);
                            butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";

                            if (CanDestroyOrSellALL(item, out count))
                            {
                                butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + "\n (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                                butSellAll.gameObject.SetActive(true);
                                butSellAll.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Sell all" : "Продать все") + "\n (" + (int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f)) * count + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            }
                        }
                        else
                        {
                            CantSell(3);
                        }
                    }
                    break;
                // Book items reuse SO_ItemShield fields: Armor is shown as max mana and
                // DamageDefence as a mana cost reduction. When Armor is 0, the reduction line
                // moves up into detStats1. Below trader level 3 no sell button appears here, and
                // the Sell-all total truncates after multiplying by count.
                case ItemsClasses.Book:
                    detStats1.text = ((SO_ItemShield)item).Armor != 0 ? LanguageManager.Instance.GetTextValue("itemStats_maxMana") + ": +" + ((SO_ItemShield)item).Armor : "";
                    if (character.Shield && selectedIndex >= 0 && ((SO_ItemShield)item).Armor != character.Shield.Armor) {
                        detStats1.text += " " + (((SO_ItemShield)item).Armor > character.Shield.Armor ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemShield)item).Armor - character.Shield.Armor)) + ")</color>";
                    }
                    if (((SO_ItemShield)item).Armor == 0)
                    {
                        detStats1.text = ((SO_ItemShield)item).DamageDefence != 0 ? LanguageManager.Instance.GetTextValue("itemStats_manaMod") + ": -" + (((SO_ItemShield)item).DamageDefence * 100).ToString()+"%" : "";
                        if (character.Shield && selectedIndex >= 0 && ((SO_ItemShield)item).DamageDefence != character.Shield.DamageDefence) {
                            detStats1.text += " " + (((SO_ItemShield)item).DamageDefence > character.Shield.DamageDefence ? "<color=Green>(+" : "<color=Red>(-") + ((Mathf.Abs(((SO_ItemShield)item).DamageDefence - character.Shield.DamageDefence) * 100).ToString()) + "%)</color>";
                        }
                    }
                    else
                    {
                        detStats2.text = ((SO_ItemShield)item).DamageDefence != 0 ? LanguageManager.Instance.GetTextValue("itemStats_manaMod") + ": -" + (((SO_ItemShield)item).DamageDefence * 100).ToString("F0") + "%" : "";
                        if (character.Shield && selectedIndex >= 0 && ((SO_ItemShield)item).DamageDefence != character.Shield.DamageDefence) {
                            detStats2.text += " " + (((SO_ItemShield)item).DamageDefence > character.Shield.DamageDefence ? "<color=Green>(+" : "<color=Red>(-") + ((Mathf.Abs(((SO_ItemShield)item).DamageDefence - character.Shield.DamageDefence) * 100).ToString("F0")) + "%)</color>";
                        }
                    }
                    if (sell && selectedIndex >= 0 && FileBasedPrefs.GetInt("bld_trader", 0) >= 3)
                    {
                        butSell.gameObject.SetActive(true);
                        butSell.interactable = true;
                        butSell.GetComponentInChildren<Text>().color = new Color(0.6f, 0.55f, 0.5f, 1f);
                        butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";

                        if (CanDestroyOrSellALL(item, out count))
                        {
                            butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + "\n (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            butSellAll.gameObject.SetActive(true);
                            butSellAll.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Sell all" : "Продать все") + "\n (" + (int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f) * count) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                        }
                    }
                    break;
                // Body armor shows Armor and Speed. Speed is already a percent and only gets a "+"
                // sign when positive.
                case ItemsClasses.Armor:
                    detStats1.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + ((SO_ItemBody)item).Armor;
                    if (character.Body && selectedIndex >= 0 && ((SO_ItemBody)item).Armor != character.Body.Armor) {
                        detStats1.text += " " + (((SO_ItemBody)item).Armor > character.Body.Armor ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemBody)item).Armor - character.Body.Armor)) + ")</color>";
                    }
                    detStats2.text = LanguageManager.Instance.GetTextValue("itemStats_weaponSpeed") + ": " + (((SO_ItemBody)item).Speed > 0 ? "+" : "") + ((SO_ItemBody)item).Speed + "%";
                    if (character.Body && selectedIndex >= 0 && ((SO_ItemBody)item).Speed != character.Body.Speed) {
                        detStats2.text += " " + (((SO_ItemBody)item).Speed > character.Body.Speed ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemBody)item).Speed - character.Body.Speed)).ToString("F0") + "%)</color>";
                    }
                    if (sell && selectedIndex >= 0)
                    {
                        if (FileBasedPrefs.GetInt("bld_trader", 0) >= 3)
                        {
                            butSell.gameObject.SetActive(true);
                            butSell.interactable = true;
                            butSell.GetComponentInChildren<Text>().color = new Color(0.6f, 0.55f, 0.5f, 1f);
                            butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";

                            if (CanDestroyOrSellALL(item, out count))
                            {
                                butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + "\n (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                                butSellAll.gameObject.SetActive(true);
                                butSellAll.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Sell all" : "Продать все") + "\n (" + (int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f)) * count + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            }
                        }
                        else
                        {
                            CantSell(3);
                        }
                    }
                    break;
                // Helmets show FOW_main as a percent of 4, so 3 reads "75%". The difference from
                // the equipped helmet uses the same scale.
                case ItemsClasses.Helmet:
                    detStats1.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + ((SO_ItemHead)item).Armor;
                    if (character.Head && selectedIndex >= 0 && ((SO_ItemHead)item).Armor != character.Head.Armor) {
                        detStats1.text += " " + (((SO_ItemHead)item).Armor > character.Head.Armor ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemHead)item).Armor - character.Head.Armor)) + ")</color>";
                    }
                    detStats2.text = LanguageManager.Instance.GetTextValue("itemStats_helmetView") + ": " + (((SO_ItemHead)item).FOW_main / 4f * 100) + "%";
                    if (character.Head && selectedIndex >= 0 && ((SO_ItemHead)item).FOW_main != character.Head.FOW_main) {
                        detStats2.text += " " + (((SO_ItemHead)item).FOW_main > character.Head.FOW_main ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs(((SO_ItemHead)item).FOW_main - character.Head.FOW_main) / 4f * 100).ToString("F1") + "%)</color>";
                    }
                    if (sell && selectedIndex >= 0)
                    {
                        if (FileBasedPrefs.GetInt("bld_trader", 0) >= 3)
                        {
                            butSell.gameObject.SetActive(true);
                            butSell.interactable = true;
                            butSell.GetComponentInChildren<Text>().color = new Color(0.6f, 0.55f, 0.5f, 1f);
                            butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";

                            if (CanDestroyOrSellALL(item, out count))
                            {
                                butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + "\n (" + ((int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                                butSellAll.gameObject.SetActive(true);
                                butSellAll.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Sell all" : "Продать все") + "\n (" + (int)((item.Price / 10) * (1 + character.buff_itemsPriceMod / 100f)) * count + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            }
                        }
                        else
                        {
                            CantSell(3);
                        }
                    }
                    break;
                // Trash shows its price text, and only artifacts get the equip button. Each
                // artifact effect row is labelled with the title in parentheses, which was already
                // set above. Selling needs no trader level and pays Price/2, scaled by the mod.
                case ItemsClasses.Trash:
                    detClass.text = ((SO_ItemTrash)item).ItemPrice;
                    butEquip.gameObject.SetActive(((SO_ItemTrash)item).Artifact);
                    foreach (ItemEffect effectInstance in ((SO_ItemTrash)item).ArtEffects)
                    {
                        Instantiate(EffectGO, EffectsContainer).GetComponent<ItemEffectContainer>().Initialize(effectInstance, " (" + detTitle.text + ")");
                    }
                    if (sell && selectedIndex >= 0)
                    {
                        butSell.gameObject.SetActive(true);
                        butSell.interactable = true;
                        butSell.GetComponentInChildren<Text>().color = new Color(0.6f, 0.55f, 0.5f, 1f);
                        butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + ((int)((item.Price / 2) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";

                            if (CanDestroyOrSellALL(item, out count))
                            {
                                butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + "\n (" + ((int)((item.Price / 2) * (1 + character.buff_itemsPriceMod / 100f))) + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                                butSellAll.gameObject.SetActive(true);
                                butSellAll.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Sell all" : "Продать все") + "\n (" + (int)((item.Price / 2) * (1 + character.buff_itemsPriceMod / 100f)) * count + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                            }
                    }
                    break;
            }
            // Shields limited to other character classes can't be equipped, whatever class branch
            // ran above.
            if (item is SO_ItemShield && ((SO_ItemShield)item).characterClasses != null && !((SO_ItemShield)item).characterClasses.Contains(character.charClass)) { butEquip.gameObject.SetActive(false); }

            // In chest mode without trading, butSell is relabelled as the put-in-chest action in a
            // 28-point font, and Sell-all is hidden. Here lang 1 selects the Russian label.
            if (!sell && chest && selectedIndex >= 0)
            {
                butSell.gameObject.SetActive(true);
                butSell.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "В СУНДУК" : "PUT IN THE CHEST";
                butSell.GetComponentInChildren<Text>().fontSize = 28;
                butSell.interactable = true;
                butSell.GetComponentInChildren<Text>().color = new Color(0.6f, 0.55f, 0.5f, 1f);
                butSellAll.gameObject.SetActive(false);
            }

            // EffectsContainer always holds detDetails, so this refresh runs whenever the
            // container has children.
            if (EffectsContainer.childCount > 0)
            {
                RefreshDescriptionSize();
            }

            butDrop.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemDrop");
        }
        else
        {
            // With nothing selected, all action buttons are hidden, and the PC input tips are
            // shown only for PC input.
            CreateChildImage(detImage.transform, null);
            butEquip.gameObject.SetActive(false);
            butDrop.gameObject.SetActive(false);
            butSell.gameObject.SetActive(false);
            butSellAll.gameObject.SetActive(false);
            butUse.gameObject.SetActive(false);
            butDestroy.gameObject.SetActive(false);
            butDestroyAll.gameObject.SetActive(false);

            inputTips_pc.SetActive(GameManager.Instance.inputType == GameManager.InputTypes.PC);

            detImage.gameObject.SetActive(false);
        }

        // Use stays visible but can't be clicked while the character is not alive.
        if (butUse.gameObject.activeInHierarchy) {
            butUse.interactable = character.alive;
        }

        // Starting a coroutine on an inactive object fails in Unity, so it is attempted only while
        // active, and any exception is ignored.
        try
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(UpdateEffectBG());
            }
        }
        catch { }
    }

    /// <summary>
    /// Hides the description when it is blank. Otherwise it shows the description and switches the
    /// dark background off and on, so components on that object run their disable and enable logic
    /// again.
    /// </summary>
    void RefreshDescriptionSize()
    {
        if (string.IsNullOrWhiteSpace(detDetails.text))
        {
            detDetails.gameObject.SetActive(false);
        } else
        {
            detDetails.gameObject.SetActive(true);
            EffectsScrollDarkBg.gameObject.SetActive(false);
            EffectsScrollDarkBg.gameObject.SetActive(true);
        }
    }
    private IEnumerator coroutineRefreshDescriptionSize()
    {
        Debug.Log("HELLO, I DISABLED YOUR CONTAINER");
        EffectsScrollDarkBg.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        EffectsScrollDarkBg.gameObject.SetActive(true);
        Debug.Log("HELLO, I ENABLED YOUR CONTAINER");
    }

    /// <summary>
    /// Replaces the sell buttons with one disabled, red-labelled button stating the trader level
    /// needLvl required, in the saved language.
    /// </summary>
    void CantSell(int needLvl)
    {
        butSellAll.gameObject.SetActive(false);
        butSell.gameObject.SetActive(true);
        butSell.interactable = false;
        butSell.GetComponentInChildren<Text>().color = new Color(0.75f, 0f, 0f, 1f);
        butSell.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt("lang", 0) == 0 ? ("To sell this item, a Traveling Merchant must be level " + needLvl + " or higher") : ("Чтобы продать этот предмет, необходим " + needLvl + " уровень Бродячего Торговца");
    }
    /// <summary>
    /// Waits 0.05 s of unscaled time, so it also runs while the game is paused, until the Destroy
    /// calls on the old effect rows have taken effect. It then darkens the effect background only
    /// when more than one child remains, that is detDetails plus at least one effect row.
    /// </summary>
    IEnumerator UpdateEffectBG()
    {
        yield return new WaitForSecondsRealtime(0.05f);

        EffectsScrollDarkBg.color = EffectsContainer.childCount > 1 ? new Color(0f, 0f, 0f, 0.2f) : Color.clear;
    }

    /// <summary>
    /// Removes null entries from the end backwards. When a removed entry is the selected one, the
    /// selection moves one slot back, so a selected null at index 3 leaves selectedIndex at 2.
    /// </summary>
    public void InventoryNormalize()
    {
        if (character.inventory.Count > 0)
        {
            for (int i = character.inventory.Count - 1; i >= 0; i--)
            {
                if (character.inventory[i] == null)
                {
                    if (selectedIndex == i)
                    {
                        selectedIndex--;
                    }
                    character.inventory.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Maps a speed value to a localized label: below -2.5 very slow, below 0 slow, below 2.5
    /// normal, otherwise fast. For example, 1 gives normal.
    /// </summary>
    string StatsSpeed(float value)
    {
        if (value < -2.5f) { return LanguageManager.Instance.GetTextValue("itemStats_speedVerySlow"); }
        else if (value < 0) { return LanguageManager.Instance.GetTextValue("itemStats_speedSlow"); }
        else if (value < 2.5f) { return LanguageManager.Instance.GetTextValue("itemStats_speedNormal"); }
        else return LanguageManager.Instance.GetTextValue("itemStats_speedFast");
    }
    /// <summary>
    /// Maps a view value to a label in steps of 2.5: little, normal, large, then giant from 7.5 up.
    /// </summary>
    string StatsView(float value)
    {
        if (value < 2.5f) { return LanguageManager.Instance.GetTextValue("itemStats_viewLittle"); }
        else if (value < 5) { return LanguageManager.Instance.GetTextValue("itemStats_viewNormal"); }
        else if (value < 7.5f) { return LanguageManager.Instance.GetTextValue("itemStats_viewLarge"); }
        else return LanguageManager.Instance.GetTextValue("itemStats_viewGiant");
    }
    /// <summary>
    /// Maps a block fraction to a label: low below 0.5, middle below 0.7, high below 0.85,
    /// otherwise very high.
    /// </summary>
    string StatsBlock(float value)
    {
        if (value < 0.5f) { return LanguageManager.Instance.GetTextValue("itemStats_blockLow"); }
        else if (value < 0.7f) { return LanguageManager.Instance.GetTextValue("itemStats_blockMiddle"); }
        else if (value < 0.85f) { return LanguageManager.Instance.GetTextValue("itemStats_blockHight"); }
        else return LanguageManager.Instance.GetTextValue("itemStats_blockVeryHight");
    }
    /// <summary>
    /// Maps a critical chance to a label with cut points at 2, 5, 8 and 12. For example, 6 gives
    /// normal.
    /// </summary>
    string StatsCritical(float value)
    {
        if (value < 2) { return LanguageManager.Instance.GetTextValue("itemStats_critVeryLow"); }
        else if (value < 5) { return LanguageManager.Instance.GetTextValue("itemStats_critLow"); }
        else if (value < 8) { return LanguageManager.Instance.GetTextValue("itemStats_critNormal"); }
        else if (value < 12) { return LanguageManager.Instance.GetTextValue("itemStats_critHight"); }
        else return LanguageManager.Instance.GetTextValue("itemStats_critVeryHight");
    }

    /// <summary>
    /// Draws an icon into a slot whose child 0 is the quality border. The icon image is child 1,
    /// created here the first time when the slot has at most one child. A null icon hides the
    /// border, makes the image transparent, clears any count and returns. Otherwise the icon is
    /// tinted grey, inset by customBorder or 12 units, and the border is colored by quality.
    /// </summary>
    void CreateChildImage(Transform parent, Sprite icon, bool mainEquip = false, SO_ItemUsable itU = null, Qualities quality = Qualities.COMMON1, int customBorder = -1)
    {
        GameObject child;
        if (parent.childCount <= 1)
        {
            child = new GameObject();
            child.transform.SetParent(parent);
            child.AddComponent<RectTransform>();
            child.GetComponent<RectTransform>().anchorMin = Vector2.zero;
            child.GetComponent<RectTransform>().anchorMax = Vector2.one;
            if (mainEquip)
            {
                child.GetComponent<RectTransform>().offsetMin = new Vector2(25, 25);
                child.GetComponent<RectTransform>().offsetMax = new Vector2(-25, -25);
            }
            else
            {
                child.GetComponent<RectTransform>().offsetMin = new Vector2(customBorder != -1 ? customBorder : 12, customBorder != -1 ? customBorder : 12);
                child.GetComponent<RectTransform>().offsetMax = new Vector2(customBorder != -1 ? -customBorder : -12, customBorder != -1 ? -customBorder : -12);
            }
            child.AddComponent<Image>();
            child.AddComponent<Outline>();
        }
        else
        {
            child = parent.GetChild(1).gameObject;
        }

        if (icon == null)
        {
            parent.GetChild(0).gameObject.SetActive(false);
            child.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            if (child.GetComponentInChildren<Text>())
            {
                child.GetComponentInChildren<Text>().text = "";
            }
            return;
        }
        
        parent.GetChild(0).gameObject.SetActive(true);
        child.GetComponent<Image>().color = Color.grey;
        child.GetComponent<Image>().sprite = icon;
        child.GetComponent<RectTransform>().offsetMin = new Vector2(customBorder != -1 ? customBorder : 12, customBorder != -1 ? customBorder : 12);
        child.GetComponent<RectTransform>().offsetMax = new Vector2(customBorder != -1 ? -customBorder : -12, customBorder != -1 ? -customBorder : -12);

        // COMMON1 hides the border. Artifact, usable and passive qualities use their own inspector
        // colors instead of the table.
        switch (quality)
        {
            case Qualities.COMMON1: parent.GetChild(0).gameObject.SetActive(false); break;
            case Qualities.UNCOMMON2: parent.GetChild(0).GetComponent<Image>().color = QualitiesColors[1]; break;
            case Qualities.RARE3: parent.GetChild(0).GetComponent<Image>().color = QualitiesColors[2]; break;
            case Qualities.EPIC4: parent.GetChild(0).GetComponent<Image>().color = QualitiesColors[3]; break;
            case Qualities.LEGENDARY5: parent.GetChild(0).GetComponent<Image>().color = QualitiesColors[4]; break;
            case Qualities.SET6: parent.GetChild(0).GetComponent<Image>().color = QualitiesColors[5]; break;
            case Qualities.ARTIFACT: parent.GetChild(0).GetComponent<Image>().color = colorArtifacts; break;
            case Qualities.USABLE: parent.GetChild(0).GetComponent<Image>().color = colorUsables; break;
            case Qualities.PASSIVE: parent.GetChild(0).GetComponent<Image>().color = colorPassives; break;
        }

        // A count label is created from itemSlotCount only when a stack above one first needs it.
        // After that the existing label is reused and cleared or set below.
        if (child.GetComponentInChildren<Text>()) { child.GetComponentInChildren<Text>().text = ""; }
        else if (itU && itU.count > 1) {
            Instantiate(itemSlotCount, child.transform);
        }

        if (itU && itU.count > 1)
        {
            child.GetComponentInChildren<Text>().text = itU.count.ToString();
        }
        else {
            if (child.GetComponentInChildren<Text>()) { child.GetComponentInChildren<Text>().text = ""; }
        }
    }

    /// <summary>
    /// Drops whatever selectedIndex names, whether an inventory item or the item in an equipped
    /// slot. An out-of-range inventory index does nothing.
    /// </summary>
    public void DropItemButton()
    {
        if (!butDrop.interactable) { return; }
        if (selectedIndex >= 0)
        {
            if (character.inventory.Count > selectedIndex)
            {
                Drop(character.inventory[selectedIndex]);
            }
        }
        else
        {
            switch (selectedIndex)
            {
                case -1:
                    Drop(character.Ring);
                    break;
                case -2:
                    Drop(character.Head);
                    break;
                case -3:
                    Drop(character.Amulet);
                    break;
                case -4:
                    Drop(character.Shield);
                    break;
                case -5:
                    Drop(character.Body);
                    break;
                case -6:
                    Drop(character.Weapon);
                    break;
                case -7:
                    Drop(character.Art1);
                    break;
                case -8:
                    Drop(character.Art2);
                    break;
                case -9:
                    Drop(character.Art3);
                    break;
            }
        }
    }
    /// <summary>
    /// In trade mode, pays for the selected inventory item and removes it or one unit of its stack.
    /// In chest mode, moves the item into the chest and closes the inventory. Both paths need
    /// selectedIndex to be 0 or above. Coins are refreshed and animated at the end in every case.
    /// </summary>
    public void SellThisButton()
    {
        if (selectedIndex >= 0)
        {
            if (sell)
            {
                if (character.inventory.Count > selectedIndex)
                {
                    // Passive usables pay Price*3, trash and other usables Price/2, and equipment
                    // Price/10, each scaled by 1 + buff_itemsPriceMod/100 and truncated.
                    if (character.inventory[selectedIndex] is SO_ItemUsable && ((SO_ItemUsable)character.inventory[selectedIndex]).passive)
                    {
                        GM.AddMoney((int)((character.inventory[selectedIndex].Price * 3) * (1 + character.buff_itemsPriceMod / 100f)));
                    }
                    else if ((character.inventory[selectedIndex] is SO_ItemTrash) || character.inventory[selectedIndex] is SO_ItemUsable)
                    {
                        GM.AddMoney((int)((character.inventory[selectedIndex].Price / 2) * (1 + character.buff_itemsPriceMod / 100f)));
                    }
                    else if (character.inventory[selectedIndex] is SO_ItemEquip)
                    {
                        GM.AddMoney((int)((character.inventory[selectedIndex].Price / 10) * (1 + character.buff_itemsPriceMod / 100f)));
                    }

                    if (character.inventory[selectedIndex] is SO_ItemUsable)
                    {
                        if (((SO_ItemUsable)character.inventory[selectedIndex]).passive)
                        {
                            // The buff type is read before the item is removed. After removal,
                            // another inventory item giving the same buff type, if any, has its
                            // effect applied again so that the buff persists.
                            BuffTypes bType = ((SO_ItemUsable)character.inventory[selectedIndex]).effect.buffType;
                            character.RemoveEffect(((SO_ItemUsable)character.inventory[selectedIndex]).effect);
                            character.inventory.RemoveAt(selectedIndex);
                            if (character.InventoryGetBuffs(bType) != null)
                            {
                                character.AddEffect(character.InventoryGetBuffs(bType), true);
                            }

                            if (character.inventory.Count > 0)
                            {
                                // Pulls the selection back into range after a removal. Selling the
                                // last of 5 items at index 4 leaves 4 items and selectedIndex 3,
                                // and that slot's button is then selected.
                                while (selectedIndex >= character.inventory.Count)
                                {
                                    selectedIndex--;
                                }
                                inventoryMain[selectedIndex].GetComponent<Button>().Select();
                            }
                            DisplayInventory(character.inventory, character.inventory.Count > selectedIndex ? character.inventory[selectedIndex] : null);
                            if (SFX && SellSound) { SFX.PlaySFX(SellSound, SFX.transform.position); }
                            UpdateStats();
                            anim_Coins.SetTrigger("UP");
                            return;
                        }
                        else
                        {
                            ((SO_ItemUsable)character.inventory[selectedIndex]).count--;
                        }
                    }

                    // A quick slot pointing at this usable is emptied once its count has reached
                    // 0.
                    for (int i = 0; i < character.usables.Length; i++)
                    {
                        if (character.usables[i] == character.inventory[selectedIndex] && ((SO_ItemUsable)character.inventory[selectedIndex]).count <= 0)
                        {
                            character.usables[i] = null;
                        }
                    }
                    // Equipment and trash always leave the inventory; usables leave only when
                    // their stack is used up.
                    if (!(character.inventory[selectedIndex] is SO_ItemUsable) || ((SO_ItemUsable)character.inventory[selectedIndex]).count <= 0)
                    {
                        character.inventory.RemoveAt(selectedIndex);
                    }
                    Debug.Log("SELL; selectedIndex: " + selectedIndex + ", InvCount: " + character.inventory.Count);

                    if (character.inventory.Count > 0)
                    {
                        while (selectedIndex >= character.inventory.Count)
                        {
                            selectedIndex--;
                        }
                        inventoryMain[selectedIndex].GetComponent<Button>().Select();
                    }
                    DisplayInventory(character.inventory, character.inventory.Count > selectedIndex ? character.inventory[selectedIndex] : null);
                    if (SFX && SellSound) { SFX.PlaySFX(SellSound, SFX.transform.position); }
                }
            }
            else if (chest) 
            {
                if (character.inventory.Count > selectedIndex)
                {
                    // The chest receives the item before it is removed here.
                    ChestContainer.Instance.PutInTheChest_Item(character.inventory[selectedIndex]);
                    // A saved count is kept under the item's Name, and it is reduced by the stack
                    // size when it holds more than one.
                    if (character.inventory[selectedIndex] is SO_ItemUsable && FileBasedPrefs.GetInt(character.inventory[selectedIndex].Name, 0) > 1)
                    {
                        FileBasedPrefs.SetInt(character.inventory[selectedIndex].Name, FileBasedPrefs.GetInt(character.inventory[selectedIndex].Name, 0) - ((SO_ItemUsable)character.inventory[selectedIndex]).count);
                    }

                    // Passive usables lose their effect, which is reapplied from another inventory
                    // item of the same buff type if any. Non-passive usables are also taken out of
                    // quick slots before removal.
                    if (character.inventory[selectedIndex] is SO_ItemUsable && ((SO_ItemUsable)character.inventory[selectedIndex]).passive)
                    {
                        BuffTypes bType = ((SO_ItemUsable)character.inventory[selectedIndex]).effect.buffType;
                        character.RemoveEffect(((SO_ItemUsable)character.inventory[selectedIndex]).effect);
                        character.inventory.RemoveAt(selectedIndex);
                        if (character.InventoryGetBuffs(bType) != null)
                        {
                            character.AddEffect(character.InventoryGetBuffs(bType), true);
                        }
                    }
                    else if (character.inventory[selectedIndex] is SO_ItemUsable)
                    {
                        for (int i = 0; i < character.usables.Length; i++)
                        {
                            if (character.usables[i] == character.inventory[selectedIndex])
                            {
                                character.usables[i] = null;
                            }
                        }
                        character.inventory.RemoveAt(selectedIndex);
                    }
                    else { character.inventory.RemoveAt(selectedIndex); }

                    DisplayInventory(character.inventory);
                }
                GameManager.Instance.ShowInventory(false);
            }
        }
        UpdateStats();
        anim_Coins.SetTrigger("UP");
    }

    /// <summary>
    /// A usable sells its whole stack at Price/2 times count, scaled by the mod, and is cleared
    /// from quick slots. Anything else sells every plain same-named copy from GetItemsALL: trash at
    /// Price/2 and equipment at Price/10 each, removed by reference. It needs a valid inventory
    /// selection.
    /// </summary>
    public void SellAllItems()
    {
        if (character.inventory[selectedIndex] is SO_ItemUsable)
        {
            for (int i = 0; i < character.usables.Length; i++)
            {
                if (character.usables[i] == character.inventory[selectedIndex])
                {
                    character.usables[i] = null;
                }
            }
            GM.AddMoney((int)((character.inventory[selectedIndex].Price / 2) * ((SO_ItemUsable)character.inventory[selectedIndex]).count * (1 + character.buff_itemsPriceMod / 100f)));
            character.inventory.RemoveAt(selectedIndex);
        }
        else
        {
            List<SO_Item> items = GetItemsALL();
            // Walks backwards over the collected list and removes each entry from the inventory by
            // reference, so shifting inventory indices don't matter.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i] is SO_ItemTrash) { GM.AddMoney((int)((items[i].Price / 2) * (1 + character.buff_itemsPriceMod / 100f))); }
                else if (items[i] is SO_ItemEquip) { GM.AddMoney((int)((items[i].Price / 10) * (1 + character.buff_itemsPriceMod / 100f))); }
                character.inventory.Remove(items[i]);
            }
        }
        DisplayInventory(character.inventory);
        UpdateStats();
        anim_Coins.SetTrigger("UP");
        if (SFX && SellSound) { SFX.PlaySFX(SellSound, SFX.transform.position); }
    }

    /// <summary>
    /// Spawns a world pickup at the character and takes the item out of the inventory or its
    /// equipped slot. When the shield slot holds a berserker's off-hand weapon, the pickup is made
    /// from that weapon. Null does nothing.
    /// </summary>
    public void Drop(SO_Item item)
    {
        if (item == null) { return; }
        GameObject drop = (item == character.Shield && character.ShieldWeapon != null ? (SO_Item)character.ShieldWeapon : item).CreateDrop(character.transform.position, true);
        bool isUsable = false;
        // A usable stack above one drops a single-unit copy and keeps the rest; otherwise the
        // whole item leaves the inventory.
        if (item is SO_ItemUsable)
        {
            if (((SO_ItemUsable)item).count > 1)
            {
                drop.GetComponent<ItemDrop>().item = SO_ItemUsable.Copy(item as SO_ItemUsable, null);
                ((SO_ItemUsable)item).count--;
                isUsable = true;
                ((SO_ItemUsable)drop.GetComponent<ItemDrop>().item).count = 1;
            }
            else { character.inventory.Remove(item); }

            // A dropped passive usable loses its effect, which is reapplied from another inventory
            // item of the same buff type if one remains.
            if (((SO_ItemUsable)item).passive)
            {
                character.RemoveEffect(((SO_ItemUsable)item).effect);
                if (character.InventoryGetBuffs(((SO_ItemUsable)item).effect.buffType) != null)
                {
                    character.AddEffect(character.InventoryGetBuffs(((SO_ItemUsable)item).effect.buffType), true);
                }
            }
            else
            {
                // Quick slots that point at this usable are emptied when its count, read after the
                // decrement above, is 1 or less.
                for (int i = 0; i < character.usables.Length; i++)
                {
                    if (character.usables[i] == item && character.usables[i].count <= 1)
                    {
                        character.usables[i] = null;
                    }
                }
            }
        }
        // The sign of selectedIndex decides the source. An inventory drop removes the item here,
        // and usables were already handled above. An equipped drop removes its stats and clears
        // the matching slot.
        if (selectedIndex >= 0)
        {
            if (!(item is SO_ItemUsable))
            {
                character.inventory.Remove(item);
            }
        }
        else
        {
            if (item is SO_ItemEquip)
            {
                character.UnequipItem((SO_ItemEquip)item);
            }
            if (item == character.Ring)
            {
                character.Ring = null;
            }
            else if (item is SO_ItemHead) { character.Head = null; }
            else if (item == character.Amulet)
            {
                character.Amulet = null;
            }
            else if (item is SO_ItemShield)
            {
                if (character.charClass == CharacterClasses.BERSERKER && character.ShieldWeapon != null)
                {
                    character.UnequipItem(character.ShieldWeapon);
                }
                character.Shield = null;
                character.ShieldWeapon = null;
            }
            else if (item is SO_ItemBody) { character.Body = null; }
            else if (item is SO_ItemWeapon) { character.Weapon = null; }
            else if (item is SO_ItemTrash)
            {
                if (selectedIndex == -7)
                {
                    character.UnequipArtifact(character.Art1);
                    character.Art1 = null;
                }
                else if (selectedIndex == -8)
                {
                    character.UnequipArtifact(character.Art2);
                    character.Art2 = null;
                }
                else
                {
                    character.UnequipArtifact(character.Art3);
                    character.Art3 = null;
                }
            }
        }

        // Online, the local pickup is replaced by one spawned through BoltNetwork so other players
        // see it. A pickup with no item is respawned from the prefab named before "(" in its
        // object name, since Unity names copies like "Name(Clone)".
        if (BoltNetwork.IsConnected)
        {
            if (drop.GetComponent<ItemDrop>().item == null)
            {
                var gameObjectItem = Resources.Load<GameObject>(drop.name.Split('(')[0]);
                if (gameObjectItem != null)
                {
                    GameObject _drop = (GameObject)BoltNetwork.Instantiate(gameObjectItem, character.transform.position, Quaternion.identity);
                    Destroy(drop);
                    drop = _drop;
                }
            }
            else
            {
                // Item pickups use the shared "_DropItem" prefab, initialised through an RPC with
                // the item's saved path, value and effect. Equipment also copies effects and
                // quality and turns off random quality, so the network copy matches the dropped
                // one.
                GameObject _drop = (GameObject)BoltNetwork.Instantiate(Resources.Load<GameObject>("_DropItem"), character.transform.position, Quaternion.identity);
                _drop.GetComponent<ItemDrop>().InitRPC(drop.GetComponent<ItemDrop>().item ? drop.GetComponent<ItemDrop>().item.savingObjectPath : "", drop.GetComponent<ItemDrop>().Value, drop.GetComponent<ItemDrop>().effect);
                if (_drop.GetComponent<ItemDrop>().item is SO_ItemEquip)
                {
                    ((SO_ItemEquip)_drop.GetComponent<ItemDrop>().item).CopyEffects((SO_ItemEquip)drop.GetComponent<ItemDrop>().item);
                    ((SO_ItemEquip)_drop.GetComponent<ItemDrop>().item).Quality = ((SO_ItemEquip)drop.GetComponent<ItemDrop>().item).Quality;
                    ((SO_ItemEquip)_drop.GetComponent<ItemDrop>().item).useRandomQuality = false;
                }
                Destroy(drop);
                drop = _drop;
                _drop.GetComponent<ItemDrop>().isPlayerDrop = true;
                _drop.GetComponent<DropPhotonController>().WriteData();
                // Gives the networked pickup a small random push of up to 0.8 on each axis.
                Vector2 up = new Vector2(UnityEngine.Random.Range(-0.8f, 0.8f), UnityEngine.Random.Range(-0.8f, 0.8f));
                _drop.GetComponent<ItemDrop>().RigidUp(up, 1);
            }
        }
        else
        {
            // Offline, the locally created pickup is initialised directly.
            drop.GetComponent<ItemDrop>().isPlayerDrop = true;
            drop.GetComponent<ItemDrop>().Init();
        }

        // These steps run only while the screen is open. A partly dropped usable stack stays
        // selected in the details panel.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(drop.GetComponent<ItemDrop>().NotActive());
            character.EquipCheckDefaults();
            DisplayInventory(character.inventory, isUsable ? item : null);
        }

        PlayerInputManager.Instance?.UpdateBuffsList();
    }

    /// <summary>
    /// Applies the selected usable's effect, plays its sound, lowers the saved count for its Name
    /// when above one, and takes one unit off the stack. The first quick slot holding the item is
    /// cleared when it runs out. An emptied stack is removed and the panel cleared; otherwise the
    /// item stays shown. The selection must be an inventory usable.
    /// </summary>
    public void UseItem()
    {
        if (selectedIndex >= 0)
        {
            bool folded = false;
            character.AddEffect(((SO_ItemUsable)character.inventory[selectedIndex]).effect, true);
            if (SFX && ((SO_ItemUsable)character.inventory[selectedIndex]).useSound) { SFX.PlaySFX(((SO_ItemUsable)character.inventory[selectedIndex]).useSound, SFX.transform.position); }
            if (FileBasedPrefs.GetInt(character.inventory[selectedIndex].Name, 0) > 1)
            {
                FileBasedPrefs.SetInt(character.inventory[selectedIndex].Name, FileBasedPrefs.GetInt(character.inventory[selectedIndex].Name, 0) - 1);
            }
            ((SO_ItemUsable)character.inventory[selectedIndex]).count -= 1;
            if (character.usables.Length > 0)
            {
                for (int i = 0; i < character.usables.Length; i++)
                    {
                        if (character.usables[i] == character.inventory[selectedIndex] && character.usables[i].count <= 0)
                        {
                            character.usables[i] = null;
                            break;
                        }
                    }
            }
            if (((SO_ItemUsable)character.inventory[selectedIndex]).count == 0)
            {
                character.inventory.RemoveAt(selectedIndex);
            }
            else { folded = true; }
            DisplayInventory(character.inventory, folded ? character.inventory[selectedIndex] : null);
            UpdateStats();
            PlayerInputManager.Instance?.UpdateBuffsList();
        }
    }

    /// <summary>
    /// Toggles the selected usable in quick slot index. If that slot already holds it, the slot is
    /// emptied. Otherwise the item is first removed from any other slot, so it occupies at most
    /// one, and then placed here. All visible slots are then redrawn from character.usables.
    /// </summary>
    public void SetUsableSlotButton(int index)
    {
        if (character.usables[index] == character.inventory[selectedIndex])
        {
            character.usables[index] = null;
            usSlots[index].transform.GetChild(1).GetComponent<Image>().color = Color.clear;
            usSlots[index].transform.GetChild(2).GetComponentInChildren<Text>().text = "";
        }
        else
        {
            for (int i = 0; i < usSlots.Length; i++)
            {
                if (i < character.usables.Length && character.usables[i] == character.inventory[selectedIndex])
                {
                    character.usables[i] = null;
                }
            }
            character.usables[index] = (SO_ItemUsable)character.inventory[selectedIndex];
            usSlots[index].transform.GetChild(1).GetComponent<Image>().sprite = character.inventory[selectedIndex].Icon;
            usSlots[index].transform.GetChild(2).GetComponentInChildren<Text>().text = character.usables[index].count.ToString();
        }
        for (int i = 0; i < usSlots.Length; i++)
        {
            usSlots[i].gameObject.SetActive(i < character.usablesSize);
            if (usSlots[i].gameObject.activeInHierarchy)
            {
                if (character.usables[i] != null)
                {
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.white;
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().sprite = character.usables[i].Icon;
                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = character.usables[i].count.ToString();
                }
                else
                {
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.clear;
                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = "";
                }
            }
        }
    }

    /// <summary>
    /// Points selectedIndex at the equipment slot for the given slot type and runs the unequip path
    /// of EquipThisItemButton, then restores the previous selection. Shield, Arrows and Book share
    /// -4, and Weapon, Bow and Staff share -6.
    /// </summary>
    public void UnequipItem(EquipmentSlots slot)
    {
        int index = selectedIndex;
        switch (slot)
        {
            case EquipmentSlots.Ring1:
                selectedIndex = -1;
                break;
            case EquipmentSlots.Head:
                selectedIndex = -2;
                break;
            case EquipmentSlots.Amulet:
                selectedIndex = -3;
                break;
            case EquipmentSlots.Shield:
            case EquipmentSlots.Arrows:
            case EquipmentSlots.Book:
                selectedIndex = -4;
                break;
            case EquipmentSlots.Body:
                selectedIndex = -5;
                break;
            case EquipmentSlots.Weapon:
            case EquipmentSlots.Bow:
            case EquipmentSlots.Staff:
                selectedIndex = -6;
                break;
        }
        EquipThisItemButton();
        selectedIndex = index;
    }

    /// <summary>
    /// Appends a copy of item to the inventory, selects that new last index and runs the equip
    /// path, then restores the previous selection. No capacity check happens here.
    /// </summary>
    public void EquipItem(SO_ItemEquip item)
    {
        int index = selectedIndex;
        character.inventory.Add(character.ItemCopy(item));
        selectedIndex = character.inventory.Count - 1;
        EquipThisItemButton();
        selectedIndex = index;
    }

    /// <summary>
    /// Branches on selectedIndex. At 0 or above, it equips the inventory item and swaps any
    /// previously equipped item into the same inventory index. Below -6, it unequips an artifact.
    /// From -1 to -6, it unequips equipment. Unequipped items go back to the inventory when there
    /// is room and are dropped otherwise. The screen, stats and network state are refreshed at the
    /// end.
    /// </summary>
    public void EquipThisItemButton()
    {
        if (selectedIndex >= 0)
        {
            if (EquipItemSound != null && SFX) { SFX.PlaySFX(EquipItemSound); }

            if (character.inventory[selectedIndex] is SO_ItemTrash && ((SO_ItemTrash)character.inventory[selectedIndex]).Artifact)
            {
                // A slot is taken when it is empty or when the next slot is locked. Example: with
                // two slots open and both full, slot 1 is skipped because slot 2 is open, and slot
                // 2 is taken because slot 3 is locked, so the new artifact swaps with Art2.
                if (character.Art1 == null || !Art_buts[1].interactable)
                {
                    if (character.Art1 == null)
                    {
                        character.Art1 = ((SO_ItemTrash)character.inventory[selectedIndex]);
                        character.EquipArtifact(character.Art1);
                        character.inventory.RemoveAt(selectedIndex);
                    }
                    else
                    {
                        // On a swap, the old artifact's effects are removed before the new one's
                        // are applied, and the old artifact takes the new one's place in the
                        // inventory.
                        SO_ItemTrash _item = character.Art1;
                        character.UnequipArtifact(character.Art1);
                        character.Art1 = ((SO_ItemTrash)character.inventory[selectedIndex]);
                        character.EquipArtifact(character.Art1);
                        character.inventory[selectedIndex] = _item;
                    }
                }
                else if (character.Art2 == null || !Art_buts[2].interactable)
                {
                    if (character.Art2 == null)
                    {
                        character.Art2 = ((SO_ItemTrash)character.inventory[selectedIndex]);
                        character.EquipArtifact(character.Art2);
                        character.inventory.RemoveAt(selectedIndex);
                    }
                    else
                    {
                        SO_ItemTrash _item = character.Art2;
                        character.UnequipArtifact(character.Art2);
                        character.Art2 = ((SO_ItemTrash)character.inventory[selectedIndex]);
                        character.EquipArtifact(character.Art2);
                        character.inventory[selectedIndex] = _item;
                    }
                }
                else if (character.Art3 == null)
                {
                    character.Art3 = ((SO_ItemTrash)character.inventory[selectedIndex]);
                    character.EquipArtifact(character.Art3);
                    character.inventory.RemoveAt(selectedIndex);
                }
                else
                {
                    SO_ItemTrash _item = character.Art3;
                    character.UnequipArtifact(character.Art3);
                    character.Art3 = ((SO_ItemTrash)character.inventory[selectedIndex]);
                    character.EquipArtifact(character.Art3);
                    character.inventory[selectedIndex] = _item;
                }
            }
            else
            {

                switch (((SO_ItemEquip)character.inventory[selectedIndex]).EquipSlot)
                {
                    case EquipmentSlots.Head:
                        if (character.Head)
                        {
                            // The old helmet goes back into the same inventory slot. Its stats are
                            // removed before the new helmet's are added.
                            SO_ItemHead head = character.Head;
                            character.Head = ((SO_ItemHead)character.inventory[selectedIndex]);
                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.inventory[selectedIndex] = head;
                            character.UnequipItem(head);
                            character.EquipItem(character.Head);
                        }
                        else
                        {
                            character.Head = ((SO_ItemHead)character.inventory[selectedIndex]);
                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.EquipItem(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.inventory.RemoveAt(selectedIndex);
                        }
                        break;
                    case EquipmentSlots.Weapon:
                        if (character.Weapon)
                        {
                            // A berserker fills the off-hand by setting Shield to ShieldTemp, a
                            // runtime shield in the Arrows slot built from the weapon, while
                            // ShieldWeapon holds the real weapon. ShieldTemp is created on first
                            // need. The item the off-hand held before is returned to the selected
                            // inventory index.
                            if (character.charClass == CharacterClasses.BERSERKER)
                            {
                                if (!character.ShieldTemp)
                                {
                                    character.ShieldTemp = ScriptableObject.CreateInstance<SO_ItemShield>();
                                    character.ShieldTemp.EquipSlot = EquipmentSlots.Arrows;
                                }
                                if (character.Shield)
                                {
                                    if (character.inventory[selectedIndex] is SO_ItemWeapon)
                                    {
                                        if (character.ShieldWeapon)
                                        {
                                            SO_ItemWeapon _item = character.ShieldWeapon;
                                            character.ShieldWeapon = ((SO_ItemWeapon)character.inventory[selectedIndex]);
                                            character.ShieldTemp.Init((SO_ItemWeapon)character.inventory[selectedIndex]);
                                            character.Shield = character.ShieldTemp;
                                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                                            character.inventory[selectedIndex] = _item;
                                            character.UnequipItem(_item);
                                        }
                                        else
                                        {
                                            SO_ItemShield _item = character.Shield;
                                            character.ShieldWeapon = ((SO_ItemWeapon)character.inventory[selectedIndex]);
                                            character.ShieldTemp.Init((SO_ItemWeapon)character.inventory[selectedIndex]);
                                            character.Shield = character.ShieldTemp;
                                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                                            character.inventory[selectedIndex] = _item;
                                            character.UnequipItem(_item);
                                        }
                                    }
                                    else
                                    {
                                        if (character.ShieldWeapon)
                                        {
                                            SO_ItemWeapon _item = character.ShieldWeapon;
                                            SO_ItemShield _sh = character.ShieldTemp;
                                            character.Shield = _sh;
                                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                                            character.inventory[selectedIndex] = _item;
                                            character.UnequipItem(_item);
                                            character.ShieldWeapon = null;
                                        }
                                        else
                                        {
                                            SO_ItemShield _shield = character.Shield;
                                            character.Shield = ((SO_ItemShield)character.inventory[selectedIndex]);
                                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                                            character.inventory[selectedIndex] = _shield;
                                            character.UnequipItem(_shield);
                                        }
                                    }
                                }
                                else
                                {
                                    // With no off-hand equipped, a weapon is set up through
                                    // ShieldTemp and a shield is equipped directly. Any other item
                                    // type leaves everything unchanged and returns.
                                    if (character.inventory[selectedIndex] is SO_ItemWeapon)
                                    {
                                        character.ShieldTemp.Init((SO_ItemWeapon)character.inventory[selectedIndex]);
                                        character.ShieldWeapon = ((SO_ItemWeapon)character.inventory[selectedIndex]);
                                    }
                                    else if (character.inventory[selectedIndex] is SO_ItemShield)
                                    {
                                        character.EquipItem(((SO_ItemShield)character.inventory[selectedIndex]));
                                    }
                                    else
                                    {
                                        return;
                                    }
                                    character.Shield = character.ShieldTemp ?? ((SO_ItemShield)character.inventory[selectedIndex]);
                                    character.equiped.Add(((SO_ItemEquip)(character.ShieldTemp ?? ((SO_ItemShield)character.inventory[selectedIndex]))));
                                    character.inventory.RemoveAt(selectedIndex);
                                }
                                // Both the main weapon and any off-hand weapon are applied again
                                // after the off-hand changed.
                                character.EquipItem(character.Weapon);

                                character.EquipItem(character.ShieldWeapon);
                            }
                            else
                            {
                                // For other classes, the old weapon's stats are removed, the new
                                // one is equipped, and the old weapon takes its inventory slot.
                                SO_ItemWeapon weapon = character.Weapon;
                                character.UnequipItem(weapon);
                                character.Weapon = ((SO_ItemWeapon)character.inventory[selectedIndex]);
                                character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                                character.inventory[selectedIndex] = weapon;
                                character.EquipItem(character.Weapon);
                            }
                            character.EquipItem(character.Shield ?? character.ShieldTemp);
                        }
                        else
                        {
                            character.Weapon = ((SO_ItemWeapon)character.inventory[selectedIndex]);
                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.EquipItem(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.inventory.RemoveAt(selectedIndex);
                        }
                        break;
                    case EquipmentSlots.Body:
                        if (character.Body)
                        {
                            SO_ItemBody body = character.Body;
                            character.Body = ((SO_ItemBody)character.inventory[selectedIndex]);
                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.inventory[selectedIndex] = body;
                            character.UnequipItem(body);
                            character.EquipItem(character.Body);
                        }
                        else
                        {
                            character.Body = ((SO_ItemBody)character.inventory[selectedIndex]);
                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.EquipItem(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.inventory.RemoveAt(selectedIndex);
                        }
                        break;
                    case EquipmentSlots.Shield:
                    case EquipmentSlots.Arrows:
                    case EquipmentSlots.Book:
                        if (character.Shield)
                        {
                            // The old shield's stats are removed first. If a berserker's off-hand
                            // weapon was held, ShieldTemp becomes a copy of the new shield and
                            // that weapon returns to the inventory; otherwise the old shield does.
                            SO_ItemShield shield = character.Shield;
                            character.UnequipItem(character.Shield);
                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.Shield = ((SO_ItemShield)character.inventory[selectedIndex]);
                            if (character.ShieldWeapon != null)
                            {
                                character.ShieldTemp = SO_ItemShield.Copy((SO_ItemShield)character.inventory[selectedIndex], character.ShieldTemp);
                                character.inventory[selectedIndex] = character.ShieldWeapon;
                                character.ShieldWeapon = null;
                            }
                            else { character.inventory[selectedIndex] = shield; }
                            character.EquipItem(character.Shield ?? character.ShieldTemp);
                        }
                        else
                        {
                            character.Shield = ((SO_ItemShield)character.inventory[selectedIndex]);
                            character.equiped.Add(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.EquipItem(((SO_ItemEquip)character.inventory[selectedIndex]));
                            character.inventory.RemoveAt(selectedIndex);
                        }
                        break;
                }
            }
        }
        else if (selectedIndex < -6) // artifacts
        {
            if (UnequipItemSound != null && SFX) { SFX.PlaySFX(UnequipItemSound); }
            switch (selectedIndex)
            {
                default:
                    break;
                case -7:
                    if (character.Art1)
                    {
                        // The artifact's effects are removed and a copy returns to the inventory
                        // while there is room; a full inventory drops it instead.
                        if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                        {
                            character.UnequipArtifact(character.Art1);
                            character.inventory.Add(character.ItemCopy(character.Art1));
                            character.Art1 = null;
                        }
                        else
                        {
                            Drop(character.Art1);
                        }
                    }
                    break;
                case -8:
                    if (character.Art2)
                    {
                        if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                        {
                            character.UnequipArtifact(character.Art2);
                            character.inventory.Add(character.ItemCopy(character.Art2));
                            character.Art2 = null;
                        }
                        else
                        {
                            Drop(character.Art2);
                        }
                    }
                    break;
                case -9:
                    if (character.Art3)
                    {
                        if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                        {
                            character.UnequipArtifact(character.Art3);
                            character.inventory.Add(character.ItemCopy(character.Art3));
                            character.Art3 = null;
                        }
                        else
                        {
                            Drop(character.Art3);
                        }
                    }
                    break;
            }
        }
        else
        {
            if (UnequipItemSound != null && SFX) { SFX.PlaySFX(UnequipItemSound); }
            // eq keeps the unequipped item so its stats can be removed after the slot has been
            // cleared below.
            SO_ItemEquip eq = null;
            switch (selectedIndex)
            {
                case -1:
                    if (character.Ring)
                    {
                        eq = character.Ring;
                        if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                        {
                            character.inventory.Add(character.ItemCopy(character.Ring));
                            character.equiped.Remove((SO_ItemEquip)character.Ring);
                            character.Ring = null;
                        }
                        else
                        {
                            Drop(character.Ring);
                        }
                    }
                    break;
                case -2:
                    if (character.Head)
                    {
                        eq = character.Head;
                        if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                        {
                            character.inventory.Add(character.ItemCopy(character.Head));
                            character.equiped.Remove((SO_ItemEquip)character.Head);
                            character.Head = null;
                        }
                        else
                        {
                            Drop(character.Head);
                        }
                    }
                    break;
                case -3:
                    if (character.Amulet)
                    {
                        eq= character.Amulet;
                        if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                        {
                            character.inventory.Add(character.ItemCopy(character.Amulet));
                            character.equiped.Remove((SO_ItemEquip)character.Amulet);
                            character.Amulet = null;
                        }
                        else
                        {
                            Drop(character.Amulet);
                        }
                    }
                    break;
                case -4:
                    if (character.Shield)
                    {
                        eq = character.Shield;
                        // Room is invSize + inv_mod. A berserker returns the off-hand weapon when
                        // one is held, and the shield otherwise, and both off-hand fields are
                        // cleared.
                        if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                        {
                            if (character.charClass == CharacterClasses.BERSERKER)
                            {
                                if (character.ShieldWeapon)
                                {
                                    character.inventory.Add(character.ItemCopy(character.ShieldWeapon));
                                }
                                else
                                {
                                    character.inventory.Add(character.ItemCopy(character.Shield));
                                }
                                character.equiped.Remove((SO_ItemEquip)character.Shield);
                                character.ShieldWeapon = null;
                                character.Shield = null;
                            }
                            else
                            {
                                character.inventory.Add(character.ItemCopy(character.Shield));
                                character.equiped.Remove((SO_ItemEquip)character.Shield);
                                character.Shield = null;
                            }
                        }
                        else
                        {
                            Drop(character.Shield);
                        }
                    }
                    break;
                case -5:
                    if (character.Body)
                    {
                        eq = character.Body;
                        if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                        {
                            character.inventory.Add(character.ItemCopy(character.Body));
                            character.equiped.Remove((SO_ItemEquip)character.Body);
                            character.Body = null;
                        }
                        else
                        {
                            Drop(character.Body);
                        }
                    }
                    break;
                case -6:
                    if (character.Weapon)
                    {
                        eq = character.Weapon;
                        if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                        {
                            character.inventory.Add(character.ItemCopy(character.Weapon));
                            character.equiped.Remove((SO_ItemEquip)character.Weapon);
                            character.Weapon = null;
                        }
                        else
                        {
                            Drop(character.Weapon);
                        }
                    }
                    break;
            }
            if (eq != null)
            {
                character.UnequipItem(eq);
            }
            character.EquipItem(null);
        }
        // This refresh runs after every path. When an inventory slot is still selected, OnSlotDown
        // shows it again. Online, the new equipment is sent through the character's network
        // controller.
        character.EquipCheckDefaults();
        if (gameObject.activeInHierarchy)
        {
            DisplayInventory(character.inventory);
            UpdateStats();
            if (selectedIndex >= 0)
            {
                OnSlotDown(selectedIndex);
            }
        }
        if (BoltNetwork.IsConnected)
        {
            character.GetComponent<CharacterPhotonController>().ChangeEquip();
        }

        PlayerInputManager.Instance?.UpdateBuffsList();
    }

    /// <summary>
    /// Resolves selectedIndex to a target item (artifact slots are not mapped here), then collects
    /// every inventory item with the same Name that is not equipment or has Quality 0. Example:
    /// three plain potions named alike, with one selected, yield all three, including the selected
    /// one.
    /// </summary>
    List<SO_Item> GetItemsALL()
    {
        SO_Item target = null;
        if (selectedIndex >= 0)
        {
            if (character.inventory.Count > selectedIndex)
            {
                target = character.inventory[selectedIndex];
            }
        }
        else
        {
            switch (selectedIndex)
            {
                case -1:
                    target = character.Ring;
                    break;
                case -2:
                    target = character.Head;
                    break;
                case -3:
                    target = character.Amulet;
                    break;
                case -4:
                    target = character.Shield;
                    break;
                case -5:
                    target = character.Body;
                    break;
                case -6:
                    target = character.Weapon;
                    break;
            }
        }
        List<SO_Item> items = new List<SO_Item>();
        foreach (SO_Item item in character.inventory)
        {
            if (item.Name == target.Name)
            {
                if (!(item is SO_ItemEquip) || (item is SO_ItemEquip && (item as SO_ItemEquip).Quality == 0))
                {
                    items.Add(item);
                }
            }
        }
        return items;
    }

    /// <summary>
    /// Resolves selectedIndex to the item it names, covering all nine equipped slots. An inventory
    /// index past the end gives null.
    /// </summary>
    SO_Item GetItem()
    {
        SO_Item target = null;
        if (selectedIndex >= 0)
        {
            if (character.inventory.Count > selectedIndex)
            {
                target = character.inventory[selectedIndex];
            }
        }
        else
        {
            switch (selectedIndex)
            {
                case -1:
                    target = character.Ring;
                    break;
                case -2:
                    target = character.Head;
                    break;
                case -3:
                    target = character.Amulet;
                    break;
                case -4:
                    target = character.Shield;
                    break;
                case -5:
                    target = character.Body;
                    break;
                case -6:
                    target = character.Weapon;
                    break;
                case -7:
                    target = character.Art1;
                    break;
                case -8:
                    target = character.Art2;
                    break;
                case -9:
                    target = character.Art3;
                    break;
            }
        }

        return target;
    }

    /// <summary>
    /// Skips the prompt and destroys at once when the settings toggle for destroying without a
    /// warning is on. Otherwise the prompt shows the coin range: equipment uses Price/5 * 0.05 to *
    /// 0.3 and other items Price * 0.05 to * 0.3. Example: equipment at Price 500 gives 100, so 5
    /// to 30.
    /// </summary>
    public void DestroyWarningButton()
    {
        if (!butDestroy.interactable) { return; }
        destroyAll = false;
        if (SettingsManager.Instance.main_destrWithoutWarn.isOn)
        {
            DestroyWarningConfirm();
            return;
        }
        DestroyWarning.SetActive(true);
        SO_Item target = GetItem();
        if (target is SO_ItemEquip)
        {
            DestroyWarning.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy1") + " " + ((int)((target.Price / 5) * (0.05f))).ToString() + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy2") + " " + ((int)((target.Price / 5) * (0.3f))).ToString() + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_coins");
        }
        else
        {
            DestroyWarning.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy1") + " " + ((int)((target.Price) * (0.05f))).ToString() + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy2") + " " + ((int)((target.Price) * (0.3f))).ToString() + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_coins");
        }
    }

    /// <summary>
    /// Same prompt for every plain copy. The equipment-or-not rate is chosen from the first
    /// collected item and applied to all, and the sums are truncated only at the end.
    /// </summary>
    public void DestroyALL_WarningButton()
    {
        destroyAll = true;
        if (SettingsManager.Instance.main_destrWithoutWarn.isOn)
        {
            DestroyWarningConfirm();
            return;
        }

        DestroyWarning.SetActive(true);
        List<SO_Item> itemsALL = GetItemsALL();
        float countMin = 0;
        float countMax = 0;
        if (itemsALL[0] is SO_ItemEquip)
        {
            foreach (SO_Item item in itemsALL)
            {
                countMin += (item.Price / 5) * (0.05f);
                countMax += (item.Price / 5) * (0.3f);
            }
        }
        else
        {
            foreach (SO_Item item in itemsALL)
            {
                countMin += (item.Price) * (0.05f);
                countMax += (item.Price) * (0.3f);
            }
        }
        DestroyWarning.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy1ALL") + " " + ((int)countMin).ToString() + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy2ALL") + " " + ((int)countMax).ToString() + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_coins");
    }

    public void DestroyWarningConfirm()
    {
        if (!butDestroy.interactable) { return; }

        // Each copy's current index is looked up just before destroying it, because every removal
        // shifts the indices after it.
        if (destroyAll)
        {
            List<SO_Item> itemsALL = GetItemsALL();
            foreach (SO_Item v in itemsALL)
            {
                DestroyThis(v, character.inventory.IndexOf(v));
            }
        }
        else
        {
            SO_Item target = GetItem();
            DestroyThis(target, selectedIndex);
        }

        character.EquipCheckDefaults();
        DisplayInventory(character.inventory);
        if (SFX && SellSound) { SFX.PlaySFX(SellSound, SFX.transform.position); }
    }

    /// <summary>
    /// Pays a random truncated amount between 0.1 and 0.3 of the base: Price/5 for equipment, Price
    /// for other items. Example: equipment at Price 500 gives 100, so 10 to 30 coins. It then
    /// removes the item from the inventory index, or clears the equipped slot and removes its
    /// stats.
    /// </summary>
    void DestroyThis(SO_Item item, int index)
    {
        if (item is SO_ItemEquip)
        {
            GM.AddMoney((int)UnityEngine.Random.Range((item.Price / 5) * (0.1f), (item.Price / 5) * (0.3f)));
        }
        else
        {
            GM.AddMoney((int)UnityEngine.Random.Range((item.Price) * (0.1f), (item.Price) * (0.3f)));
        }

        if (index >= 0)
        {
            if (character.inventory.Count > index)
            {
                character.inventory.RemoveAt(index);
            }
        }
        else
        {
            switch (index)
            {
                case -1:
                    character.Ring = null;
                    break;
                case -2:
                    character.Head = null;
                    break;
                case -3:
                    character.Amulet = null;
                    break;
                case -4:
                    // Clearing a berserker's shield slot also clears the off-hand weapon kept
                    // there.
                    if (character.charClass == CharacterClasses.BERSERKER && character.Shield != null) { character.ShieldWeapon = null; }
                    character.Shield = null;
                    break;
                case -5:
                    character.Body = null;
                    break;
                case -6:
                    character.Weapon = null;
                    break;
                case -7:
                    character.Art1 = null;
                    break;
                case -8:
                    character.Art2 = null;
                    break;
                case -9:
                    character.Art3 = null;
                    break;
            }

            if (item is SO_ItemEquip) { character.UnequipItem((SO_ItemEquip)item); }
            else if (item is SO_ItemTrash && ((SO_ItemTrash)item).Artifact) { character.UnequipArtifact((SO_ItemTrash)item); }
        }
        UpdateStats();
        anim_Coins.SetTrigger("UP");
    }

    /// <summary>
    /// Redrawing is enough to cancel, because DisplayInventory hides the destroy warning.
    /// </summary>
    public void DestroyWarningCancel()
    {
        DisplayInventory(character.inventory);
    }
}
