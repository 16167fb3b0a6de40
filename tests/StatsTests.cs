// The stats sheet, skill upgrades, pet upgrades and the companion HUD, mercenaries, the class choice after the tutorial.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StatsTests
{
    /// <summary>
    /// The prefs are written after the data folder is reset and before the scene loads. Ten frames
    /// let the player spawn.
    /// </summary>
    static Character Start(string scene, System.Action prefs)
    {
        World.Start(scene, d => prefs());
        World.Frames(10);
        return GameManager.Instance.Player_Mine(true);
    }

    static void Click(string name)
    {
        Assert.True(UnityEngine.EventSystems.UIClick.Click(World.Find(name)), name);
        World.Frames(1);
    }

    static string Text(string name)
    {
        return World.Find(name).GetComponent<Text>().text;
    }

    /// <summary>
    /// One frame down and one frame up, so the key reads as pressed once.
    /// </summary>
    static void Key(KeyCode key)
    {
        Input.PressKey(key);
        World.Frames(1);
        Input.ReleaseKey(key);
        World.Frames(1);
    }

    static void OpenSheet()
    {
        Key(KeyCode.Tab);
        Click("InvTab_Stats");
    }

    [Fact]
    public void StatsSheetAppliesAttributesAndRevertsWithoutApply()
    {
        Character pl = Start("_shop", () => FileBasedPrefs.SetInt("curPoints0", 8));
        // A copy, so setting Armor does not touch the shared asset.
        SO_ItemBody plate = Object.Instantiate(ItemAssets.Body);
        plate.Armor = 500;
        pl.AddItem(plate, null, false);
        Key(KeyCode.Tab);
        // The added item is last, so its slot is Count - 1.
        Click("InvSlot_" + (pl.inventory.Count - 1));
        Click("InvEquipButton");
        Click("InvTab_Stats");
        Assert.Equal("8", Text("Stats_PointsValue"));
        Assert.Equal("1", Text("Stats_lvlValue"));
        Assert.Equal("4.0 / 4.0", Text("Stats_damageValue"));
        Assert.Equal("500 / 90.0%", Text("Stats_defenceValue"));
        // Two endurance upgrades take 3 points in all: 8 to 5.
        Click("StatsEndUpgrade");
        Click("StatsEndUpgrade");
        Assert.Equal("5", Text("Stats_PointsValue"));
        Click("StatsApply");
        Assert.Equal(2, FileBasedPrefs.GetInt("WARRIOR_endurance"));
        Assert.Equal(5, FileBasedPrefs.GetInt("curPoints0"));
        Assert.Equal(3, FileBasedPrefs.GetInt("realLvl_0"));

        // An upgrade without Apply changes only the live character. Closing the sheet puts the
        // saved 2 back.
        Click("StatsEndUpgrade");
        Assert.Equal(3, pl._attEndurance);
        Key(KeyCode.Tab);
        Assert.False(World.Find("InvScreen_Stats"));
        Assert.Equal(2, pl._attEndurance);
        Assert.Equal(5, pl.lvl);
    }

    [Fact]
    public void ShopSkillUpgradeSpendsPointsAndSaves()
    {
        Character pl = Start("_shop", () => { FileBasedPrefs.SetInt("curPoints0", 2); FileBasedPrefs.SetInt("bld_war", 1); });
        OpenSheet();
        Assert.Equal("<color=#A9E800>2</color>", World.Find("StatsSkill1").transform.Find("Price").GetComponent<Text>().text);
        Click("SkillUpgrade1");
        Assert.Equal(0, pl.lvl);
        Assert.Equal("0", Text("Stats_PointsValue"));
        Click("StatsApply");
        Assert.Equal(2, FileBasedPrefs.GetInt("skill_spdAtck"));
    }

    [Theory]
    [InlineData(3, 10)] // a level-3 skill needs a building above level 3
    [InlineData(1, 1)]  // 2 points needed
    public void SkillUpgradeDisabledWhenBuildingOrPointsFallShort(int skillLvl, int points)
    {
        Start("_shop", () => { FileBasedPrefs.SetInt("curPoints0", points); FileBasedPrefs.SetInt("bld_war", 1); FileBasedPrefs.SetInt("skill_spdAtck", skillLvl); });
        OpenSheet();
        Assert.False(World.Find("SkillUpgrade1").GetComponent<Button>().interactable);
    }

    [Fact]
    public void PetHpUpgradeSpendsPointsAndCompanionHudListsPet()
    {
        World.Start("characters", d => { FileBasedPrefs.SetString("pet0", "dog0"); FileBasedPrefs.SetInt("curPoints0", 5); FileBasedPrefs.SetInt("bld_animals", 1); FileBasedPrefs.SetInt("bld_war", 1); });
        World.Frames(10);
        // One pet hp upgrade costs one point (5 to 4) and shows as +7%.
        Click("PetUpgrade0");
        Assert.Equal(1, FileBasedPrefs.GetInt("dog0_hp"));
        Assert.Equal(4, FileBasedPrefs.GetInt("curPoints0"));
        Assert.Equal("+7%", Text("PetPercent0"));

        // The new scene reads the saved dog0_hp, and one upgrade shows as level 2.
        World.Start("_shop", d => { FileBasedPrefs.SetString("pet0", "dog0"); FileBasedPrefs.SetInt("dog0_hp", 1); });
        World.Frames(10);
        PetUI_stats row = World.Find("CompanionsList").GetComponentInChildren<PetUI_stats>();
        Assert.Equal("dog", row.creature.creatureID);
        Assert.Equal("2", row.lvl.text);
    }

    // a mob of the floors one step beyond the creature, away from the player, so that the two face each other
    public static Mob RatBeyond(Character pl, Component creature)
    {
        // If the creature stands on the player, the direction is zero, so right is used to keep
        // the rat off the creature.
        Vector3 away = (creature.transform.position - pl.transform.position).normalized;
        return CombatTests.Rat(creature.transform.position + (away == Vector3.zero ? Vector3.right : away) * 0.8f);
    }

    [Fact]
    public void PetDogFollowsThePlayerAndTradesBitesWithRat()
    {
        // Input 3 is the PC controls (see WiringTests.ControlTipsFollowTheInputType).
        Character pl = Start("_shop", () => { PlayerPrefs.SetInt("input", 3); FileBasedPrefs.SetString("pet0", "dog0"); });
        Mob dog = System.Array.Find(Object.FindObjectsOfType<Mob>(), m => m.creatureID == "dog");
        // Walk away for 90 frames, then wait 90 so the dog can catch up.
        Input.PressKey(KeyCode.S);
        World.Frames(90);
        Input.ReleaseKey(KeyCode.S);
        World.Frames(90);
        Assert.InRange((dog.transform.position - pl.transform.position).magnitude, 0.3f, 1.5f);
        Mob rat = RatBeyond(pl, dog);
        // At most 300 frames, stopping once both have lost health.
        for (int i = 0; i < 30 && (rat.HP_cur == rat.HP_max || dog.HP_cur == dog.HP_max); i++)
            World.Frames(10);
        Assert.True(rat.HP_cur < rat.HP_max, "the dog bites the rat");
        Assert.True(dog.HP_cur < dog.HP_max, "the rat bites the dog");
    }

    [Theory]
    [InlineData(0, false, 5)] // no water dungeon opened yet: it leaves and counts the miss
    [InlineData(1, true, 0)]  // missed 4 times before floor 5: it stays
    public void MercenaryAppearsByItsRule(int waterDung, bool stays, int misses)
    {
        // A count of 4 misses goes in before load. Leaving raises it to 5, and staying resets it
        // to 0.
        Start("_shop", () => { FileBasedPrefs.SetInt("waterDung", waterDung); FileBasedPrefs.SetInt("mercenary_mercenary", 4); });
        Assert.Equal(stays, (bool)World.Find("Mercenary"));
        Assert.Equal(misses, FileBasedPrefs.GetInt("mercenary_mercenary"));
    }

    [Fact]
    public void HiringMercenaryMakesItAPet()
    {
        Character pl = Start("_shop", () => { FileBasedPrefs.SetInt("waterDung", 1); FileBasedPrefs.SetInt("mercenary_mercenary", 4); FileBasedPrefs.SetInt("money", 1000); });
        GameObject merc = World.Find("Mercenary");
        // Half a unit below the mercenary, close enough for E to reach it.
        pl.transform.position = merc.transform.position + Vector3.down * 0.5f;
        World.Frames(5);
        Key(KeyCode.E);
        Assert.Equal("250", Text("HiringPrice"));
        Click("HireButton");
        Assert.True(((PlayerController)pl.ctrl).HasPet("mercenary"));
        Assert.Equal(Layers.Pets, merc.layer);
        // The price of 250 is taken from 1000.
        Assert.Equal(750, FileBasedPrefs.GetInt("money"));
        Assert.False(World.Find("HiringScreen"));
    }

    [Fact]
    public void ClassChoiceAfterTutorialSpawnsWizardKeepingProgress()
    {
        Character pl = Start("_tutorial_light", () => { });
        pl.AddItem(ItemAssets.Potion, null, false);
        pl.lvl = 3;
        pl.xp_cur = 7f;
        int items = pl.inventory.Count;
        GameManager.Instance.BossArena = true; // the stairs come after the level's boss fight (KillBossStart): no random detour
        pl.transform.position = World.Find("Stairs").transform.position;
        World.Frames(5);
        Key(KeyCode.E);
        Click("ClassChoice_1");
        World.Frames(2);
        Character wizard = GameManager.Instance.Player_Mine(true);
        Assert.Equal(CharacterClasses.WIZARD, wizard.charClass);
        Assert.Equal(items, wizard.inventory.Count);
        Assert.Equal(3, wizard.lvl);
        Assert.Equal(7f, wizard.xp_cur);
        Assert.Equal(2, FileBasedPrefs.GetInt("curChar"));
        Assert.Equal(1, FileBasedPrefs.GetInt("tutorialComplete"));
        // 600 frames for the fade and the load of the next floor.
        World.Frames(600);
        Assert.Equal("floor_catacombs", World.Scene);
        Assert.Equal(CharacterClasses.WIZARD, GameManager.Instance.Player_Mine(true).charClass);
    }
}
