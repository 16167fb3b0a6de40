/*
 * Runs the chest storage screen, whose unlocked slot count is saved under the "chestSlots" key
 * with a default of 5. Initialize fills each unlocked slot from that slot's saved item and shows
 * the rest as locked. Clicking a filled slot moves its item to the player. Clicking an empty slot
 * remembers its index and opens the inventory picker, and PutInTheChest_Item later stores the
 * chosen item there. Buying a slot goes through ShowBuySlotWarning and then BuySlot_Gold or
 * BuySlot_Gems, which charge the player, raise "chestSlots" and call Initialize again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestContainer : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable, so it points at whichever chest screen was enabled last.
    /// </summary>
    public static ChestContainer Instance;

    /// <summary>
    /// A slot costs the base price plus the number of slots already bought times the step. With 7
    /// unlocked slots, gold is 5000 + 2*5000 = 15000 and gems are 75 + 2*25 = 125.
    /// </summary>
    private const int DefaultSlotsCount = 5;
    private const int DefaultSlotGoldPrice = 5000;
    private const int DefaultSlotGemsPrice = 75;
    private const int DefaultSlotIncreaseGemsPrice = 25;

    public GameObject UI; //ui
    public ChestItemSlot[] slots;
    public GameObject warningGO;
    public Button BtnSlot_Gold;
    public Button BtnSlot_Gems;
    public Text PriceSlot_Gold;
    public Text PriceSlot_Gems;
    public GameObject defaultSelected;

    /// <summary>
    /// Kept by Initialize so a purchase can rebuild the slots; if it is unset, buying does not
    /// refresh them.
    /// </summary>
    private Character tempCharacter;

    /// <summary>
    /// Set when an empty slot is clicked and read by PutInTheChest_Item, so both refer to the same
    /// slot.
    /// </summary>
    private int selectedIndex;

    private void OnEnable()
    {
        Instance = this;        
    }

    // Update is called once per frame
    public void Update()
    {
        // Keys are handled only while the chest UI is showing and the inventory is closed, so the
        // inventory gets the input while it is open.
        if (UI && GameManager.Instance && UI.activeInHierarchy && !GameManager.Instance.Inventory.gameObject.activeInHierarchy)
        {
            if (KeyBinding.GetButtonDown_B() || KeyBinding.GetButton(KeyBinding.KEY.I))
            {
                // The close keys hide the buy dialog first if it is open; otherwise they close the
                // whole chest screen.
                if (warningGO.activeInHierarchy)
                    warningGO.GetComponent<PRUI_Controller>().Hide();
                else
                    GetComponent<PRUI_Controller>().Hide();
            }
            else
            if (warningGO.activeInHierarchy)
            {
                // X and Y buy only while the dialog is open, and only if ShowBuySlotWarning found
                // the price affordable.
                if (KeyBinding.GetButtonUp_X() && BtnSlot_Gold.interactable)
                    BuySlot_Gold();
                else
                if (KeyBinding.GetButtonUp_Y() && BtnSlot_Gems.interactable)
                    BuySlot_Gems();
            }
        }
    }

    public void Initialize(Character character)
    {
        int chestSlots = FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount);

        tempCharacter = character;
        
        for (int i = 0; i < slots.Length; i++)
        {
            // For example, with 5 unlocked of 8 slots, slots 0 to 4 load their items, slot 5 is
            // locked with true as the next one to buy, and slots 6 and 7 are locked with false.
            if (i < chestSlots)
                slots[i].Initialize(slots[i].LoadItem(i), i);
            else
                slots[i].InitializeLocked(i == chestSlots);
        }       

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(defaultSelected);

        warningGO.SetActive(false);
    }

    public void BtnSlot_PutItem(int index)
    {
        // Clicks are ignored while the buy dialog is open.
        if (!warningGO.activeInHierarchy)
            if (slots[index].GetItem() != null)
            {
                var item = slots[index].GetItem();

                // A stack is moved one unit at a time: the item's count is set to 1 and the same
                // item is added once per original unit. A count of 3 gives three additions.
                if (item is SO_ItemUsable && ((SO_ItemUsable)item).count > 1)
                {
                    int count = ((SO_ItemUsable)item).count;
                    ((SO_ItemUsable)item).count = 1;

                    for (int i = 0; i < count; i++)
                    {
                        // If the inventory fills partway through, each remaining unit is dropped
                        // and the chest screen is hidden, but the loop keeps running.
                        if (GameManager.Instance.Inventory.IsInventoryFull())
                        {
                            GameManager.Instance.Inventory.Drop(item);
                            GetComponent<PRUI_Controller>().Hide();
                        }
                        else
                            GameManager.Instance.Player_Mine().AddItem(item);
                    }

                }
                else
                {
                    if (GameManager.Instance.Inventory.IsInventoryFull())
                    {
                        GameManager.Instance.Inventory.Drop(item);
                        GetComponent<PRUI_Controller>().Hide();
                    }
                    else
                        GameManager.Instance.Player_Mine().AddItem(item);
                }

                // The slot is shown empty after the transfer, whether the item went to the
                // inventory or was dropped.
                slots[index].Initialize(null, index);
            }
            else
            {
                selectedIndex = index;
                // The picker is expected to call PutInTheChest_Item, which uses the selectedIndex
                // stored just above.
                GameManager.Instance.DisplayChestInventory();
            }
    }

    public void PutInTheChest_Item(SO_Item item)
    {
        // The item is saved under the remembered slot index before the slot is redrawn.
        slots[selectedIndex].SaveItem(item, selectedIndex);
        slots[selectedIndex].Initialize(item, -1);
    }

    public void ShowBuySlotWarning()
    {
        warningGO.SetActive(true);

        Debug.Log("Price: " + (DefaultSlotGoldPrice + (FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) - DefaultSlotsCount) * DefaultSlotGoldPrice));

        // Every price is worked out from the current "chestSlots" value, so the price shown here
        // matches what BuySlot_Gold and BuySlot_Gems will charge.
        PriceSlot_Gold.text = string.Format("{0:0,0}", DefaultSlotGoldPrice + (FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) - DefaultSlotsCount) * DefaultSlotGoldPrice);
        PriceSlot_Gems.text = string.Format("{0:0,0}", DefaultSlotGemsPrice + (FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) - DefaultSlotsCount) * DefaultSlotIncreaseGemsPrice);
        Debug.Log("money: " + GameManager.Instance.curMoney + ", price: " + (DefaultSlotGoldPrice + (FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) - DefaultSlotsCount) * DefaultSlotGoldPrice));

        // The gold check counts curMoney plus moneyMod, while the gems check reads the saved
        // "gems" value.
        BtnSlot_Gold.interactable = GameManager.Instance.curMoney + GameManager.Instance.moneyMod >=  DefaultSlotGoldPrice + (FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) - DefaultSlotsCount) * DefaultSlotGoldPrice;
        // An affordable price uses the first slot's colour, so there must be at least one slot; a
        // price the player cannot afford is shown in red.
        PriceSlot_Gold.color = BtnSlot_Gold.interactable ? slots[0].ColorGet : Color.red;
        BtnSlot_Gems.interactable = FileBasedPrefs.GetInt("gems", 0) >= DefaultSlotGemsPrice + (FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) - DefaultSlotsCount) * DefaultSlotIncreaseGemsPrice;
        PriceSlot_Gems.color = BtnSlot_Gems.interactable ? slots[0].ColorGet : Color.red;
    }

    public void BuySlot_Gems()
    {
        // The charge is taken before "chestSlots" goes up, so it uses the same price that was
        // shown.
        GameManager.Instance.AddCrystall(-(DefaultSlotGemsPrice + (FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) - DefaultSlotsCount) * DefaultSlotIncreaseGemsPrice));
        FileBasedPrefs.SetInt("chestSlots", FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) + 1);

        // Rebuilding shows the newly unlocked slot and hides the dialog through Initialize as
        // well.
        if (tempCharacter)
            Initialize(tempCharacter);
        
        warningGO.GetComponent<PRUI_Controller>().Hide();
    }

    public void BuySlot_Gold()
    {
        Debug.Log("Result: " + -(DefaultSlotGoldPrice + (FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) - DefaultSlotsCount) * DefaultSlotGoldPrice));
        GameManager.Instance.AddMoney(-(DefaultSlotGoldPrice + (FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) - DefaultSlotsCount) * DefaultSlotGoldPrice));
        FileBasedPrefs.SetInt("chestSlots", FileBasedPrefs.GetInt("chestSlots", DefaultSlotsCount) + 1);

        if (tempCharacter)
            Initialize(tempCharacter);

        warningGO.GetComponent<PRUI_Controller>().Hide();
    }

    private void OnDisable()
    {
        // Clears the UI selection so no chest button stays selected after the screen closes.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }
}
