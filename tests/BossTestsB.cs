// Bosses, second half: Pumpkin Head of the Jack miniboss arenas, and the hero bosses of the generated floors.
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class BossTestsB
{
    static Character Floor(string scene)
    {
        World.Start(scene, d => PlayerPrefs.SetInt("input", 3));
        World.Frames(10);
        return GameManager.Instance.Player_Mine(true);
    }

    /// <summary>
    /// The extra 1000 keeps the hit lethal even when HP_cur is close to 0. Five frames let the
    /// death handling run before the caller checks it.
    /// </summary>
    static void Kill(Creature boss, Character p)
    {
        boss.SetDamage(boss.HP_cur * 10f + 1000f, 1f, false, p.ctrl, false, true, null, null, 100f);
        World.Frames(5);
    }

    [Theory]
    [InlineData("_miniBoss_JACK", BossAI_M_PumpkinHead.Phases.Killer, "pumpkin_head_killer")]
    [InlineData("_miniBoss_JACK_Hunter", BossAI_M_PumpkinHead.Phases.Hunter, "pumpkin_head_hunter")]
    public void PumpkinHeadStartsAtTheEntranceChangesPhaseBelow65AndItsDeathClearsAndShowsStairs(string scene, BossAI_M_PumpkinHead.Phases phase, string id)
    {
        Character p = Floor(scene);
        BossAI_M_PumpkinHead boss = World.Find("PumpkinHead").GetComponent<BossAI_M_PumpkinHead>();
        Assert.Null(World.Find("Stairs"));
        World.Frames(30);
        Assert.False(boss.FightStarted, "far: no fight");

        Input.PressKey(KeyCode.D);
        for (int i = 0; i < 240 && !boss.FightStarted; i++)
            World.Frames(1);
        Input.ReleaseKey(KeyCode.D);
        Assert.True(boss.FightStarted);
        Assert.NotNull(World.Find("BossBar"));
        Assert.Equal(BossAI_M_PumpkinHead.Phases._Def, boss.phase);

        // 0.6 is under the 65% line; the loop then waits up to 300 frames for the phase to change.
        boss._creature.HP_cur = boss._creature.HP_max * 0.6f;
        for (int i = 0; i < 60 && boss.phase == BossAI_M_PumpkinHead.Phases._Def; i++)
            World.Frames(5);
        // The scene decides the phase, and the creatureID follows the phase.
        Assert.Equal(phase, boss.phase);
        Assert.Equal(id, boss._creature.creatureID);

        float xp = p.xp_cur;
        Kill(boss._creature, p);
        Assert.False(boss._creature.alive);
        Assert.True(GameManager.Instance.floorWasCleared);
        Assert.NotNull(World.Find("Stairs"));
        Assert.True(p.xp_cur > xp, "XP for the boss");
    }

    // a hero of the floor's generation lists, placed beside the player as Generation.CreateMiniboss places it
    static BossAI Hero(Character p, GameObject prefab, Vector3 at, float angle = 0f)
    {
        // Three frames let the new hero run its start-up before it is used.
        GameObject go = Object.Instantiate(prefab, at, Quaternion.Euler(0, 0, angle));
        World.Frames(3);
        return go.GetComponent<BossAI>();
    }

    /// <summary>
    /// Looks 1 and 2 tiles out in each direction for walls and props and gives the first spot free
    /// at both distances, 2 tiles away. Example: a player at (5, 3) with nothing to the right gets
    /// (7, 3). When no direction is free it falls back to 1 tile to the right without any check.
    /// </summary>
    static Vector3 Free(Character p)
    {
        Tilemap walls = GenerationManager.Instance.GEN.tilemap_Walls;
        Vector3 at = p.transform.position;
        int props = (1 << Layers.Destructible) | (1 << Layers.Obstacles); // a hero put inside or behind a barrel sees the player through none of its rays, nor the player him
        foreach (Vector3 d in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down })
            if (!walls.HasTile(Vector3Int.RoundToInt(at + d)) && !walls.HasTile(Vector3Int.RoundToInt(at + d * 2)) && !Physics2D.OverlapCircle(at + d, 0.5f, props) && !Physics2D.OverlapCircle(at + d * 2, 0.5f, props))
                return at + d * 2;
        return at + Vector3.right;
    }

    [Fact]
    public void SkeletonGiantOfTheCatacombsFightsLightsFireSwordsBelow60AndGivesXp()
    {
        Character p = Floor("floor_catacombs");
        // Single throws unless the floor's list holds exactly one hero.
        GameObject prefab = GenerationManager.Instance.GEN.MonsterHeroes.Single();
        var giant = (BossAI_H_SkeletonGiant)Hero(p, prefab, Free(p));
        // A hero spawned this close is already fighting, so no approach is needed.
        Assert.True(giant.FightStarted && giant.isHero);
        World.Frames(20);
        Assert.Equal(p.transform, giant._target);
        Commands.Key("F", 1); // locked: the HUD names the hero in its priority's colour
        Assert.Equal(giant._creature, p.ctrl.playerTarget);
        Assert.Equal(Color.red, GameManager.Instance.PIM.mobStatsText.color);
        Assert.StartsWith("Skeleton Giant lvl", GameManager.Instance.PIM.mobStatsText.text);
        Assert.Equal(giant.defaultMat, giant.bladeL.sharedMaterial);

        giant._creature.HP_cur = giant._creature.HP_max * 0.5f;
        // Waits up to 200 frames for the fire material to appear after HP falls to 0.5, under the
        // 60% line.
        for (int i = 0; i < 100 && giant.bladeL.sharedMaterial != giant.fireMat; i++)
            World.Frames(2);
        Assert.Equal(giant.fireMat, giant.bladeL.sharedMaterial);

        float xp = p.xp_cur;
        Kill(giant._creature, p);
        Assert.False(giant._creature.alive);
        Assert.True(p.xp_cur > xp);
        // Killing a hero leaves this key at 0.
        Assert.Equal(0, FileBasedPrefs.GetInt("catacombs", 0));
    }

    [Fact]
    public void ZombieGuardianOfThePrisonBuffsTheMobsNearItGetsItsSpearBackAndGivesXp()
    {
        Character p = Floor("floor_prison");
        // Player and rat are both immortal so that neither dies in the long wait for the buff.
        p.Immortal = true;
        Vector3 at = Free(p);
        var zg = (BossAI_H_ZombieGuardian)Hero(p, GenerationManager.Instance.GEN.MonsterHeroes.Single(), at);
        // The rat is placed halfway between the hero and the player, close to both.
        Mob rat = Object.Instantiate(Floors.Mobs[0], (at + p.transform.position) / 2, Quaternion.identity).GetComponent<Mob>();
        rat.Immortal = true;
        World.Frames(20);
        Assert.Equal(p.transform, zg._target);
        Assert.Empty(rat.buffsList);
        for (int i = 0; i < 60 && rat.buffsList.Count == 0; i++) // the first buff comes after 12 s
            World.Frames(30);
        Assert.Equal(BuffTypes.damageMod, ((Buff)rat.buffsList.Single()).buffType);

        zg.anim.SetTrigger("AttackThrowSpear"); // thrown on its chain, then pulled back into its hand
        // No frame passes after SetTrigger, so the spear has to be hidden during that call.
        Assert.False(zg.realSpearTransform.gameObject.activeSelf);
        for (int i = 0; i < 20 && !zg.realSpearTransform.gameObject.activeSelf; i++)
            World.Frames(30);
        Assert.True(zg.realSpearTransform.gameObject.activeSelf);

        float xp = p.xp_cur;
        Kill(zg._creature, p);
        Assert.False(zg._creature.alive);
        Assert.True(p.xp_cur > xp);
    }

    [Fact]
    public void DungWormInItsWallShowsToThePlayerAndLosesArmorAndHalfHpWhenTheWallBreaks()
    {
        Character p = null;
        Generation gen = null;
        Vector2Int? found = null;
        // Each try generates a new floor. After 10 failed tries found stays null and found.Value
        // throws.
        for (int i = 0; i < 10 && found == null; i++) // a floor with a breakable wall that has floor on its right
        {
            p = Floor("floor_dirtDung");
            gen = GenerationManager.Instance.GEN;
            Generation g = gen;
            Vector2Int pos = Vector2Int.RoundToInt(p.transform.position);
            // Farthest from the player first, so the worm starts out of reach and its fight has
            // not begun (asserted below).
            found = gen.destroyableWallsCache.Keys.OrderByDescending(k => (k - pos).sqrMagnitude)
                .Where(k => g.destroyableWallsCache[k] != null && g.tilemap_Floor.HasTile(new Vector3Int(k.x + 1, k.y, 0)) && !g.tilemap_Walls.HasTile(new Vector3Int(k.x + 1, k.y, 0)))
                .Select(k => (Vector2Int?)k).FirstOrDefault();
        }
        Vector2Int wall = found.Value;
        // The worm goes on the floor cell just right of the wall.
        var worm = (BossAI_H_DirtDungWorm)Hero(p, gen.MonsterHeroes_OnWall.Single(), new Vector3(wall.x + 1, wall.y));
        Assert.False(worm.FightStarted);

        // 1.5 to the right of the worm puts the player close enough to start the fight.
        p.transform.position = worm.transform.position + Vector3.right * 1.5f;
        World.Frames(5);
        Assert.True(worm.FightStarted);
        Assert.True(worm.GetComponent<CircleCollider2D>().enabled);

        float hp = worm._creature.HP_cur;
        Object.Destroy(gen.GetDestroyableWallsCache(wall));
        World.Frames(3);
        Assert.Equal(0, worm._creature.Armor);
        // The wall's loss halves the HP, compared to 1 decimal place.
        Assert.Equal(hp / 2, worm._creature.HP_cur, 1);

        float xp = p.xp_cur;
        Kill(worm._creature, p);
        Assert.False(worm._creature.alive);
        Assert.True(p.xp_cur > xp);
    }
}
