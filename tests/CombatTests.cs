// Combat on a floor: moving, running, rolling, attacks, mob death and rewards.
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    static void Hold(KeyCode key, int frames)
    {
        Input.PressKey(key);
        World.Frames(frames);
        Input.ReleaseKey(key);
        World.Frames(1);
    }

    // a floor played on a PC (PP input 3)
    public static Character Floor(string scene = "floor_catacombs")
    {
        World.Start(scene, d => PlayerPrefs.SetInt("input", 3));
        World.Frames(10);
        return GameManager.Instance.Player_Mine(true);
    }

    [Fact]
    public void HoldingDMovesRightRunDrainsStaminaRollCostsFour()
    {
        Character p = Floor();
        float x = p.transform.position.x;
        Hold(KeyCode.D, 20);
        // Twenty frames of D move the player more than 0.3 units.
        Assert.True(p.transform.position.x > x + 0.3f, "moved right");

        float st = p.ST_cur;
        Input.PressKey(KeyCode.LeftShift);
        Input.PressKey(KeyCode.D);
        World.Frames(30);
        Input.ReleaseKey(KeyCode.D);
        Input.ReleaseKey(KeyCode.LeftShift);
        Assert.True(p.ST_cur < st, "running drains stamina");

        // Stamina is refilled so the roll's cost of 4 is measured from full, within half a point.
        p.ST_cur = p.ST_max;
        Commands.Hold("A", true);
        World.Frames(1);
        Commands.Key("Space", 1);
        Commands.Hold("A", false);
        Assert.InRange(p.ST_cur, p.ST_max - 4.5f, p.ST_max - 3.5f);
        World.Frames(10);
        // The ten frames reach past 0.125 s, when the roll's clouds appear.
        Assert.Empty(Host.Exceptions); // the roll's clouds, 0.125 s in
    }

    // a rat of the floors one step right of the player, counted by the GameManager
    static Mob Rat(Character p, float dx = 0.6f)
    {
        // One step is 0.6 units.
        return Rat(p.transform.position + new Vector3(dx, 0));
    }

    public static Mob Rat(Vector3 at)
    {
        GameObject go = Object.Instantiate(Floors.Mobs[0], at, Quaternion.identity);
        Mob mob = go.GetComponent<Mob>();
        // The level is set before Init so the stats follow it.
        mob.lvl = 4;
        mob.Init();
        GameManager.Instance.AddMob(go.GetComponent<AIController>());
        return mob;
    }

    [Fact]
    public void WarriorHitsLockedMobUntilItDiesForXp()
    {
        Character p = Floor("_ambush");
        Mob rat = Rat(p);
        World.Frames(2);
        Hold(KeyCode.F, 1);
        Assert.Equal(rat, p.ctrl.playerTarget);
        float hp = rat.HP_cur, xp = p.xp_cur;
        Hold(KeyCode.Mouse0, 20);
        Assert.True(rat.HP_cur < hp, "hit lowers HP");
        // Up to 20 more swings until the rat dies.
        for (int i = 0; i < 20 && rat.alive; i++)
            Hold(KeyCode.Mouse0, 20);
        Assert.False(rat.alive);
        Assert.True(p.xp_cur > xp, "XP for the kill");
    }

    [Fact]
    public void LockedTargetDropsBeyondAboutFourUnits()
    {
        Character p = Floor("_ambush");
        Mob rat = Rat(p);
        World.Frames(2);
        Hold(KeyCode.F, 1);
        Assert.True(p.ctrl.lockTarget);
        // 4 units keeps the lock and 4.5 drops it, so the limit lies between.
        rat.transform.position = p.transform.position + new Vector3(4f, 0);
        World.Frames(2);
        Assert.True(p.ctrl.lockTarget);
        rat.transform.position = p.transform.position + new Vector3(4.5f, 0);
        World.Frames(2);
        Assert.False(p.ctrl.lockTarget);
    }

    [Fact]
    public void StrengthAttackWithoutStaminaShowsNoMp()
    {
        Character p = Floor("_ambush");
        // With no stamina the strength attack is refused, and the message shown is the ui_noMP
        // text.
        p.ST_cur = 0;
        Hold(KeyCode.Mouse1, 1);
        string noMp = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_noMP");
        Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == noMp);
    }
}
