// Combat beyond the melee basics: consumables and effects, rewards and death, mobs, bosses, barrels, traps, terrain and doors (jobs G4-G11).
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatMoreTests
{
    static Character Floor(string scene = "_ambush", int pockets = 0)
    {
        World.Start(scene, d =>
        {
            PlayerPrefs.SetInt("input", 3);
            FileBasedPrefs.SetInt("bld_pockets", pockets);
        });
        World.Frames(10);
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
        Character p = Floor(pockets: 2);
        p.AddItem(ItemAssets.Potion, null, false);
        p.AddItem(ItemAssets.Potion, null, false);
        p.AddItem(Combat.Elixir, null, false);
        p.HP_cur = 1;
        Hold(KeyCode.Alpha1, 15);
        Assert.Equal(p.HP_max, p.HP_cur);
        Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == "+30.0");
        Assert.Equal(1, p.usables[0].count);

        Hold(KeyCode.Alpha2);
        EffectIcon icon = GameManager.Instance.PIM.buffsParent.GetComponentInChildren<EffectIcon>();
        Assert.Equal("StrengthElixirBuff", icon.icon.sprite.name);
        World.Frames(120);
        Assert.InRange(float.Parse(icon.CD.text), 7.5f, 8.5f);

        p.AddEffect(Combat.Elixir.effect);
        World.Frames(2);
        Assert.Single(p.buffsList, e => e is Buff b && b.buffType == BuffTypes.damageMod);
        Assert.InRange(p.buffsList.OfType<Buff>().First(b => b.buffType == BuffTypes.damageMod).timeReal, 9.5f, 10f);
    }

    [Fact]
    public void SpikesHitForFifteenPercentPlusBase()
    {
        Character p = Floor();
        float hp = p.HP_cur;
        Put<TrapSpikesTrigger>(Combat.Spikes, p.transform.position);
        World.Frames(3);
        Assert.Equal(hp - (p.HP_max * 0.15f + 5f), p.HP_cur, 1);
    }

    [Fact]
    public void WaterSlowsAndLockedDoorStaysShut()
    {
        Character p = Floor();
        Put<Transform>(Combat.Water, p.transform.position);
        World.Frames(3);
        Assert.Equal(0.5f, p.ctrl.speed_modFloor);
        Door door = Put<Door>(Combat.Door, p.transform.position + Vector3.up * 2);
        door.needKey = true;
        World.Frames(2);
        Hold(KeyCode.E);
        Assert.True(door.Closed.activeSelf);
    }

    static Mob Rat(Character p, float dx = 0.6f)
    {
        Mob mob = Put<Mob>(Floors.Mobs[0], p.transform.position + new Vector3(dx, 0));
        mob.lvl = 4;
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
        rat.SetDamage(1000f, 1f, false, p.ctrl);
        World.Frames(60);
        Assert.True(p.xp_cur > xp, "xp");
        Assert.NotEmpty(Object.FindObjectsOfType<ItemDrop>());
        p.AddXP((int)p.xp_max + 5);
        World.Frames(40);
        Assert.Equal(lvl + 1, p.lvl);
        World.Frames(15);
        string up = SmartLocalization.LanguageManager.Instance.GetTextValue("LEVEL_UP");
        Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == up);

        p.SetDamage(1000f);
        World.Frames(5);
        System.Console.WriteLine("DBG alive=" + p.alive + " hp=" + p.HP_cur + " imm=" + p.Immortal + " state=" + GameManager.Instance.screenState + " ex=" + string.Join("|", Host.Exceptions.Select(e => e.ToString().Substring(0, 600))));
        Assert.True(GameManager.Instance.DeathScreen.activeSelf);
        World.Frames(300);
        Assert.Equal("_ambush", World.Scene);
        Assert.True(GameManager.Instance.Player_Mine(true).alive);
    }

    [Fact]
    public void BarrelHitToZeroDropsLoot()
    {
        Character p = Floor();
        Container barrel = Put<Container>(Floors.Barrel, p.transform.position + Vector3.right * 0.6f);
        World.Frames(2);
        for (int i = 0; i < 10 && barrel; i++)
            Hold(KeyCode.Mouse0, 20);
        Assert.True(barrel == null, "broken");
        Assert.NotEmpty(Object.FindObjectsOfType<ItemDrop>());
    }
}
