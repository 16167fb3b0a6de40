// Bosses of the first half: the Ghost, Paladin and Slime of the boss floors and the Butcher of his arena: fight, phases, death and reward.
using System.Linq;
using UnityEngine;
using Xunit;

public class BossTestsA
{
    /// <summary>
    /// World.Start runs the scene setup before InitState, so only the boss moves rolled in later
    /// frames follow this seed. Ten frames let the scene's start-up run before the boss is looked
    /// up. The first boss of type T found is returned.
    /// </summary>
    static T Arena<T>(string scene) where T : BossAI
    {
        World.Start(scene, d => PlayerPrefs.SetInt("input", 3));
        Random.InitState(0); // the bosses' moves are rolled: a fixed roll
        World.Frames(10);
        return Object.FindObjectOfType<T>();
    }

    static BossAI Arena(string scene)
    {
        return Arena<BossAI>(scene);
    }

    // the player walks right towards the boss until the fight starts
    static void Approach(BossAI boss)
    {
        Input.PressKey(KeyCode.D);
        for (int i = 0; i < 240 && !boss.FightStarted; i++)
            World.Frames(1);
        Input.ReleaseKey(KeyCode.D);
    }

    /// <summary>
    /// Sets the HP directly rather than dealing damage, so no hit or death handling runs. Example:
    /// part 0.35 with HP_max 1000 leaves HP_cur 350.
    /// </summary>
    static void Hp(BossAI boss, float part)
    {
        boss.mob.HP_cur = boss.mob.HP_max * part;
    }

