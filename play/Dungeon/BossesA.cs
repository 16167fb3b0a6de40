// Bosses of the first half: the Ghost (catacombs depths), the Paladin (prison depths), the Slime (flooded depths), the Butcher (miniboss arena _miniBoss_BUTCHER).
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;

public static partial class Bosses
{
    /// <summary>
    /// Prefabs shared by every arena of the run: shotA and orbA are built together by the first
    /// BossA call, and slimeAdd is set by the first Slime call, so later arenas reuse them.
    /// </summary>
    static GameObject orbA, shotA, slimeAdd;

    static partial void ArenaA(string scene, GameManager gm)
    {
        // Each of the four scene names builds its own boss; any other scene gets nothing from
        // here, and the Jack arenas are handled in ArenaB.
        if (scene == "floor_catacombsBoss")
            Ghost(gm);
        else if (scene == "floor_prisonBoss")
            Paladin(gm);
        else if (scene == "floor_waterDungBoss")
            Slime(gm);
        else if (scene == "_miniBoss_BUTCHER")
            Butcher(gm);
    }

    /// <summary>An arrow or orb of the bosses (ArrowController).</summary>
    static GameObject ShotA(string name)
    {
        // Builds the prefab once per call, so ShotA is only called from the shotA null check and
        // each name is made a single time.
        return Make.Prefab(name, p =>
        {
            p.AddComponent<SpriteRenderer>();
            CircleCollider2D col = p.AddComponent<CircleCollider2D>();
            col.isTrigger = true;
            col.radius = 0.15f;
            p.AddComponent<Rigidbody2D>().gravityScale = 0f;
            ArrowController a = Kit.Serialized(p.AddComponent<ArrowController>());
            // A layer mask with one bit per layer: bits Layers.Walls and Layers.Obstacles are set,
            // so the shot stops on walls and on closed doors and props that sit on the Obstacles
            // layer.
            a.obstacles = (1 << Layers.Walls) | (1 << Layers.Obstacles);
            a.speedMod = 1f;
            p.AddComponent<BoltEntity>().gameObject.AddComponent<ArrowPhotonController>();
            // Registered under its own name, the same key it was built with.
            Resources.Register(name, p);
        });
    }

    /// <summary>A boss of the arena at a point: Mob (priority boss) and its BossAI, the HUD's boss bar with its HP text, the stairs shown on its death.</summary>
    static T BossA<T>(string id, Vector2 at, float hp, GameManager gm, Mob.MobClassess cls) where T : BossAI
    {
        // Only shotA is checked; orbA is made in the same step, so the two are never out of step
        // while both are assigned only here.
        if (shotA == null)
        {
            shotA = ShotA("BossArrow");
            orbA = ShotA("GhostOrb");
        }
        GameObject go = Make.Go("Boss_" + id);
        go.transform.position = at;
        go.layer = Layers.Mobs;
        Make.Go<SpriteRenderer>("Sprite", go.transform);
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().radius = 0.4f;
        Animator anim = go.AddComponent<Animator>();
        // An empty controller named after the boss id; the MapTrigger, MapBool and AddStateEvent
        // calls below and in each boss method add its triggers and states.
        anim.runtimeAnimatorController = new RuntimeAnimatorController { name = "Boss_" + id };
        Mob mob = go.AddComponent<Mob>();
        mob.creatureID = id;
        mob.faction = c.Factions.Monster;
        mob.mobClass = cls;
        mob.mobPriority = Mob.MobPriority.boss;
        mob.SetBaseStats(hp, 30f);
        mob.attackDamage = 4f;
        mob.attackCD = 1.5f;
        mob.XP_price = 100;
        mob.mobPrice = 50;
        Kit.Serialized(mob);
        mob.Coins = Resources.Load<GameObject>("_DropGold");
        mob.bloodParticle = Make.Prefab("BloodParticle_" + id, p => p.AddComponent<SpriteRenderer>());
        T ai = Kit.Serialized(go.AddComponent<T>());
        // Player and pets only: unlike the floor mobs, these bosses do not target other mobs.
        ai.targets = (1 << Layers.Player) | (1 << Layers.Pets);
        ai.obstaclesLayer = (1 << Layers.Walls) | (1 << Layers.Obstacles);
        ai.speed_move = 2f;
        ai.behaviorsList = new List<AIController.BEHAVIORS> { AIController.BEHAVIORS.COMBAT_MELEE };
        // All three shot slots share the one BossArrow prefab; orbA is handed only to the Ghost,
        // as its circling orb.
        ai.arrowGo = ai.arrowGoSlowly = ai.arrowGoKnive = shotA;
        go.AddComponent<BoltEntity>().gameObject.AddComponent<CreaturePhotonController>();
        // The boss bars come from the HUD (gm.PIM), and the HP text is created beside them under
        // the same parent panel.
        ai.hp1 = gm.PIM.bossHp1;
        ai.hp2 = gm.PIM.bossHp2;
        ai.nameText = gm.PIM.bossNameText;
        ai.hpText = Make.Text("BossHpText", gm.PIM.bossHp1.transform.parent);
        // Relies on Floors.Arena having placed the stairs and named them "Stairs" before it calls
        // Bosses.Arena; GameObject.Find only sees active objects, so the stairs are hidden only
        // after they are found.
        GameObject stairs = GameObject.Find("Stairs");
        stairs.SetActive(false);
        ai.activateOnDeath = new[] { stairs };
        // Every boss built here gets the Attack and AttackStr strikes; each boss method adds its
        // own states on top.
        Strikes(anim, "AttackEvent", "Attack", "AttackStr");
        return ai;
    }

