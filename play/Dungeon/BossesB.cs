// The hero bosses of the generated floors (Dung Worm, Skeleton Giant, Zombie Guardian, Pumpkin Head) and the Pumpkin Head of the Jack miniboss arenas.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Bosses
{
    /// <summary>
    /// Cached hero prefabs, each built on first read of its property, so every floor shares them.
    /// </summary>
    static GameObject worm, giant, guardian, pumpkinHero, pumpkin, heroArrow;

    /// <summary>The Dung Worm: a hero in a wall of the dirt dungeon (Generation.MonsterHeroes_OnWall), out once its wall is broken.</summary>
    public static GameObject Worm
    {
        get
        {
            // The ?? on a null cache builds the prefab on the first read; later reads return the
            // same object. The worm has 40 HP against 60 for the other heroes.
            return worm = worm ?? HeroPrefab<BossAI_H_DirtDungWorm>("Boss_DirtDungWorm", "dirtDungWorm", 40f, Mob.MobPriority.hero, (p, anim, b) =>
            {
                // Zero speed overrides HeroPrefab's default of 3, which works because fill runs
                // last: the worm stays in its hole in the wall.
                b.speed_move = 0f;
                // These two fields are set through Set (reflection), by name.
                b.Set("archSourceTransform", Make.Go("ArchSource", p.transform).transform);
                b.Set("wormHolePrefab", Make.Prefab("WormHole", h => h.AddComponent<SpriteRenderer>()));
                // The bool parameter FightStarted drives the Fight state.
                anim.MapBool("FightStarted", "Fight");
                foreach (string t in new[] { "t_show", "t_hide" })
                    anim.MapTrigger(t, t);
                // The close attacks call AttackEvent; the three ranged ones (left, right, front)
                // call DDW_ArchEvent.
                Attacks(anim, "AttackEvent", "t_attack1", "t_attack2", "t_attackLong");
                Attacks(anim, "DDW_ArchEvent", "t_attackDist_L", "t_attackDist_R", "t_attackDist_F");
            });
        }
    }

    /// <summary>The Skeleton Giant: a hero of the catacombs and the crypt (Generation.MonsterHeroes); fire swords below 60% HP.</summary>
    public static GameObject Giant
    {
        get
        {
            return giant = giant ?? HeroPrefab<BossAI_H_SkeletonGiant>("Boss_SkeletonGiant", "skeletonGiant", 60f, Mob.MobPriority.hero, (p, anim, b) =>
            {
                b.realSwordTransform = Make.Go("Sword", p.transform).transform;
                b.throwSwordPrefab = Thrown("ThrownSword");
                b.bladeL = Blade("BladeL", p.transform);
                b.bladeR = Blade("BladeR", p.transform);
                b.defaultMat = new Material((Shader)null) { name = "BladeDefault" };
                b.fireMat = new Material((Shader)null) { name = "BladeFire" };
                // Normal and fire arrows share the one HeroArrow prefab.
                b.defaultArrowPrefab = HeroArrow;
                b.fireArrowPrefab = HeroArrow;
                Attacks(anim, "AttackEvent", "AttackFast1", "AttackFast2", "AttackScissors", "AttackLunge", "AttackSpikes");
                Attacks(anim, "MultiArch", "AttackArch");
                Attacks(anim, "ThrowSword", "AttackThrow");
                Attacks(anim, "GetSwordFromWall", "GetSword");
                Attacks(anim, "FireSwords", "FireSwords");
            });
        }
    }

    /// <summary>The Zombie Guardian: a hero of the prison and the tomb (Generation.MonsterHeroes); buffs the mobs near it.</summary>
    public static GameObject Guardian
    {
        get
        {
            return guardian = guardian ?? HeroPrefab<BossAI_H_ZombieGuardian>("Boss_ZombieGuardian", "zombieGuardian", 60f, Mob.MobPriority.hero, (p, anim, b) =>
            {
                // HeroPrefab has already set targets to player and pets before fill runs, so |=
                // adds the Mobs layer on top of those.
                b.targets |= 1 << Layers.Mobs;
                b.realSpearTransform = Make.Go("Spear", p.transform).transform;
                b.throwSpearPrefab = Thrown("ThrownSpear");
                b.realAxeTransform = Make.Go("Axe", p.transform).transform;
                b.throwAxePrefab = Thrown("ThrownAxe");
                b.chain = Make.Go<LineRenderer>("Chain", p.transform);
                // The buff given to nearby mobs: a damageMod of 0.3.
                b.MagicBuffsList.Add(ClassKit.Effect<Buff>("GuardianRage", rage => { rage.buffType = BuffTypes.damageMod; rage.value = 0.3f; }));
                Attacks(anim, "AttackEvent", "AttackRange", "AttackRange2", "AttackLunge");
                Attacks(anim, "ThrowAxe", "AttackThrowAxe");
                Attacks(anim, "BuffFriends", "FriendsBuff");
                anim.MapTrigger("AttackThrowSpear", "AttackThrowSpear");
                MB_ZG_ThrowSpear thr = ScriptableObject.CreateInstance<MB_ZG_ThrowSpear>();
                thr.Evnt = MB_ZG_ThrowSpear.events.throwSpear;
                anim.AddStateBehaviour("AttackThrowSpear", thr);
                // The value 2 of the integer throwState leads to GetSpear, whose behaviour fires
                // getSpear; the throw state fires throwSpear.
                anim.MapInteger("throwState", 2, "GetSpear");
                MB_ZG_ThrowSpear get = ScriptableObject.CreateInstance<MB_ZG_ThrowSpear>();
                get.Evnt = MB_ZG_ThrowSpear.events.getSpear;
                anim.AddStateBehaviour("GetSpear", get);
            });
        }
    }

    /// <summary>The Pumpkin Head as a hero of the garden and the ruins (Generation.MonsterHeroes): the killer from the start.</summary>
    public static GameObject PumpkinHero
    {
        // The same builder as PumpkinBoss, but under another prefab name and with hero priority,
        // so the two caches hold separate prefabs.
        get { return pumpkinHero = pumpkinHero ?? Pumpkin("Boss_PumpkinHeadHero", Mob.MobPriority.hero); }
    }

    /// <summary>The Pumpkin Head ("Jack") of the miniboss arenas _miniBoss_JACK and _miniBoss_JACK_Hunter: killer or hunter below 65% HP.</summary>
    public static GameObject PumpkinBoss
    {
        get { return pumpkin = pumpkin ?? Pumpkin("Boss_PumpkinHead", Mob.MobPriority.boss); }
    }

    /// <summary>Hands the floor's heroes to its generation, by the floor's map type.</summary>
    public static void Heroes(c.MapTypes type, Generation gen)
    {
        // DIRT_DUNG puts the worm into walls and sets storeDestrData; CATACOMBS and PALACE (the
        // crypt) get the Giant; PRISON and TOMB get the Guardian; every other type, here WATERDUNG
        // and RUINs, gets the Pumpkin Head.
        switch (type)
        {
            case c.MapTypes.DIRT_DUNG:
                gen.storeDestrData = true;
                gen.MonsterHeroes_OnWall = new[] { Worm };
                break;
            case c.MapTypes.CATACOMBS: case c.MapTypes.PALACE:
                gen.MonsterHeroes = new[] { Giant };
                break;
            case c.MapTypes.PRISON: case c.MapTypes.TOMB:
                gen.MonsterHeroes = new[] { Guardian };
                break;
            default:
                gen.MonsterHeroes = new[] { PumpkinHero };
                break;
        }
    }

    static partial void ArenaB(string scene, GameManager gm)
    {
        // StartsWith matches both "_miniBoss_JACK" and "_miniBoss_JACK_Hunter"; any other scene
        // returns here.
        if (!scene.StartsWith("_miniBoss_JACK"))
            return;
        // Each arena instantiates its own copy of the cached PumpkinBoss prefab, turned -90° about
        // z, three cells right of centre.
        GameObject boss = UnityEngine.Object.Instantiate(PumpkinBoss, new Vector3(3, 0), Quaternion.Euler(0, 0, -90));
        boss.name = "PumpkinHead";
        BossAI_M_PumpkinHead ai = boss.GetComponent<BossAI_M_PumpkinHead>();
        // "_miniBoss_JACK_Hunter" ends in Hunter and gets the Hunter type; "_miniBoss_JACK" gets
        // Killer.
        ai.BossType = scene.EndsWith("Hunter") ? BossAI_M_PumpkinHead.Phases.Hunter : BossAI_M_PumpkinHead.Phases.Killer;
        Transform panel = gm.PIM.bossHp1.transform.parent;
        // New bar images are made beside the HUD's bars, in the same panel, while the name text is
        // the HUD's own.
        ai.hp1 = Make.Image("BossBar", panel);
        ai.hp2 = Make.Image("BossBarOld", panel);
        ai.hpText = Make.Text("BossHpText", panel);
        ai.nameText = gm.PIM.bossNameText;
        Animator anim = boss.GetComponent<Animator>();
        // HeroPrefab already maps the StartFight trigger; here the state also calls StartFight,
        // and the entrance line fires the trigger.
        anim.AddStateEvent("StartFight", "StartFight");
        Entrance(() => anim.SetTrigger("StartFight"));
        // The same stairs order as in BossA: found while still active, then hidden and handed to
        // the boss.
        GameObject stairs = GameObject.Find("Stairs");
        stairs.SetActive(false);
        ai.activateOnDeath = new[] { stairs };
    }

    /// <summary>
    /// The shared Pumpkin Head build; only the prefab name and priority differ between the hero and
    /// the boss.
    /// </summary>
    static GameObject Pumpkin(string name, Mob.MobPriority priority)
    {
        return HeroPrefab<BossAI_M_PumpkinHead>(name, "pumpkinHead", 60f, priority, (p, anim, b) =>
        {
            b.agrRange = 12f;
            // Four points, one in each quarter of the room, at x = ±4 and y = ±3.
            b.pumpksPositions = new[] { new Vector2(-4, 3), new Vector2(4, 3), new Vector2(-4, -3), new Vector2(4, -3) };
            // The summoned pumpkin is an ordinary mob with 6 HP and 2 damage.
            b.pumpkinPrefab = Floors.MobPrefab("pumpkin", 6f, 2f, Mob.MobClassess.OTHER);
            b.Spikes = new[] { Combat.Spikes };
            b.particleLoop = Make.Prefab("SpikesWarning", s => s.AddComponent<SpriteRenderer>());
            // Each hand is a disabled trigger that deals 4 damage.
            b.rightHandCollider = Hand("RightHand", b);
            b.leftHandCollider = Hand("LeftHand", b);
            b.leftKillerHand = Make.Go("LeftKillerHand", p.transform);
            b.leftDefHand = Make.Go("LeftDefHand", p.transform);
            b.crossbowOnBack = Make.Go("CrossbowOnBack", p.transform);
            b.crossbowInHand = Make.Go("CrossbowInHand", p.transform);
            b.arrowGoKnive = HeroArrow;
            // Only the Pumpkin Head gets its own network controller on top of the
            // CreaturePhotonController.
            p.AddComponent<BossNetworkCtrl_Pumpkinhead>();
            anim.MapTrigger("changePhase_Killer", "changePhase_Killer");
            anim.AddStateEvent("changePhase_Killer", "EnableLeftKillerHand_Go");
            Attacks(anim, "AttackEvent", "atckStr", "atckStr2", "atckKick", "atckShake", "atckDist", "atckDist2", "atck360", "atckKus", "atckFire");
            Attacks(anim, "GenerateSpikes", "atckSpikes");
            Attacks(anim, "SpawnPumpkins", "pumpkins");
            Attacks(anim, "ArchEvent", "atckArch", "atckArchMulti");
            Attacks(anim, "ArchEvent_Pumpkin", "atckArchPumpk", "dushBack", "dushBackArch");
        });
    }

    // a boss prefab: body, animator, the Mob with its reward, AIPath, and the BossAI part filled by the caller
    static GameObject HeroPrefab<T>(string name, string id, float hp, Mob.MobPriority priority, Action<GameObject, Animator, T> fill) where T : BossAI
    {
        // Shared base of every hero: the fields set here are defaults that fill may change, since
        // fill is called last.
        return Make.Prefab(name, p =>
        {
            p.layer = Layers.Mobs;
            Make.Go<SpriteRenderer>("Sprite", p.transform);
            p.AddComponent<Rigidbody2D>().gravityScale = 0f;
            p.AddComponent<CircleCollider2D>().radius = 0.5f;
            Animator anim = p.AddComponent<Animator>();
            anim.runtimeAnimatorController = new RuntimeAnimatorController { name = name };
            // Every hero prefab gets the StartFight trigger.
            anim.MapTrigger("StartFight", "StartFight");
            p.AddComponent<Pathfinding.AIPath>();
            Mob mob = p.AddComponent<Mob>();
            mob.creatureID = id;
            mob.faction = c.Factions.Monster;
            // Every hero is marked undead, whatever its kind.
            mob.mobClass = Mob.MobClassess.undead;
            mob.mobPriority = priority;
            mob.SetBaseStats(hp, 20f);
            mob.attackDamage = 4f;
            mob.attackCD = 1.5f;
            mob.attackDistance = 0.6f;
            mob.XP_price = 100;
            mob.mobPrice = 50;
            Kit.Serialized(mob);
            mob.bloodParticle = Make.Prefab("BossBlood", s => s.AddComponent<SpriteRenderer>());
            mob.Coins = Resources.Load<GameObject>("_DropGold");
            // targets, speed and agrRange are set before fill, which is why Guardian's |= and
            // Pumpkin's agrRange of 12 build on or replace them.
            T boss = Kit.Serialized(p.AddComponent<T>());
            boss.targets = (1 << Layers.Player) | (1 << Layers.Pets);
            boss.obstaclesLayer = (1 << Layers.Walls) | (1 << Layers.Obstacles);
            boss.speed_move = 3f;
            boss.agrRange = 8f;
            boss.arrowGo = HeroArrow;
            p.AddComponent<BoltEntity>().gameObject.AddComponent<CreaturePhotonController>();
            fill(p, anim, boss);
        });
    }

    // attack states: strikes (Strikes) that lock the boss while they last (MB_Staing)
    static void Attacks(Animator anim, string method, params string[] triggers)
    {
        // The same trigger-to-event mapping as Strikes, plus an MB_Staing behaviour on each state,
        // so the boss stays in place while the attack plays.
        Strikes(anim, method, triggers);
        foreach (string t in triggers)
            anim.AddStateBehaviour(t, ScriptableObject.CreateInstance<MB_Staing>());
    }

    /// <summary>
    /// Built on first read and registered under the prefab's own name ("HeroArrow").
    /// </summary>
    static GameObject HeroArrow
    {
        get
        {
            return heroArrow = heroArrow ?? Make.Prefab("HeroArrow", p =>
            {
                p.AddComponent<SpriteRenderer>();
                p.AddComponent<Rigidbody2D>().gravityScale = 0f;
                CircleCollider2D col = p.AddComponent<CircleCollider2D>();
                col.isTrigger = true;
                col.radius = 0.1f;
                Kit.Serialized(p.AddComponent<ArrowController>()).obstacles = (1 << Layers.Walls) | (1 << Layers.Obstacles);
                p.AddComponent<BoltEntity>().gameObject.AddComponent<ArrowPhotonController>();
                Resources.Register(p.name, p);
            });
        }
    }

    /// <summary>
    /// Thrown weapons use ArrowForTrap, stop on walls and obstacles, and are not registered or
    /// given a network controller.
    /// </summary>
    static GameObject Thrown(string name)
    {
        return Make.Prefab(name, p =>
        {
            p.AddComponent<SpriteRenderer>();
            p.AddComponent<Rigidbody2D>().gravityScale = 0f;
            CircleCollider2D col = p.AddComponent<CircleCollider2D>();
            col.isTrigger = true;
            col.radius = 0.2f;
            p.AddComponent<ArrowForTrap>().obstacles = (1 << Layers.Walls) | (1 << Layers.Obstacles);
        });
    }

    /// <summary>
    /// Each blade gets a child named Fire.
    /// </summary>
    static SpriteRenderer Blade(string name, Transform parent)
    {
        SpriteRenderer blade = Make.Go<SpriteRenderer>(name, parent);
        Make.Go("Fire", blade.transform);
        return blade;
    }

    /// <summary>
    /// Created disabled, so the hand deals no damage until the boss's code enables it; hits are
    /// credited to the boss as ParentDamageSource.
    /// </summary>
    static CircleCollider2D Hand(string name, BossAI boss)
    {
        CircleCollider2D hand = Make.Go<CircleCollider2D>(name, boss.transform);
        hand.isTrigger = true;
        hand.enabled = false;
        TrapSpikesTrigger hit = hand.gameObject.AddComponent<TrapSpikesTrigger>();
        hit.damage = 4f;
        hit.ParentDamageSource = boss;
        return hand;
    }

    /// <summary>
    /// Writes a private field by name through reflection on the object's runtime type. If no
    /// private instance field with that name is found there, GetField returns null and SetValue
    /// throws, and private fields declared only on a base class are not found this way.
    /// </summary>
    static void Set(this MonoBehaviour target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
    }
}
