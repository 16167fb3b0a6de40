// Wiring across scenes: the treasury's greeting, the _shop trader and home chest, the inventory's bestiary tab, control tips, the dungeon-only detours.
using UnityEngine;
using Xunit;

public class WiringTests
{
    static void Click(string name)
    {
        Assert.True(Commands.Click(name), name);
    }

    /// <summary>
    /// Steps one frame at a time, up to 400 frames, then fails if the scene never came.
    /// </summary>
    static void Until(string scene)
    {
        for (int i = 0; i < 400 && World.Scene != scene; i++)
            World.Frames(1);
        Assert.Equal(scene, World.Scene);
    }

    // walks the player onto the usable object and uses it
    static void Use(string name)
    {
        GameManager.Instance.Player_Mine(true).transform.position = World.Find(name).transform.position;
        World.Frames(3);
        Click("UseButton");
    }

    [Fact]
    public void TreasuryGreetsWithTheDungeonsName()
    {
        World.Start("_treasury3", d => FileBasedPrefs.SetString("loc", "floor_catacombs"));
        World.Frames(90);
        Assert.Equal("Catacombs: \nTreasury", GameManager.Instance.MessageText.text);
    }

    [Fact]
    public void ShopTraderSellsAndHomeChestOpens()
    {
        World.Start("_shop", d => PlayerPrefs.SetInt("input", 3));
        World.Frames(5);
        Use("TradeSpot");
        Assert.True(GameManager.Instance.Inventory.sell);
        Assert.NotNull(World.Find("Inventory"));
        GameManager.Instance.ShowInventory(false);
        Use("HomeChest");
        Assert.NotNull(World.Find("ChestScreen"));
        Assert.Equal("PUT IN", World.Find("ChestSlotButton_0").GetComponentInChildren<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void InventoryBestiaryTabListsTheCreatures()
    {
        World.Start("floor_catacombs");
        World.Frames(5);
        GameManager.Instance.ShowInventory(true);
        Click("InvTab_Bestiary");
        World.Frames(2);
        Assert.NotNull(World.Find("BestiaryList"));
        Assert.Null(World.Find("InvBag"));
        Assert.True(GameManager.Instance.Inventory.GetComponent<InventoryTabs>().bestiaryOSA.itemsDictionary.ContainsKey("rat"));
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(3, "TipPC_Attack", "TipPad_Attack")]
    [InlineData(2, "TipPad_Attack", "TipPC_Attack")]
    public void ControlTipsFollowTheInputType(int input, string shown, string hidden)
    {
        World.Start("floor_catacombs", d => PlayerPrefs.SetInt("input", input));
        World.Frames(2);
        Assert.NotNull(World.Find(shown));
        Assert.Null(World.Find(hidden));
    }

    [Theory]
    [InlineData("floor_catacombs", "_shop")]
    [InlineData("floor_catacombsBoss", "floor_catacombs")]
    [InlineData("world", "floor_catacombs")]
    public void RandomDetoursHappenOnlyInADungeon(string from, string loaded)
    {
        World.Start(from);
        World.Frames(5);
        // Finds the first seed whose first Random.value is below 0.05, then reseeds so the load
        // draws that same value. That value makes a detour happen where one is allowed, as the
        // floor_catacombs case shows.
        int seed = 0;
        do Random.InitState(++seed); while (Random.value >= 0.05f);
        Random.InitState(seed);
        Fading.LoadScene("floor_catacombs");
        Until("_loadingScreen");
        // sceneName holds what the loading screen goes to, while loc keeps the target floor.
        Assert.Equal(loaded, FileBasedPrefs.GetString("sceneName", ""));
        Assert.Equal("floor_catacombs", FileBasedPrefs.GetString("loc", ""));
        Until(loaded);
        World.Frames(5);
        Assert.Empty(Host.Exceptions);
    }
}