    // strike states: each trigger plays its state, which sends the event
    public static void Strikes(Animator anim, string method, params string[] triggers)
    {
        foreach (string t in triggers)
        {
            // Trigger and state share one name, so a trigger "Attack" enters the state "Attack",
            // and that state then calls the named method.
            anim.MapTrigger(t, t);
            anim.AddStateEvent(t, method);
        }
    }

    // the Ghost: its fight opens by itself, its orbs circle it (8 under 40% HP)
    static void Ghost(GameManager gm)
    {
        // 120 HP, two cells right of the arena's centre; the player starts at (-5, 0).
        BossAI_Ghost ghost = BossA<BossAI_Ghost>("ghost", new Vector2(2, 0), 120f, gm, Mob.MobClassess.undead);
        ghost.bossLvlKey = "GhostBoss";
        ghost.circleParent = Make.Go("GhostOrbs").transform;
        ghost.circleOrb = orbA;
        ghost.fireExpl = Make.Prefab("GhostExpl", p => p.AddComponent<SpriteRenderer>());
        Animator anim = ghost.GetComponent<Animator>();
        anim.MapTrigger("Skill", "Skill");
        anim.AddStateEvent("Skill", "UseSkill");
        anim.MapTrigger("Arch", "Arch");
        anim.AddStateEvent("Arch", "ArchEvent", 1f);
        anim.MapTrigger("Expl", "Expl");
        // Two events on one state: entering Expl calls both InstanceExpl and ExplEffect.
        anim.AddStateEvent("Expl", "InstanceExpl");
        anim.AddStateEvent("Expl", "ExplEffect");
    }

    // the Slime: spawners wake under 60% HP, it turns aggressive under 70% and poisoned under 55%
    static void Slime(GameManager gm)
    {
        // Floors.Mobs[0] is the rat prefab, which the Slime spawns as its adds.
        if (slimeAdd == null)
            slimeAdd = Floors.Mobs[0];
        BossAI_Slime slime = BossA<BossAI_Slime>("slime", new Vector2(2, 0), 150f, gm, Mob.MobClassess.animal);
        slime.bossLvlKey = "SlimeBoss";
        slime.slimeMob = slimeAdd;
        Spawner spawner = Make.Go<Spawner>("SlimeSpawner");
        spawner.transform.position = new Vector3(4, 4);
        spawner.mobPrefabs = new[] { slimeAdd };
        // Built disabled, so the spawner creates no slimes until the boss switches it on.
        spawner.enabled = false;
        slime.spawners = new[] { spawner };
        Animator anim = slime.GetComponent<Animator>();
        anim.MapTrigger("Arch", "Arch");
        anim.AddStateEvent("Arch", "ArchEvent", 1f);
    }

