// The hub shop (ItemsShopManager) of the scene `characters`, through play's builders and clicks.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Every name in clicks must hit, and they are separated by single spaces. The buildings and
    /// the potion are opened before the scene loads, so all shop tabs are present.
    /// </summary>
    static void Start(int gems, string clicks)
    {
        World.Start("characters", d =>
        {
            foreach (string key in new[] { "bld_war", "bld_blacksmith", "bld_animals", "potion_hp" })
                FileBasedPrefs.SetInt(key, 1);
            FileBasedPrefs.SetInt("gems", gems);
        });
        World.Frames(2);
        foreach (string name in clicks.Split(' '))
            Assert.True(Commands.Click(name), name);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData("ShopTab_Usables ShopSlot0 BuyButton(Clone)~0 BuyWarningYes", "potion_hp", 2, 96)]
    [InlineData("ShopTab_Equipment Equip_Head BuyButton(Clone)~0 BuyWarningYes", "helmet_01", 150, 85)]
    [InlineData("ShopTab_Usables ShopSlot0 BuyButton(Clone)~1 BuyWarningYes", "curPoints0", 1, 70)]
    [InlineData("ShopTab_Pets ButtonPetsList BuyButton(Clone)~0 ButtonHirePet", "dog0", 1, 99)]
    [InlineData("ShopTab_Crystals ButtonGemsToGold BuyGoldWarningYes", "money", 15000, 0)]
    public void Bought(string clicks, string key, int value, int gems)
    {
        // Every case starts with 100 gems, so the last column is what is left, e.g. 100 - 4 = 96
        // for the potion.
        Start(100, clicks);
        Assert.Equal(value, FileBasedPrefs.GetInt(key, 0));
        Assert.Equal(gems, FileBasedPrefs.GetInt("gems", 0));
        Assert.Equal(gems.ToString(), World.Find("GemsText").GetComponent<Text>().text);
    }

    [Theory]
    [InlineData("ShopTab_Usables ShopSlot0", "BuyButton(Clone)~0")]
    [InlineData("ShopTab_Equipment Equip_Head", "BuyButton(Clone)~0")]
    [InlineData("ShopTab_Crystals", "ButtonGemsToGold")]
    public void TooFewGemsDisabled(string clicks, string buy)
    {
        // With 3 gems the buy click still lands, but it must open no warning and spend nothing.
        Start(3, clicks + " " + buy);
        Assert.False(World.Find(buy).GetComponent<Button>().interactable);
        Assert.Null(World.Find("BuyWarning"));
        Assert.Null(World.Find("BuyGoldWarning"));
        Assert.Equal(3, FileBasedPrefs.GetInt("gems", 0));
    }
}
