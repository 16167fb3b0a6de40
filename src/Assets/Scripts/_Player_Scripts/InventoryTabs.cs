/*
 * Routes gamepad and Escape input for the inventory window and switches its tabs. Update runs
 * every frame except on the STATS tab. B and Y are timed while held, with short and long presses
 * doing different things and B_Long and Y_Long filling as progress bars. X and other actions call
 * InventoryManager item commands, and most branches return once they act, so one input does one
 * thing per frame. ChangeTab shows the chosen tab's screen and button, limits the window to the
 * first tab in sell or chest mode, and reports the tab to the network controller when connected.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Your.Namespace.Here.UniqueStringHereToAvoidNamespaceConflicts.Lists;
using SmartLocalization;
using UnityEngine.UI;

public class InventoryTabs : MonoBehaviour
{
    public enum Tabs { INVENTORY, STATS, QUESTS, BESTIARY}
 
    public Tabs currentTab;
    public Animator[] buttons;
    public GameObject[] inventoryScreens;
    public GameObject notReadyScreen;

    InventoryManager IM;
    SFXController SFX;
    public BasicListAdapterBestiary bestiaryOSA;

    [Header("Gamepad")]
    public GameObject QuestDescription;
    public Image B_Long;
    public Image Y_Long;

    GameManager GM;

    private float b_time;
    private float y_time;
    private bool b_press;
    private bool y_press;

    bool ar_right;
    bool ar_left;
    bool ar_up;

    void Awake()
    {
        IM = gameObject.GetComponent<InventoryManager>();
        // GM and SFX fall back to a scene search when their singleton instance is not set yet.
        GM = GameManager.Instance ?? FindObjectOfType<GameManager>();
        SFX = SFXController.Instance ?? FindObjectOfType<SFXController>();
    }

    private void Update()
    {
        if (currentTab != Tabs.STATS)
        {
            // Off the inventory tab, B just returns to it; on the inventory tab it starts a timed
            // hold.
            if (KeyBinding.GetButtonDown_B())
            {
                if(currentTab != Tabs.INVENTORY)
                {
                    ChangeTab((int)Tabs.INVENTORY);
                }
                else
                {
                    b_press = true;
                }

            }
            else if (KeyBinding.GetButtonUp_B())
            {
                // Release timing: under 0.2 s closes the inventory, and 0.5 s or more opens the
                // pause menu. Anything in between only resets the timer and the bar.
                if(currentTab == Tabs.INVENTORY)
                {
                    if (b_time < 0.2f)
                    {
                        GM.ShowInventory(false);
                    }
                    else if (b_time >= 0.5f)
                    {
                        GM.ShowPauseMenu(true);
                    }
                }
                
                b_press = false;
                B_Long.fillAmount = 0f;
                b_time = 0f;
            }



            if (KeyBinding.GetButtonDown_Y())
            {
                y_press = true;
            }
            else if (KeyBinding.GetButtonUp_Y())
            {
                // A quick tap of Y (under 0.15 s) destroys the selected item when the destroy
                // button is shown; destroyAll=false tells InventoryManager it is a single item.
                if(y_time < 0.15f && currentTab == Tabs.INVENTORY && IM.butDestroy.gameObject.activeInHierarchy)
                {
                    IM.destroyAll = false;
                    IM.DestroyWarningConfirm();
                }
                y_press = false;
                Y_Long.fillAmount = 0f;
                y_time = 0f;
            }


            if (currentTab == Tabs.INVENTORY)
            {
                // The hold only counts while B is held on a gamepad; returning there keeps the Y,
                // X and arrow handling below from running in the same frame.
                if (b_press)
                {
                    Debug.Log("b_press is " + KeyBinding.GetButton_B(true) + ", b_time: " + b_time);
                    if (KeyBinding.GetButton_B(true))
                    {
                        b_time += Time.unscaledDeltaTime;
                        if (b_time < 0.51f)
                        {
                            // fillAmount is twice the held time, so the bar is full at 0.5 s (0.25
                            // s gives 0.5); the 0.51 cap stops updates once the bar is full.
                            B_Long.fillAmount = b_time * 2;
                        }
                        return;

                    }
                    else if(KeyBinding.GetButtonUp_B(true))
                    {
                        // A gamepad B release seen here closes the inventory and, after a hold of
                        // 0.5 s or more, also opens the pause menu.
                        GM.ShowInventory(false);
                        if (b_time >= 0.5f)
                        {
                            GM.ShowPauseMenu(true);
                        }
                        b_press = false;
                        B_Long.fillAmount = 0f;
                        b_time = 0f;
                        return;
                    }
                }

                else if (y_press)
                {
                    if (KeyBinding.GetButton_Y())
                    {
                        y_time += Time.unscaledDeltaTime;
                        // After 0.5 s held, destroy-all is confirmed at once if its button is
                        // shown; the return skips the bar update.
                        if(y_time >= 0.5f)
                        {
                            if (IM.butDestroyAll.gameObject.activeInHierarchy)
                            {
                                IM.destroyAll = true;
                                IM.DestroyWarningConfirm();
                                return;
                            }
                        }
                        Y_Long.fillAmount = y_time * 2;
                        return;

                    }
                    else
                    {
                        // Once Y is no longer held, a release under 0.2 s destroys one item, and
                        // the hold state is cleared either way.
                        if (y_time < 0.2f && IM.butDestroy.gameObject.activeInHierarchy)
                        {
                            IM.destroyAll = false;
                            IM.DestroyWarningConfirm();
                        }
                        y_press = false;
                        Y_Long.fillAmount = 0f;
                        y_time = 0f;
                        return;
                    }
                }
                else if (KeyBinding.GetButtonUp_X())
                {
                    if (IM.butEquip.gameObject.activeInHierarchy)
                    {
                        IM.EquipThisItemButton();
                        return;
                    }
                    else if (IM.butUse.gameObject.activeInHierarchy)
                    {
                        IM.UseItem();
                        return;
                    }
                   
                }
                else
                {
                    // The numbers passed to GetButtonUp are indexes into
                    // KeyBinding.playerActions.Actions, and here they are read only from a
                    // gamepad.
                    if(KeyBinding.GetButtonUp(5, true) && IM.butDrop.gameObject.activeInHierarchy)
                    {
                        IM.DropItemButton();
                        return;
                    }

                    if(IM.usSlots[0].gameObject.activeInHierarchy)
                    {
                        
                        // Assigns the selected item to the current usable slot, saves that slot
                        // index in prefs and refreshes the details panel.
                        if (KeyBinding.GetButtonUp(4, true))
                        {
                            IM.SetUsableSlotButton(IM.curUsableIndex);
                            FileBasedPrefs.SetInt("curUsableIndex", IM.curUsableIndex);
                            IM.DisplayItemDetails(GM.Player_Mine(true).inventory[IM.selectedIndex]);
                            ar_up = true;
                            return;
                        }
                        else if (KeyBinding.GetButtonUp(2, true))
                        {
                            // Steps right through the usable slots, wrapping to 0 past the last
                            // slot or on a hidden one; with 3 slots all shown, index 2 becomes 0.
                            IM.curUsableIndex++;
                            if((IM.curUsableIndex > IM.usSlots.Length - 1) || !IM.usSlots[IM.curUsableIndex].gameObject.activeInHierarchy)
                            {
                                IM.curUsableIndex = 0;
                            }
                            IM.DisplayItemDetails(GM.Player_Mine(true).inventory[IM.selectedIndex]);
                            ar_right = true;
                            return;
                        }
                        else if (KeyBinding.GetButtonUp(3, true))
                        {
                            // Steps left; below 0 or on a hidden slot, the index wraps to the last
                            // entry of the player's usables array.
                            IM.curUsableIndex--;
                            if ((IM.curUsableIndex < 0) || !IM.usSlots[IM.curUsableIndex].gameObject.activeInHierarchy)
                            {
                                IM.curUsableIndex = GM.Player_Mine(true).usables.Length - 1;
                            }
                            IM.DisplayItemDetails(GM.Player_Mine(true).inventory[IM.selectedIndex]);
                            ar_left = true;
                            return;
                        }
                    }
                    else if(IM.butSell.gameObject.activeInHierarchy && KeyBinding.GetButtonUp(4, true))
                    {
                        IM.SellThisButton();
                        ar_up = true;
                        return;
                    }
                }


            }
            else if (currentTab == Tabs.QUESTS)
            {
                // On the quest tab, X follows the selected quest if the follow button is shown.
                if (KeyBinding.GetButtonUp_X())
                {
                    if (FindObjectOfType<QuestManagerUI>().FollowButton.activeInHierarchy)
                    {
                        QuestManagerUI.Instance.ButtonFollowThisQuest();
                    }

                }
            }
        }
    }

    public void ChangeTab(int index)
    {
        // State codes are sent only when the tab actually changes, and they do not follow the enum
        // values: STATS (enum 1) sends 3, QUESTS (enum 2) sends 2, INVENTORY sends 1 and BESTIARY
        // sends 4.
        if (currentTab != (Tabs)index)
        {
            if (BoltNetwork.IsConnected && GameManager.Instance.Player_Mine(true))
            {
                if (GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>())
                {
                    if (index == (int)Tabs.INVENTORY)
                    {
                        GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>().ChangeGameState(1);
                    }
                    else if (index == (int)Tabs.QUESTS)
                    {
                        GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>().ChangeGameState(2);
                    }
                    else if (index == (int)Tabs.STATS)
                    {
                        GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>().ChangeGameState(3);
                    }
                    else if (index == (int)Tabs.BESTIARY)
                    {
                        GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>().ChangeGameState(4);
                    }
                }
            }
        }
        // The tab is set and the screens are redrawn even when index equals the current tab, so
        // calling this again refreshes the layout.
        currentTab = (Tabs)index;

        // buttons and inventoryScreens are indexed together, so inventoryScreens needs at least as
        // many entries as buttons.
        for (int i = 0; i < buttons.Length; i++)
        {
            // In sell or chest mode only tab 0 and its screen stay visible, whatever index was
            // asked for, though currentTab still takes the requested value.
            if (IM.sell || IM.chest)
            {
                buttons[i].SetBool("active", (i == 0));
                buttons[i].gameObject.SetActive(i == 0);
                inventoryScreens[i].SetActive(i == 0);
            }
            else
            {
                buttons[i].SetBool("active", (i == index));
                inventoryScreens[i].SetActive(i == index);
                buttons[i].gameObject.SetActive(true);
            }
        }
        if(currentTab == Tabs.BESTIARY)
        {
            // The bestiary list is refreshed only after its adapter has initialized.
            if (bestiaryOSA.IsInitialized)
            {
                bestiaryOSA.UpdateLocationsList();
            }
        }

        if (SFX)
        {
            SFX.PlaySFX(IM.InvCloseSound, SFX.transform.position);
        }
        // Switching to the first tab resets the inventory size rect to its local origin.
        if(index==0)
        {
            IM.invSizeRect.localPosition = Vector2.zero;
        }
    }


}