    // the Paladin: his fight opens when the player passes the entrance (TriggerEvent), his second phase under 45% HP
    static void Paladin(GameManager gm)
    {
        BossAI_Paladin pal = BossA<BossAI_Paladin>("paladin", new Vector2(3, 0), 200f, gm, Mob.MobClassess.humanoid);
        pal.bossLvlKey = "PaladinBoss";
        pal.agrRange = 12f;
        Transform t = pal.transform;
        pal.HummerChild = Make.Go("Hummer", t);
        // Made with no parent, so the thrown hammer moves apart from the Paladin; hummer.parent
        // below is its only link back to him.
        pal.HummerGo = Make.Go("HummerThrown", null, false); // the hammer he throws (Hummer): it flies at the player and back to his hand
        pal.HummerGo.AddComponent<Rigidbody2D>().gravityScale = 0f;
        pal.HummerGo.AddComponent<CircleCollider2D>().isTrigger = true;
        PaladinHummer hummer = pal.HummerGo.AddComponent<PaladinHummer>();
        hummer.hummer = Make.Go<SpriteRenderer>("Sprite", pal.HummerGo.transform).transform;
        hummer.parent = t;
        hummer.timeToActive = 1.5f;
        pal.SecondHandLeft = Make.Go<SpriteRenderer>("SecondHandLeft", t).gameObject;
        pal.SecondHandRight = Make.Go<SpriteRenderer>("SecondHandRight", t).gameObject;
        pal.Particles2 = Make.Prefab("PaladinParticles", p => p.AddComponent<SpriteRenderer>());
        pal.RockParticles = Make.Go("RockParticles", t, false);
        pal.RockDebuff = Combat.Poison;
        pal.SFX_Scream = Make.Clip("PaladinScream");
        pal.SFX_Abyss = new[] { Make.Clip("PaladinAbyss") };
        pal.SFX_StoneCrashes = new[] { Make.Clip("StoneCrash") };
        // The arena's walls stand at x = -8 and x = 8, so doors at -7 and 7 fill the first floor
        // cells inside the wall ring on the left and right.
        pal.doorEnter = DoorA("DoorEnter", new Vector2(-7, 0));
        pal.doorExit = DoorA("DoorExit", new Vector2(7, 0));
        // The entrance line sits at x = -2; the player starts at x = -5, so the fight opens after
        // three cells of walking, calling InitBoss.
        pal.triggerEvent = Entrance(pal.InitBoss);
        Animator anim = pal.GetComponent<Animator>();
        anim.MapTrigger("SecondPhase", "SecondPhase");
        anim.AddStateEvent("SecondPhase", "SecondPhaseEvent");
        // A bool parameter rather than a trigger: the Rock state is driven by rockPhase.
        anim.MapBool("rockPhase", "Rock");
        anim.AddStateEvent("Rock", "RockEvent");
        anim.MapTrigger("Attack360", "Attack360");
        anim.AddStateEvent("Attack360", "Attack360Event");
        anim.MapTrigger("Arch", "Arch");
        anim.AddStateEvent("Arch", "ArchEvent", 1f);
        anim.MapTrigger("Hummer", "Hummer");
        anim.AddStateEvent("Hummer", "HummerSkillEvent");
        Strikes(anim, "AttackEvent", "AttackHunt", "AttackStr2", "AttackHunt2");
    }

    /// <summary>
    /// A door that starts open: Closed is created inactive, and its box collider on the Obstacles
    /// layer blocks movement and shots only once the door shows it.
    /// </summary>
    static UO_Door DoorA(string name, Vector2 at)
    {
        GameObject go = Make.Go(name);
        go.transform.position = at;
        UO_Door door = go.AddComponent<UO_Door>();
        door.Opened = Make.Go("Opened", go.transform);
        door.Closed = Make.Go("Closed", go.transform, false);
        door.Closed.layer = Layers.Obstacles;
        door.Closed.AddComponent<BoxCollider2D>();
        go.AddComponent<BoltEntity>().gameObject.AddComponent<UsableObjectPhotonController>();
        return door;
    }

    // the Butcher: wakes when the player passes the entrance (StartFight, then InitFinish), throws 3/5/7 knives as his HP falls
    static void Butcher(GameManager gm)
    {
        // Unlike the other BossA bosses, the Butcher gets an AIPath as well.
        BossAI_M_Butcher b = BossA<BossAI_M_Butcher>("butcher", new Vector2(3, 0), 180f, gm, Mob.MobClassess.humanoid);
        b.gameObject.AddComponent<AIPath>();
        b.legsRoot = Make.Go("Legs", b.transform).transform;
        // Each weapon is a trigger box on a child of the boss, so its hits are reported as trigger
        // contacts.
        Collider2D Weapon(string name)
        {
            BoxCollider2D col = Make.Go<BoxCollider2D>(name, b.transform);
            col.isTrigger = true;
            return col;
        }
        b.collBlade = Weapon("Blade");
        b.collAxe1 = Weapon("Axe1");
        b.collAxe2 = Weapon("Axe2");
        b.collShaft_blade = Weapon("ShaftBlade");
        b.collShaft_axe1 = Weapon("ShaftAxe1");
        b.collShaft_axe2 = Weapon("ShaftAxe2");
        Animator anim = b.GetComponent<Animator>();
        anim.MapTrigger("StartFight", "StartFight");
        // StartFight is given a length of one second, and MB_StartFight runs on that state.
        anim.SetStateLength("StartFight", 1f);
        anim.AddStateBehaviour("StartFight", ScriptableObject.CreateInstance<MB_StartFight>());
        // The Butcher keeps no reference to its entrance; passing the line only fires the animator
        // trigger, and the state's behaviour takes it from there.
        Entrance(() => anim.SetTrigger("StartFight"));
        anim.MapTrigger("throwKnives", "throwKnives");
        // The knife throw calls ArchEvent_3.
        anim.AddStateEvent("throwKnives", "ArchEvent_3");
        Strikes(anim, "AttackEvent", "blade180", "blade180_short", "axeAttack", "attackKick", "attack360", "attackLunge", "attackRun");
    }
}
