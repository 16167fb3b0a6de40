// Drops, rarity and recipe rolls, the inventory, the home chest and the trader, through play's scenes and assets.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ItemsTests
{
    /// <summary>
    /// A settings object is made, inactive, when the scene has none, and a quest list is hooked to
    /// the quest manager before the first frames.
    /// </summary>
    static Character Start(System.Action<string> prefs = null)
    {
        World.Start("_shop", prefs);
        if (!SettingsManager.Instance)
            MenuKit.Settings(GameManager.Instance.transform).gameObject.SetActive(false);
        WorldKit.QuestList(GameManager.Instance.QM);
        World.Frames(10);
        return GameManager.Instance.Player_Mine(true);
    }

    static ItemDrop Drop(SO_Item item, Vector3 at)
    {
        ItemDrop drop = item.CreateDrop(at, false).GetComponent<ItemDrop>();
        GameManager.Instance.CreateLoot(new List<GameObject> { drop.gameObject }, at);
        return drop;
    }

    /// <summary>
    /// Thirty frames let the drop land and rest before the player steps onto it.
    /// </summary>
    static void WalkOnto(Character pl, ItemDrop drop)
    {
        World.Frames(30);
        pl.transform.position = drop.transform.position;
        World.Frames(10);
    }

    /// <summary>
    /// The name is the assert message, so a missing button shows which one. One frame lets the
    /// click take effect.
    /// </summary>
    static void Click(string name)
    {
        Assert.True(UnityEngine.EventSystems.UIClick.Click(World.Find(name)), name);
        World.Frames(1);
    }

    [Fact]
    public void GoldDropAddsMoneyAndFullInventoryLeavesItem()
    {
        Character pl = Start();
        ItemDrop gold = Object.Instantiate(ItemAssets.GoldDrop).GetComponent<ItemDrop>();
        GameManager.Instance.CreateLoot(new List<GameObject> { gold.gameObject }, pl.transform.position + Vector3.right * 2);
        WalkOnto(pl, gold);
        // One coin drop is worth 10.
        Assert.Equal(10, FileBasedPrefs.GetInt("money", 0));
        Assert.False(gold.gameObject.activeSelf);
        Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == "+10");
        GameManager.Instance.CreateLoot(new List<GameObject> { Object.Instantiate(ItemAssets.GoldDrop) }, pl.transform.position);
        World.Frames(60); // a coin that lands within reach is taken once it rests
        Assert.Equal(20, FileBasedPrefs.GetInt("money", 0));

        // The inventory is filled to its base size with bones, so the sword must stay on the
        // ground.
        for (int i = 0; i < (int)pl.invSize; i++)
            pl.AddItem(ItemAssets.Bones, null, false);
        ItemDrop sword = Drop(ItemAssets.Sword, pl.transform.position + Vector3.right * 2);
        WalkOnto(pl, sword);
        Assert.True(sword.gameObject.activeInHierarchy);
        Assert.Equal((int)pl.invSize, pl.inventory.Count);
    }

    [Fact]
    public void NewEquipmentDropRollsQualityAsCoded()
    {
        Character pl = Start();
        bool uncommon = false;
        for (int i = 0; i < 150; i++)
        {
            SO_ItemWeapon w = (SO_ItemWeapon)Drop(ItemAssets.Sword, pl.transform.position + Vector3.up * 3).item;
            Assert.Contains(w.Quality, new[] { Qualities.COMMON1, Qualities.UNCOMMON2, Qualities.RARE3 });
            if (w.Quality == Qualities.UNCOMMON2)
            {
                uncommon = true;
                // An uncommon sword costs 250 * 3 / 2 + 80 = 455, against 250 for a common one.
                Assert.Equal(250 * 3 / 2 + 80, w.PriceNormal);
                Assert.Equal(3.8f, w._damageMin);
                Assert.Single(w.effects);
            }
            else if (w.Quality == Qualities.COMMON1)
                Assert.Equal(250, w.PriceNormal);
        }
        Assert.True(uncommon);
        // Rolled drops leave the sword asset's own price at 250.
        Assert.Equal(250, ItemAssets.Sword.PriceNormal);
    }

    [Fact]
    public void MobsDropItemsOfTheirListsWithRolledQuality()
    {
        Character pl = Start();
        SO_ItemEquip found = null;
        for (int i = 0; i < 200 && found == null; i++)
        {
            Mob mob = Object.Instantiate(Floors.Mobs[0], pl.transform.position + Vector3.up * 3, Quaternion.identity).GetComponent<Mob>();
            mob.lvl = 25; // loot worth 25: the sword and the cap can drop
            World.Frames(1);
            mob.SetDamage(1e6f);
            World.Frames(3);
            foreach (ItemDrop d in Object.FindObjectsOfType<ItemDrop>())
                if (d.item is SO_ItemEquip && !d.recipe)
                    found = (SO_ItemEquip)d.item;
        }
        Assert.NotNull(found);
        // The dropped item is not the asset itself.
        Assert.NotSame(ItemAssets.Sword, found);
        Assert.Contains(found.Quality, new[] { Qualities.COMMON1, Qualities.UNCOMMON2, Qualities.RARE3 });
    }

    [Fact]
    public void ElixirOfTheMobsLootFoundAsRecipeGoesOnSale()
    {
        // Both recipe tests set lastRecipeTime to -1000 before the start. With it, a recipe turns
        // up within 200 drops.
        Character pl = Start(d => FileBasedPrefs.SetFloat("lastRecipeTime", -1000f));
        SO_Item elixir = Floors.Mobs[0].GetComponent<Mob>().dropItems.Find(i => i.Name == "elixir_str");
        ItemDrop found = null;
        for (int i = 0; i < 200 && found == null; i++)
        {
            ItemDrop d = Drop(elixir, pl.transform.position + Vector3.up * 3);
            if (d.recipe)
                found = d;
        }
        WalkOnto(pl, found);
        Assert.Equal(1, FileBasedPrefs.GetInt("elixir_str", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("NewUsable", 0));
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(0, false)]
    public void RecipeNeedsTheBlacksmith(int blacksmith, bool recipe)
    {
        Character pl = Start(d => { FileBasedPrefs.SetInt("bld_blacksmith", blacksmith); FileBasedPrefs.SetFloat("lastRecipeTime", -1000f); });
        ItemDrop found = null;
        for (int i = 0; i < 200 && found == null; i++)
        {
            ItemDrop d = Drop(ItemAssets.Sword, pl.transform.position + Vector3.up * 3);
            if (d.recipe)
                found = d;
        }
        // Without the blacksmith no recipe turns up in 200 drops.
        Assert.Equal(recipe, found != null);
        if (found == null)
            return;
        WalkOnto(pl, found);
        Assert.Equal(1, FileBasedPrefs.GetInt("sword_01", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("NewWeapon0", 0));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void UniqueDropVanishesIfThePlayerHasIt(bool has)
    {
        Character pl = Start();
        if (has)
            pl.AddItem(ItemAssets.OldKey, null, false);
        GameObject key = Object.Instantiate(Resources.Load<GameObject>("_DropOldKey"), pl.transform.position + Vector3.up * 3, Quaternion.identity);
        World.Frames(2);
        // A unique drop the player already holds is destroyed within two frames.
        Assert.Equal(has, key == null);
    }

    [Fact]
    public void InventoryInspectEquipUnequipUseDropDestroyAndTabs()
    {
        Character pl = Start(d => FileBasedPrefs.SetInt("bld_pockets", 2));
        pl.AddItem(ItemAssets.Sword, null, false);
        pl.AddItem(ItemAssets.Longsword, null, false);
        pl.AddItem(ItemAssets.Potion, null, false);
        pl.AddItem(ItemAssets.Potion, null, false);
        GameManager.Instance.ShowInventory(true);
        World.Frames(1);

        Click("InvSlot_0");
        Assert.EndsWith("3-5", World.Find("InvDetStats1").GetComponent<UnityEngine.UI.Text>().text);
        Click("InvEquipButton");
        Assert.Equal("sword_01", pl.Weapon.Name);
        Click("InvSlot_0");
        Assert.Contains("<color=Green>(+3.0)</color>", World.Find("InvDetStats1").GetComponent<UnityEngine.UI.Text>().text);

        Click("InvEquip_Weapon");
        Click("InvEquipButton");
        Assert.Null(pl.Weapon);
        Assert.Equal(3, pl.inventory.Count);

        Click("InvSlot_1");
        Click("InvUseButton");
        // The two potions share one slot, so the use leaves a count of 1. Dropping then removes
        // the whole stack.
        Assert.Equal(1, ((SO_ItemUsable)pl.inventory[1]).count);
        Click("InvDropButton");
        Assert.Equal(2, pl.inventory.Count);
        Assert.NotNull(GameObject.Find("potion_hp_drop"));

        int money = FileBasedPrefs.GetInt("money", 0);
        Click("InvSlot_0");
        Click("InvDestroyButton");
        Assert.Equal(money, FileBasedPrefs.GetInt("money", 0));
        string warn = World.Find("InvDestroyWarning").GetComponentInChildren<UnityEngine.UI.Text>().text;
        Assert.True(warn.StartsWith("Destroy the item for 5 ") && warn.EndsWith(" 30 coins"), warn);
        Click("InvDestroyConfirm");
        int got = FileBasedPrefs.GetInt("money", 0) - money;
        Assert.Single(pl.inventory);
        // The reward ranges from 500 / 5 / 10 = 10 to 500 / 5 * 3 / 10 = 30 coins, matching the
        // warning's 5 to 30.
        Assert.InRange(got, 500 / 5 / 10, 500 / 5 * 3 / 10);

        Click("InvSlot_0");
        Click("InvEquipButton");
        // The inventory is filled to its full size with the pockets bonus. Unequipping then has no
        // slot, and the sword drops to the ground.
        while (pl.inventory.Count < (int)pl.invSize + pl.inv_mod)
            pl.AddItem(ItemAssets.Bones, null, false);
        Click("InvEquip_Weapon");
        Click("InvEquipButton");
        Assert.Null(pl.Weapon);
        Assert.Equal("sword_01", GameObject.Find("sword_01_drop").GetComponent<ItemDrop>().item.Name);

        GameManager.Instance.ChangeInputType((int)GameManager.InputTypes.GAMEPAD);
        Click("InvSlot_4");
        // At four slots a row, slot 4 starts the second row. With 20 slots that is five rows and a
        // bar of 1 - 1/5 = 0.8, checked to three places.
        Assert.Equal(1 - 1f / (((int)pl.invSize + pl.inv_mod) / 4), GameManager.Instance.Inventory.VerticalBar.value, 3);

        Click("InvTab_Stats");
        Assert.NotNull(World.Find("InvScreen_Stats"));
        Assert.Null(World.Find("InvScreen_Inventory"));

        Commands.Key("Tab", 1);
        World.Frames(1);
        Assert.Equal("", World.Find("UsableSlot0").transform.Find("Count").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void HomeChestPutTakeAndBuySlot()
    {
        Character pl = Start(d => FileBasedPrefs.SetInt("money", 5000));
        pl.transform.position = World.Find("HomeChest").transform.position;
        pl.AddItem(ItemAssets.Helmet, null, false);
        ((SO_ItemEquip)pl.inventory[0]).ChangeQuality(Qualities.UNCOMMON2);
        World.Frames(5);
        Click("UseButton");
        Click("ChestSlotButton_0");
        Click("InvSlot_0");
        Click("InvSellButton");
        // The chest slot keeps the item's path, kind, quality and effect as one string. Taking it
        // back empties the string.
        Assert.Equal("Items/helmet_01:e:1:ItemEffects/ef_stone:", FileBasedPrefs.GetString("chest0"));
        Assert.Empty(pl.inventory);

        Click("ChestSlotButton_0");
        SO_ItemHead cap = (SO_ItemHead)pl.inventory[0];
        Assert.Equal(Qualities.UNCOMMON2, cap.Quality);
        Assert.Equal(ItemAssets.Helmet.allEffects, cap.effects);
        Assert.Equal("", FileBasedPrefs.GetString("chest0"));

        Click("ChestSlotButton_5");
        Click("ChestBuyGold");
        // Slots start at 5. The sixth costs the whole 5000 gold.
        Assert.Equal(6, FileBasedPrefs.GetInt("chestSlots", 5));
        Assert.Equal(0, FileBasedPrefs.GetInt("money", 0));
        GameManager.Instance.ShowInventory(true);
        World.Frames(1);
        Click("InvSlot_0");
        Assert.Equal("Quality: Uncommon", World.Find("InvDetStats3").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Theory]
    [InlineData(2, false)]
    [InlineData(3, true)]
    public void TraderBuysEquipmentFromLevelThree(int trader, bool sells)
    {
        Character pl = Start(d => FileBasedPrefs.SetInt("bld_trader", trader));
        pl.AddItem(ItemAssets.Longsword, null, false);
        GameManager.Instance.DisplaySell();
        World.Frames(1);
        Click("InvSlot_0");
        UnityEngine.UI.Button sell = World.Find("InvSellButton").GetComponent<UnityEngine.UI.Button>();
        Assert.Equal(sells, sell.interactable);
        if (!sells)
        {
            Assert.Contains("Traveling Merchant must be level 3", sell.GetComponentInChildren<UnityEngine.UI.Text>().text);
            return;
        }
        Click("InvSellButton");
        // The trader pays a tenth of the item's price.
        Assert.Equal(ItemAssets.Longsword.Price / 10, FileBasedPrefs.GetInt("money", 0));
        Assert.Empty(pl.inventory);
    }
}