    [Theory]
    [InlineData("floor_catacombsBoss", false)]
    [InlineData("floor_prisonBoss", true)]
    [InlineData("floor_waterDungBoss", false)]
    [InlineData("_miniBoss_BUTCHER", true)]
    public void FightStartsWithTheBossBarThenDeathGivesXpHidesTheBarAndOpensTheStairs(string scene, bool walk)
    {
        BossAI boss = Arena(scene);
        Character p = GameManager.Instance.Player_Mine(true);
        Assert.False(boss.FightStarted);
        Assert.Null(World.Find("BossPanel"));
        // The prison and Butcher arenas need the player to walk in; the other bosses start the
        // fight by themselves within the 150 frames.
        if (walk)
            Approach(boss);
        World.Frames(150);
        Assert.True(boss.FightStarted, "fight started");
        Assert.NotNull(World.Find("BossPanel"));
        Assert.NotEqual("", World.Find("BossName").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(p.transform, boss._target);
        // A stretch of real fighting; any handler that threw during it shows up in
        // Host.Exceptions.
        World.Frames(300);
        Assert.Empty(Host.Exceptions);
        Assert.Null(GameObject.Find("Stairs"));
        float xp = p.xp_cur;
        // Ten times the remaining HP makes the hit lethal without depending on the exact damage
        // rules.
        boss.mob.SetDamage(boss.mob.HP_cur * 10f, 1f, false, p.ctrl);
        World.Frames(30);
        Assert.False(boss.mob.alive);
        Assert.True(p.xp_cur > xp, "xp");
        Assert.Null(World.Find("BossPanel"));
        Assert.True(GameManager.Instance.floorWasCleared);
        Assert.NotNull(GameObject.Find("Stairs"));
        if (boss.bossLvlKey != null) // the next fight's level (GhostBoss, SlimeBoss, PaladinBoss)
            Assert.Equal(1, FileBasedPrefs.GetInt(boss.bossLvlKey));
    }

    [Fact]
    public void GhostCallsEightOrbsUnderFortyPercent()
    {
        BossAI_Ghost ghost = Arena<BossAI_Ghost>("floor_catacombsBoss");
        // The fight has to be running before UseSkill. At full HP a skill calls 4 orbs; 0.35 is
        // under the 40% line and doubles that to 8.
        World.Frames(150);
        ghost.UseSkill();
        World.Frames(1);
        Assert.Equal(4, ghost.circleParent.childCount);
        Hp(ghost, 0.35f);
        ghost.UseSkill();
        World.Frames(1);
        Assert.Equal(8, ghost.circleParent.childCount);
    }

    [Fact]
    public void SlimeWakesSpawnersUnderSixtyPercentAndChangesPhase()
    {
        BossAI_Slime slime = Arena<BossAI_Slime>("floor_waterDungBoss");
        World.Frames(150);
        Assert.False(slime.spawnersActive);
        Hp(slime, 0.5f);
        // Waits up to 600 frames for the phase to leave BEGIN; the asserts below fail if it never
        // does.
        for (int i = 0; i < 600 && slime.BossPhase == BossAI_Slime.BOSS_SLIME_PHASES.BEGIN; i++)
            World.Frames(1);
        Assert.True(slime.spawnersActive, "spawners awake");
        Assert.True(slime.spawners[0].enabled);
        Assert.NotEqual(BossAI_Slime.BOSS_SLIME_PHASES.BEGIN, slime.BossPhase);
    }

    [Fact]
    public void PaladinShutsTheDoorsThrowsHisHammerEndsHisRockPhaseAndTurnsMutantUnderFortyFivePercent()
    {
        BossAI_Paladin pal = Arena<BossAI_Paladin>("floor_prisonBoss");
        // The player must survive the whole sequence of hammer throws and rock phases.
        GameManager.Instance.Player_Mine().Immortal = true;
        Approach(pal);
        for (int i = 0; i < 300 && !pal.HummerGo.activeSelf; i++) // the player out of his reach: he throws his hammer (Hummer)
            World.Frames(1);
        Assert.False(pal.HummerChild.activeSelf, "hammer thrown");
        for (int i = 0; i < 300 && pal.HummerGo.activeSelf; i++)
            World.Frames(1);
        Assert.True(pal.HummerChild.activeSelf, "hammer back in his hand");
        Assert.True(pal.doorEnter.needKey && pal.doorExit.needKey, "doors locked");
        // 0.5 is under 60%, which allows the rock phase but not yet the mutant one.
        Hp(pal, 0.5f);
        for (int i = 0; i < 600 && !pal.RockParticles.activeSelf; i++) // under 60%: at times he calls the rocks down
            World.Frames(1);
        Assert.True(pal.RockParticles.activeSelf, "rock phase");
        // 330 frames is the time allowed for one rock phase to end.
        World.Frames(330);
        Assert.False(pal.RockParticles.activeSelf, "rock phase over");
        Assert.Equal(Mob.MobClassess.humanoid, pal.mob.mobClass);
        // 0.4 is under 45%: the mobClass turns to mutant and the scale grows to 1.6, compared to 2
        // decimal places.
        Hp(pal, 0.4f);
        World.Frames(5);
        Assert.Equal(Mob.MobClassess.mutant, pal.mob.mobClass);
        Assert.Equal(1.6f, pal.transform.localScale.x, 2);
    }

    [Theory]
    [InlineData(1f, 1)]
    [InlineData(0.8f, 3)]
    [InlineData(0.5f, 5)]
    [InlineData(0.2f, 7)]
    public void ButcherThrowsMoreKnivesAsHisHpFalls(float hp, int knives)
    {
        BossAI_M_Butcher butcher = Arena<BossAI_M_Butcher>("_miniBoss_BUTCHER");
        Approach(butcher);
        World.Frames(90);
        Assert.Equal(1f, butcher.staing);
        Hp(butcher, hp);
        // Knives already in flight are left out of the count. ArchEvent_3 is called directly, so
        // its knives exist as soon as it returns, with no frame between.
        int before = Object.FindObjectsOfType<ArrowController>().Length;
        butcher.ArchEvent_3();
        Assert.Equal(knives, Object.FindObjectsOfType<ArrowController>().Length - before);
    }
}
