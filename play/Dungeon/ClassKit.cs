// The class parts of the player prefabs: arrows and spells (ArrowController), the animation events of the classes' attack states, and their effects.
using UnityEngine;

public static class ClassKit
{
    /// <summary>
    /// Shared across every call. Each prefab and effect is built on the first Arm, and every later
    /// player prefab gets that same instance.
    /// </summary>
    static GameObject arrow, slowArrow, knife, fireball, lightball, necroArrow, particles, runeSpawner, runeBlood, runeRes, skeletonArcher, zombie;
    static Buff rage, mad, vamp, mirror, push, undeadStun, damageMod, control;
    static Debuff sign, slowly, seal, blood, stun;

    /// <summary>Wires a player prefab's attack states (as its animation clips call them) and hands on the projectiles and effects its class uses.</summary>
    public static void Arm(PlayerController pc, Animator anim, CharacterClasses cls)
    {
        // Each State maps a trigger with the state's own name and makes the state call the method
        // with the argument. WizEvent tells its three states apart by 0, 1 and 2.
        State(anim, "ArchStr", "ArchEvent", 2f);
        State(anim, "attackForward", "HunterAttack", null);
        State(anim, "WizAtckSpd", "WizEvent", 0);
        State(anim, "WizStr", "WizEvent", 1);
        // A necromancer prefab gets no WizHeal trigger or event.
        if (cls != CharacterClasses.NECROM)
            State(anim, "WizHeal", "WizEvent", 2);
        State(anim, "knives360", "ThrowKnives", null);
        State(anim, "BackRoll", "BackRollEvent", 1.5f);
        anim.AddStateEvent("ArchExpl", "ExplosionEvent", 0);
        anim.AddStateEvent("hunterSpec", "HunterSign");
        anim.MapBool("bersRotateLoop", "bersRotateLoop");
        anim.MapBool("WizSpecial", "WizSpecial");

        // The skeleton archer mob further down is built with this arrow, so it must exist before
        // that line.
        pc.arrowGo = arrow = arrow ?? Projectile("Arrow", 0.1f, false);
        pc.arrowGoSlowly = slowArrow = slowArrow ?? Projectile("ArrowSlowly", 0.1f, false);
        pc.arrowGoKnive = knife = knife ?? Projectile("Knife", 0.1f, false);
        pc.fireball = fireball = fireball ?? Projectile("Fireball", 0.2f, true);
        pc.lightball = lightball = lightball ?? Projectile("Lightball", 0.2f, false);
        // The light sword reuses the lightball prefab. Likewise, the three necro arrows and the
        // soul all share one prefab.
        pc.lightsword = lightball;
        necroArrow = necroArrow ?? Projectile("NecroArrow", 0.1f, false);
        pc.necroArrows = new[] { necroArrow, necroArrow, necroArrow };
        pc.necroSoul = necroArrow;
        particles = particles ?? Make.Prefab("Particles", p => p.AddComponent<SpriteRenderer>());
        // All six particle slots point at one shared prefab, and so do the buff and control
        // effects further down.
        pc.rollParticles = pc.healParticles = pc.fireExpl = pc.hunterSignParticles = pc.ExplClouds = pc.RollClouds = particles;
        Character ch = pc.GetComponent<Character>();
        ch.FireCoroutineSound = new[] { Make.Clip("DarkFire") };
        ch.BowSound = Make.Clip("Bow");
        ch.ExplosionSound = Make.Clip("Explosion");
        ch.ShieldHit = Make.Clip("ShieldHit");
        ch.WizShieldSound = Make.Clip("WizShield");
        ch.WizHealSound = Make.Clip("WizHeal");
        ch.WizCntrlSound = Make.Clip("WizControl");

        sign = sign ?? Effect<Debuff>("HunterSignDebuff", d => { d.debuffType = DebuffTypes.HunterSign; d.value = 0.2f; });
        slowly = slowly ?? Effect<Debuff>("SlowlyDebuff", d => { d.debuffType = DebuffTypes.Slowly; d.value = 0.5f; });
        rage = rage ?? Effect<Buff>("BersRage", b => { b.buffType = BuffTypes.damageMod; b.value = 0.2f; });
        mad = mad ?? Effect<Buff>("BersCombatMad", b => { b.buffType = BuffTypes.ArmorDefence_Mod; b.value = 0.2f; b.OnUseGo = particles; });
        vamp = vamp ?? Effect<Buff>("BersVampHP", b => { b.buffType = BuffTypes.HP_reg; b.value = 1f; });
        pc.hunterSignDebuff = sign;
        // The slow arrow's own debuff and the player's SlowlyDebuff are one asset, so editing
        // either one changes both.
        pc.SlowlyDebuff = slowArrow.GetComponent<ArrowController>().debuff = slowly;
        pc.BersRage = rage;
        pc.BersCombatMad = mad;
        pc.BersVampHP = vamp;
        pc.mp_seal = seal = seal ?? Effect<Debuff>("MpSeal", d => d.debuffType = DebuffTypes.MP_Seal);
        pc.necroRune_Spawner = runeSpawner = runeSpawner ?? Make.Prefab("NecroRune_Spawner", p => p.AddComponent<SpriteRenderer>());
        pc.necroRune_Blood = runeBlood = runeBlood ?? Rune("NecroRune_Blood", DebuffTypes.NecroLife);
        pc.necroRune_Ressurection = runeRes = runeRes ?? Rune("NecroRune_Ressurection", DebuffTypes.NecroRessurection);

        // the warrior's blocks and bleeding, the wizard's control, the necromancer's fire and summons, the stun of shield and explosion hits
        pc.shield_Mirror = mirror = mirror ?? Effect<Buff>("ShieldMirror", b => { b.buffType = BuffTypes.DamageMirror; b.OnUseGo = particles; });
        pc.shield_PushOnDamage = push = push ?? Effect<Buff>("ShieldPush", b => { b.buffType = BuffTypes.PushOnEnemyAttack; b.OnUseGo = particles; });
        pc.shield_UndeadStun = undeadStun = undeadStun ?? Effect<Buff>("ShieldUndeadStun", b => { b.buffType = BuffTypes.UndeadStunOnAttack; b.OnUseGo = particles; });
        pc.shield_DamageMod = damageMod = damageMod ?? Effect<Buff>("ShieldDamageMod", b => b.buffType = BuffTypes.DamageModMulti);
        // Bleeding lasts 3 s and stun 1 s. Every other effect keeps the default 6 s of Effect.
        pc.BloodDebuff = blood = blood ?? Effect<Debuff>("BloodDebuff", d => d.debuffType = DebuffTypes.Bleeding, 3f);
        ch.stuning = stun = stun ?? Effect<Debuff>("Stun", d => d.debuffType = DebuffTypes.Stun, 1f);
        pc.controlParticles = particles;
        pc.ctrl_icon = Make.Sprite("ControlIcon");
        pc.ctrl_effect = control = control ?? Effect<Buff>("Control", b => b.buffType = BuffTypes.Control);
        pc.necroFire = Make.Go("NecroFire", pc.transform, false);
        skeletonArcher = skeletonArcher ?? Floors.MobPrefab("skeletonArcher", 10f, 2f, Mob.MobClassess.undead, arrow);
        zombie = zombie ?? Floors.MobPrefab("zombie", 18f, 3f, Mob.MobClassess.undead);
        // Three archer slots and four zombie slots, each filled with the same prefab.
        pc.SkeletonArchers = new[] { skeletonArcher, skeletonArcher, skeletonArcher };
        pc.Zombies = new[] { zombie, zombie, zombie, zombie };
    }

