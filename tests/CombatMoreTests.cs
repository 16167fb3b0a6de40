// Combat beyond the melee basics: consumables and effects, rewards and death, mobs, bosses, barrels, traps, terrain and doors.
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatMoreTests
{
    static Character Floor(string scene = "_ambush", int pockets = 0, int bought = 0)
    {
        World.Start(scene, d =>
        {
            PlayerPrefs.SetInt("input", 3);
            FileBasedPrefs.SetInt("bld_pockets", pockets);
            if (bought > 0) // bought in the hub shop: the count is one more
            {
                // Two bought are stored as 3.
                FileBasedPrefs.SetInt("potion_hp", bought + 1);
                FileBasedPrefs.SetInt("elixir_str", bought + 1);
            }
        });
        World.Frames(10);
        Random.InitState(0); // loot and mob moves are rolled: a fixed roll
        return GameManager.Instance.Player_Mine(true);
    }

    static void Hold(KeyCode key, int frames = 1)
    {
        Input.PressKey(key);
        World.Frames(frames);
        Input.ReleaseKey(key);
        World.Frames(1);
    }

    static T Put<T>(GameObject prefab, Vector3 at) where T : Component
    {
        return Object.Instantiate(prefab, at, Quaternion.identity).GetComponent<T>();
    }

    [Fact]
    public void PotionHealsCountDropsElixirIconCountsDownAndSameTypeReplaces()
    {
        Character p = Floor(pockets: 2, bought: 2);
        // HP is set to 1 so the full heal shows. Fifteen frames let the heal finish.
        p.HP_cur = 1;
        Hold(KeyCode.Alpha1, 15);
        Assert.Equal(p.HP_max, p.HP_cur);
        Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == "+30.0");
        // One of the two potions is used.
        Assert.Equal(1, p.usables[0].count);

        Hold(KeyCode.Alpha2);
        EffectIcon icon = GameManager.Instance.PIM.buffsParent.GetComponentInChildren<EffectIcon>();
        Assert.Equal("StrengthElixirBuff", icon.icon.sprite.name);
        // 120 frames at 60 per second is 2 s, so the 10 s elixir's icon shows about 8.
        World.Frames(120);
        Assert.InRange(float.Parse(icon.CD.text), 7.5f, 8.5f);

        Hold(KeyCode.Alpha2);
        // 3 stored minus the two drunk leaves 1, which with the one-more offset means none left.
        Assert.Equal(1, FileBasedPrefs.GetInt("elixir_str"));
        Assert.Single(p.buffsList, e => e is Buff b && b.buffType == BuffTypes.damageMod);
        // The second elixir of the same type restarts the timer at about 10 s instead of adding a
        // second buff.
        Assert.InRange(p.buffsList.OfType<Buff>().First(b => b.buffType == BuffTypes.damageMod).timeReal, 9.5f, 10f);
    }

    [Fact]
    public void SpikesOfTheFloorHitForFifteenPercentPlusBase()
    {
        GameObject spikes = World.Floor("floor_catacombs", 2, "TrapSpikes(Clone)");
        Character p = GameManager.Instance.Player_Mine(true);
        foreach (Mob mob in Object.FindObjectsOfType<Mob>()) // only the spikes hit
            mob.gameObject.SetActive(false);
        float hp = p.HP_cur;
        p.transform.position = spikes.transform.position;
        World.Frames(3);
        // 15% of max HP plus 5: with HP_max 100 that is 20.
        Assert.Equal(hp - (p.HP_max * 0.15f + 5f), p.HP_cur, 1);
    }

    [Fact]
    public void WaterOfTheWaterFloorSlowsAndLockedDoorOfTheMinibossRoomStaysShut()
    {
        Door door = World.Floor("floor_waterDung", 15, "Door(Clone)").GetComponent<Door>();
        Character p = GameManager.Instance.Player_Mine(true);
        UnityEngine.Tilemaps.Tilemap top = GameObject.Find("FloorTop").GetComponent<UnityEngine.Tilemaps.Tilemap>();
        Vector3Int water = top.cellBounds.allPositionsWithin.First(c => top.HasTile(c) && top.GetTile(c).name == "water");
        p.transform.position = top.GetCellCenterWorld(water);
        World.Frames(3);
        Assert.Equal(0.5f, p.ctrl.speed_modFloor);
        // The lock is set by hand, standing in for the miniboss room's key.
        door.needKey = true;
        p.transform.position = door.transform.position;
        World.Frames(2);
        Hold(KeyCode.E);
        Assert.True(door.Closed.activeSelf);
    }

    static Mob Rat(Character p, float dx = 0.6f, Mob.MobUppers upper = Mob.MobUppers.normal)
    {
        Mob mob = Put<Mob>(Floors.Mobs[0], p.transform.position + new Vector3(dx, 0));
        mob.lvl = 4;
        mob.upper = upper;
        mob.Init();
        GameManager.Instance.AddMob(mob.GetComponent<AIController>());
        return mob;
    }

    [Fact]
    public void MobDeathGivesXpAndLootXpMarkLevelsUpPlayerDeathReloads()
    {
        Character p = Floor();
        Mob rat = Rat(p, 2f);
        int lvl = p.lvl;
        float xp = p.xp_cur;
        // The player is passed as the damage source so the kill's XP goes to him.
        rat.SetDamage(1000f, 1f, false, p.ctrl);
        World.Frames(60);
        Assert.True(p.xp_cur > xp, "xp");
        Assert.NotEmpty(Object.FindObjectsOfType<ItemDrop>());
        // Five past xp_max makes sure exactly one level is crossed.
        p.AddXP((int)p.xp_max + 5);
        World.Frames(40);
        Assert.Equal(lvl + 1, p.lvl);
        World.Frames(15);
        string up = SmartLocalization.LanguageManager.Instance.GetTextValue("LEVEL_UP");
        Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == up);

        // The loop hits until he dies, at most 20 times.
        for (int i = 0; i < 20 && p.alive; i++)
        {
            p.SetDamage(1000f);
            World.Frames(5);
        }
        Assert.True(GameManager.Instance.DeathScreen.activeSelf);
        // 300 frames, 5 s, covers the death screen and the reload of the same floor.
        World.Frames(300);
        Assert.Equal("_ambush", World.Scene);
        Assert.True(GameManager.Instance.Player_Mine(true).alive);
    }

    [Fact]
    public void BarrelHitToZeroDropsLoot()
    {
        Character p = Floor();
        Container barrel = Put<Container>(Floors.Barrel, p.transform.position + Vector3.right * 0.6f);
        // The swings are aimed at the barrel by the mouse, as there is no mob to lock.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(barrel.transform.position));
        World.Frames(2);
        // A destroyed barrel compares equal to null in Unity, so the loop ends once it breaks.
        for (int i = 0; i < 10 && barrel; i++)
            Hold(KeyCode.Mouse0, 20);
        Assert.True(barrel == null, "broken");
        Assert.NotEmpty(Object.FindObjectsOfType<ItemDrop>());
    }

    [Fact]
    public void NecromancersSkeletonStrikesRat()
    {
        World.Start("_ambush", d => { PlayerPrefs.SetInt("input", 3); FileBasedPrefs.SetInt("curChar", 5); });
        World.Frames(10);
        Character p = GameManager.Instance.Player_Mine(true);
        // 20 stamina is enough for one summon, which needs 16.
        p.ST_cur = 20;
        Hold(KeyCode.Mouse2, 2);
        World.Frames(2);
        // The only mob of the player's faction is the summon.
        Mob skeleton = Object.FindObjectsOfType<Mob>().Single(m => m.faction == p.faction);
        Mob rat = StatsTests.RatBeyond(p, skeleton);
        for (int i = 0; i < 30 && rat.HP_cur == rat.HP_max; i++)
            World.Frames(10);
        Assert.True(rat.HP_cur < rat.HP_max);
    }

    [Theory]
    [InlineData(0, "skeleton")]
    [InlineData(1, "skeletonArcher")]
    [InlineData(2, "zombie")]
    public void NecromancerSummonsPetOfHisSpecialThatFollows(int special, string id)
    {
        World.Start("_ambush", d =>
        {
            PlayerPrefs.SetInt("input", 3);
            FileBasedPrefs.SetInt("curChar", 5);
            FileBasedPrefs.SetInt("curSkill5_spc", special);
        });
        World.Frames(10);
        Character p = GameManager.Instance.Player_Mine(true);
        p.ST_cur = 20;
        Hold(KeyCode.Mouse2, 2);
        World.Frames(2);
        Transform pet = Assert.Single(Object.FindObjectsOfType<Mob>(), m => m.faction == p.faction).transform;
        Assert.Equal(id, pet.GetComponent<Mob>().creatureID);
        // 20 minus a summon's price of about 13 to 14.5.
        Assert.InRange(p.ST_cur, 5.5f, 7f);
        Assert.Empty(Host.Exceptions); // the summon's blood
        // The player walks right for a second, then waits 2 s so the pet can catch up to within
        // 1.5 units.
        Input.PressKey(KeyCode.D);
        World.Frames(60);
        Input.ReleaseKey(KeyCode.D);
        World.Frames(120);
        Assert.InRange((pet.position - p.transform.position).magnitude, 0f, 1.5f);

        // 10 is under the 16 a summon needs.
        p.ST_cur = 10;
        Hold(KeyCode.Mouse2, 2);
        World.Frames(2);
        Assert.True(p.ST_cur >= 10f, "no summon under 16 stamina");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MobSeesWalksToAndHitsPlayerUnlessHidden_PoisonUpperPoisons(bool hidden)
    {
        World.Start("_ambush", d =>
        {
            PlayerPrefs.SetInt("input", 3);
            FileBasedPrefs.SetInt("curChar", 1);
        });
        World.Frames(10);
        Character p = GameManager.Instance.Player_Mine(true);
        if (hidden)
            Hold(KeyCode.Mouse2, 2);
        Assert.Equal(hidden, p.ctrl.stealth);
        Mob rat = Rat(p, 3f, Mob.MobUppers.poison_1);
        World.Frames(240);
        // Hidden, the rat stays away; seen, it walks from 3 units to within 2.5 and bites.
        Assert.Equal(hidden, (rat.transform.position - p.transform.position).magnitude > 2.5f);
        Assert.Equal(hidden, p.HP_cur == p.HP_max);
        Assert.Equal(hidden, p.PoisonCur == 0f && !p.HasDebuffDamage);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SpikesDamageCappedAtFiftyAndSpareTheirOwner()
    {
        TrapSpikesTrigger spikes = World.Floor("floor_catacombs", 2, "TrapSpikes(Clone)").GetComponent<TrapSpikesTrigger>();
        Character p = GameManager.Instance.Player_Mine(true);
        Mob rat = Rat(p, 3f);
        World.Frames(2);
        rat.HP_max = 1000f;
        rat.HP_cur = rat.HP_max;
        rat.transform.position = spikes.transform.position;
        World.Frames(3);
        // 15% of 1000 plus 5 would be 155, but the hit is capped at 50.
        Assert.Equal(rat.HP_max - 50f, rat.HP_cur, 1);
        rat.gameObject.SetActive(false);
        // With the player as the spikes' owner, they must spare him.
        spikes.ParentDamageSource = p.ctrl;
        p.transform.position = spikes.transform.position;
        World.Frames(3);
        Assert.Equal(p.HP_max, p.HP_cur);
    }

    [Fact]
    public void PoisonBloodPoisonsOnceAndDoesNotStack()
    {
        Character p = Floor();
        BloodManager.Instance.SpawnBlood(BloodManager.BloodType.poison, p.transform.position, 0f); // as the Slime leaves it
        // The loop waits up to 600 frames for the poison to take.
        for (int i = 0; i < 600 && !p.HasDebuffDamage; i++)
            World.Frames(1);
        Assert.True(p.HasDebuffDamage, "poisoned");
        // Another second on the blood must not add a second Poison debuff.
        World.Frames(60);
        Assert.Single(p.buffsList, e => e is Debuff d && d.debuffType == DebuffTypes.Poison);
        Assert.Equal(0f, p.PoisonCur);
    }
}
