// Builder methods for the item UIs the scenes hold: the home chest screen and its chest object, the trader of the _shop room.
using UnityEngine;
using UnityEngine.UI;

public static class ItemsKit
{
    /// <summary>The home chest screen (ChestContainer, inactive until used), handed to the GameManager; slots 0..chestSlots-1 open, the next one for sale.</summary>
    public static ChestContainer Chest(GameManager gm, Transform parent, int slotsCount = 10)
    {
        GameObject go = Panel("ChestScreen", parent);
        ChestContainer chest = go.AddComponent<ChestContainer>();
        chest.UI = go;
        chest.slots = new ChestItemSlot[slotsCount];
        for (int i = 0; i < slotsCount; i++)
        {
            ChestItemSlot slot = Make.Go<ChestItemSlot>("ChestSlot_" + i, go.transform);
            slot.ItemIcon = Make.Image("Icon", slot.transform);
            slot.CountBG = Make.Image("CountBg", slot.transform);
            Make.Text("Count", slot.CountBG.transform);
            slot.GetItemButton = Make.Button("ChestSlotButton_" + i, slot.transform, slot.Btn_PutOrGetItem, "PUT IN");
            slot.effectsList = new Image[4];
            for (int e = 0; e < 4; e++)
                slot.effectsList[e] = Make.Image("Effect" + e, slot.transform);
            slot.LockSprite = Make.Sprite("lock");
            slot.ColorGet = new Color(0.9f, 0.8f, 0.5f);
            slot.ColorEmpty = new Color(0.5f, 0.5f, 0.5f);
            chest.slots[i] = slot;
        }
        chest.defaultSelected = chest.slots[0].GetItemButton.gameObject;
        chest.warningGO = Panel("ChestBuyWarning", go.transform);
        chest.BtnSlot_Gold = Make.Button("ChestBuyGold", chest.warningGO.transform, chest.BuySlot_Gold);
        chest.PriceSlot_Gold = Make.Text("Price", chest.BtnSlot_Gold.transform);
        chest.BtnSlot_Gems = Make.Button("ChestBuyGems", chest.warningGO.transform, chest.BuySlot_Gems);
        chest.PriceSlot_Gems = Make.Text("Price", chest.BtnSlot_Gems.transform);
        Make.Button("ChestBuyClose", chest.warningGO.transform, () => chest.warningGO.GetComponent<PRUI_Controller>().Hide(), "X");
        Make.Button("ChestClose", go.transform, () => go.GetComponent<PRUI_Controller>().Hide(), "X");
        go.SetActive(false);
        gm.Chest = chest;
        return chest;
    }

    /// <summary>The chest in the room: a usable object (UO_Chest) the player walks up to and uses.</summary>
    public static UO_Chest ChestObject(Vector2 position, Transform parent = null)
    {
        return UsableKit.Usable<UO_Chest>("HomeChest", position, parent, uo =>
        {
            uo.GetComponent<CircleCollider2D>().radius = 0.6f;
            uo.Title_EN = "Chest";
            uo.Title_RU = "Сундук";
        });
    }

    /// <summary>The side room _shop: the home chest with its screen, and the trader, an NPC whose use spot (UO_Shop) opens the sell screen.</summary>
    public static void Shop(GameManager gm)
    {
        Chest(gm, gm.transform.Find("Canvas"));
        ChestObject(new Vector2(-3, 3));
        GameObject trader = Make.Go("Trader", null, false);
        trader.transform.position = new Vector2(3, 3);
        Make.Go<SpriteRenderer>("Hero_trader", trader.transform);
        trader.AddComponent<Rigidbody2D>().gravityScale = 0f;
        trader.AddComponent<CircleCollider2D>().radius = 0.2f;
        trader.AddComponent<Animator>();
        NPC npc = Kit.Serialized(trader.AddComponent<NPC>());
        npc.creatureID = "trader";
        npc.faction = c.Factions.Human;
        npc.SetBaseStats(30f, 10f);
        Kit.Serialized(trader.AddComponent<AIController>());
        GameObject spot = Make.Go("TradeSpot", trader.transform);
        spot.AddComponent<UsableObject>();
        CircleCollider2D trigger = spot.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        trigger.radius = 1f;
        UO_Shop uo = spot.AddComponent<UO_Shop>();
        uo.Title_EN = "Trade";
        uo.Title_RU = "Торговать";
        trader.SetActive(true);
    }

    // a window that closes as its animation does: the "OnDisable" trigger plays Hide, whose end turns it off (DisableOnExit)
    static GameObject Panel(string name, Transform parent)
    {
        GameObject go = Make.Go(name, parent, false);
        Animator anim = go.AddComponent<Animator>();
        anim.runtimeAnimatorController = new RuntimeAnimatorController { name = "PRUI" };
        anim.MapTrigger("OnDisable", "Hide");
        anim.SetStateLength("Hide", 0.2f);
        anim.AddStateBehaviour("Hide", ScriptableObject.CreateInstance<DisableOnExit>());
        go.AddComponent<PRUI_Controller>();
        return go;
    }
}