    static void State(Animator anim, string state, string method, object argument)
    {
        anim.MapTrigger(state, state);
        anim.AddStateEvent(state, method, argument);
    }

    /// <summary>
    /// This is a trigger with no gravity and the network components. It is registered under its
    /// name, so it can be loaded back by that name.
    /// </summary>
    static GameObject Projectile(string name, float radius, bool explode)
    {
        return Make.Prefab(name, p =>
        {
            p.AddComponent<SpriteRenderer>();
            p.AddComponent<Rigidbody2D>().gravityScale = 0f;
            CircleCollider2D col = p.AddComponent<CircleCollider2D>();
            col.isTrigger = true;
            col.radius = radius;
            ArrowController a = Kit.Serialized(p.AddComponent<ArrowController>());
            // The mask sets one bit per layer index. For example, layers 8 and 9 would give 256 |
            // 512 = 768.
            a.obstacles = (1 << Layers.Walls) | (1 << Layers.Obstacles);
            a.explOnDestr = explode;
            a.debuffChance = 20f;
            p.AddComponent<BoltEntity>().gameObject.AddComponent<ArrowPhotonController>();
            Resources.Register(name, p);
        });
    }

    /// <summary>
    /// The rune's Debuff is built before the prefab so the zone can refer to it. The zone has
    /// removeOnExit set and belongs to the player faction.
    /// </summary>
    static GameObject Rune(string name, DebuffTypes type)
    {
        Debuff effect = Effect<Debuff>(name, d => { d.debuffType = type; d.value = 1f; });
        return Make.Prefab(name, p =>
        {
            p.AddComponent<SpriteRenderer>();
            CircleCollider2D col = p.AddComponent<CircleCollider2D>();
            col.isTrigger = true;
            col.radius = 1.5f;
            DeBuffZone zone = p.AddComponent<DeBuffZone>();
            zone.effect = effect;
            zone.removeOnExit = true;
            zone.parentFaction = c.Factions.player;
        });
    }

    /// <summary>A buff or debuff asset named, titled and iconed by its name, lasting time seconds.</summary>
    public static T Effect<T>(string name, System.Action<T> fill, float time = 6f) where T : ScriptableObject
    {
        T e = ScriptableObject.CreateInstance<T>();
        e.name = name;
        fill(e);
        if (e is Buff b)
        {
            // timeReal starts equal to time.
            b.time = b.timeReal = time;
            b.icon = Make.Sprite(name);
            b.Custom_TitleEN = b.Custom_TitleRU = name;
            b.Custom_DescrEN = b.Custom_DescrRU = "";
        }
        if (e is Debuff d)
        {
            d.time = d.timeReal = time;
            d.icon = Make.Sprite(name);
            d.Custom_TitleEN = d.Custom_TitleRU = name;
            d.Custom_DescrEN = d.Custom_DescrRU = "";
        }
        return e;
    }
}
