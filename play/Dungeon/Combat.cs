// The combat props of the dungeon scenes: elixirs, traps, poison clouds, water, regen springs and doors.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public static class Combat
{
    static SO_ItemUsable elixir;
    static Debuff poison;
    static GameObject spikes, cloud, spring, door;
    static TileBase water;

    /// <summary>A generated floor's traps and terrain: spikes (from floor 2, or by chance), poison clouds (below floor 3), doors of the miniboss room; on the water floor, shallow water over the floor by noise, at half speed.</summary>
    public static void Floor(c.MapTypes type, Generation gen)
    {
        gen.trapsObjects1 = new[] { Spikes };
        gen.trapsObjects2 = new[] { Cloud };
        gen.doors = new[] { Door };
        if (type != c.MapTypes.WATERDUNG)
            return;
        if (water == null)
        {
            water = ScriptableObject.CreateInstance<Tile>();
            water.name = "water";
        }
        gen.randomTile = new List<RandomGenTile> { new RandomGenTile { tile = water, chance = 0.4f, customSpeed = 0.5f, surfaceType = FloorSurfaceTypes.Water } };
        gen.tilemap_FloorTop.gameObject.AddComponent<TilemapCollider2D>().isTrigger = true;
        gen.tilemap_FloorTop.gameObject.AddComponent<TilemapTrigger_CustomMoveSpeed>().customStepSounds = new AudioClip[0];
    }

    /// <summary>The class parts of a player prefab: the archer's hiding and the berserker's leap (DarkOn state, event ChangeAlpha), the necromancer's summoning (WizHeal state, event WizEvent(2)) and skeletons.</summary>
    public static void Arm(PlayerController pc, Animator anim, CharacterClasses cls)
    {
        ClassKit.Arm(pc, anim, cls);
        if (cls == CharacterClasses.ARCHER || cls == CharacterClasses.BERSERKER)
        {
            anim.MapTrigger("DarkOn", "DarkOn");
            anim.AddStateEvent("DarkOn", "ChangeAlpha");
        }
        if (cls == CharacterClasses.NECROM)
        {
            anim.MapTrigger("WizHeal", "WizHeal");
            anim.AddStateEvent("WizHeal", "WizEvent", 2);
            GameObject skeleton = Floors.Mobs[1];
            pc.Skeletons = new[] { skeleton, skeleton, skeleton, skeleton };
        }
    }

    /// <summary>A usable elixir of strength: a timed damage buff with its icon.</summary>
    public static SO_ItemUsable Elixir
    {
        get
        {
            if (elixir == null)
            {
                Buff buff = ScriptableObject.CreateInstance<Buff>();
                buff.name = "StrengthElixirBuff";
                buff.buffType = BuffTypes.damageMod;
                buff.value = 0.2f;
                buff.time = 10f;
                buff.timeReal = 10f;
                buff.icon = Make.Sprite("StrengthElixirBuff");
                buff.Custom_TitleEN = buff.Custom_TitleRU = "Strength";
                buff.Custom_DescrEN = buff.Custom_DescrRU = "";
                elixir = ItemAssets.Item<SO_ItemUsable>("elixir_str", "Elixir of strength", 60, ItemsClasses.Usable);
                elixir.effect = buff;
            }
            return elixir;
        }
    }

    /// <summary>The poison of the clouds: 3 damage a second for 5 s.</summary>
    public static Debuff Poison
    {
        get
        {
            if (poison == null)
            {
                poison = ScriptableObject.CreateInstance<Debuff>();
                poison.name = "PoisonDebuff";
                poison.debuffType = DebuffTypes.Poison;
                poison.value = 3f;
                poison.time = 5f;
                poison.timeReal = 5f;
                poison.icon = Make.Sprite("PoisonDebuff");
                poison.Custom_TitleEN = poison.Custom_TitleRU = "Poison";
                poison.Custom_DescrEN = poison.Custom_DescrRU = "";
            }
            return poison;
        }
    }

    /// <summary>Floor spikes (TrapSpikesTrigger, base damage 5).</summary>
    public static GameObject Spikes
    {
        get
        {
            if (spikes == null)
            {
                spikes = Make.Prefab("TrapSpikes", p =>
                {
                    p.AddComponent<SpriteRenderer>();
                    p.AddComponent<BoxCollider2D>().isTrigger = true;
                    p.AddComponent<TrapSpikesTrigger>().damage = 5f;
                });
                Resources.Register(spikes.name, spikes);
            }
            return spikes;
        }
    }

    /// <summary>A poison cloud (PoisonTrigger) poisoning players and living mobs.</summary>
    public static GameObject Cloud
    {
        get
        {
            if (cloud == null)
            {
                cloud = Make.Prefab("PoisonCloud", p =>
                {
                    p.AddComponent<SpriteRenderer>();
                    CircleCollider2D col = p.AddComponent<CircleCollider2D>();
                    col.isTrigger = true;
                    col.radius = 1f;
                    PoisonTrigger trigger = p.AddComponent<PoisonTrigger>();
                    trigger.UsePoisoning = true;
                    trigger.AttackDebuff = Poison;
                    trigger.classes = new List<Mob.MobClassess> { Mob.MobClassess.animal, Mob.MobClassess.humanoid };
                });
                Resources.Register(cloud.name, cloud);
            }
            return cloud;
        }
    }

    /// <summary>A healing spring (HealthRegen, 5 HP a second).</summary>
    public static GameObject Spring
    {
        get
        {
            if (spring == null)
                spring = Make.Prefab("HealthSpring", p =>
                {
                    CircleCollider2D col = p.AddComponent<CircleCollider2D>();
                    col.isTrigger = true;
                    col.radius = 1f;
                    p.AddComponent<HealthRegen>().speed = 5f;
                });
            return spring;
        }
    }

    /// <summary>A door (Door) with its opened and closed looks; needKey locks it.</summary>
    public static GameObject Door
    {
        get
        {
            if (door == null)
                door = Make.Prefab("Door", p =>
                {
                    CircleCollider2D col = p.AddComponent<CircleCollider2D>();
                    col.isTrigger = true;
                    col.radius = 0.8f;
                    Door d = p.AddComponent<Door>();
                    d.Opened = Make.Go<SpriteRenderer>("Opened", p.transform).gameObject;
                    GameObject closed = Make.Go("Closed", p.transform);
                    closed.layer = Layers.Obstacles;
                    closed.AddComponent<SpriteRenderer>();
                    closed.AddComponent<BoxCollider2D>();
                    d.Closed = closed;
                });
            return door;
        }
    }
}
