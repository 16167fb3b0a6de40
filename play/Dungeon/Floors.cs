// The dungeon scenes: generated floors (GenerationManager + Generation), boss arenas and side rooms, with their prefabs and tiles.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void RegisterDungeon()
    {
        Add("floor_catacombs", () => Floors.Generated(c.MapTypes.CATACOMBS));
        Add("floor_crypt", () => Floors.Generated(c.MapTypes.PALACE));
        Add("floor_prison", () => Floors.Generated(c.MapTypes.PRISON));
        Add("floor_tomb", () => Floors.Generated(c.MapTypes.TOMB));
        Add("floor_waterDung", () => Floors.Generated(c.MapTypes.WATERDUNG));
        Add("floor_ruins", () => Floors.Generated(c.MapTypes.RUINs));
        Add("floor_dirtDung", () => Floors.Generated(c.MapTypes.DIRT_DUNG));
        foreach (string name in new[] { "floor_catacombsBoss", "floor_prisonBoss", "floor_waterDungBoss", "_shop", "_ambush", "_ambush2", "_treasury1", "_treasury3", "_tutorial_light", "_miniBoss_BUTCHER", "_miniBoss_JACK", "_miniBoss_JACK_Hunter" })
        {
            string scene = name;
            Add(scene, () => Floors.Arena(scene));
        }
    }
}

public static partial class GameAssets
{
    static partial void RegisterDungeon()
    {
        Resources.Register("Prefabs/UIs/_PopupDamage", Kit.Popup);
        Resources.Register(Floors.Stairs.name, Floors.Stairs);
        Resources.Register(Floors.Barrel.name, Floors.Barrel);
        foreach (GameObject mob in Floors.Mobs)
            Resources.Register(mob.name, mob);
    }
}

public static class Floors
{
    static GameObject stairs, barrel, shadow;
    static GameObject[] mobs;
    static TileBase floorTile, wallTile;
    static Tile floorMini, wallMini, bgMini;

    /// <summary>The stairs down (UO_Stairs, tag Stairs), made by the generation by name.</summary>
    public static GameObject Stairs
    {
        get
        {
            if (stairs == null)
                stairs = Make.Prefab("Stairs", p =>
                {
                    p.tag = "Stairs";
                    p.AddComponent<SpriteRenderer>();
                    CircleCollider2D col = p.AddComponent<CircleCollider2D>();
                    col.isTrigger = true;
                    col.radius = 0.5f;
                    p.AddComponent<UO_Stairs>();
                    p.AddComponent<UsableObject>();
                    p.AddComponent<BoltEntity>().gameObject.AddComponent<UsableObjectPhotonController>();
                });
            return stairs;
        }
    }

    /// <summary>A breakable barrel (Container).</summary>
    public static GameObject Barrel
    {
        get
        {
            if (barrel == null)
                barrel = Make.Prefab("Barrel", p =>
                {
                    p.layer = Layers.Destructible;
                    p.AddComponent<SpriteRenderer>();
                    p.AddComponent<CircleCollider2D>().radius = 0.3f;
                    Container box = Kit.Serialized(p.AddComponent<Container>());
                    box.hp = 3f;
                    box.price = 10f;
                    GameObject gold = Resources.Load<GameObject>("_DropGold");
                    if (gold)
                        box.coinsDrop.Add(gold);
                    p.AddComponent<BoltEntity>().gameObject.AddComponent<ContainerNetworkController>();
                });
            return barrel;
        }
    }

    /// <summary>The generated floors' locations with their floors (those before a boss end at 5, the others go on), where the floors' mobs live.</summary>
    public static readonly List<LocationData> MobLocations = new List<LocationData>
    {
        new LocationData(Locations.catacombs, 1, 5), new LocationData(Locations.crypt, 1, 99), new LocationData(Locations.prison, 1, 5), new LocationData(Locations.tomb, 1, 99),
        new LocationData(Locations.waterDung, 1, 5), new LocationData(Locations.ruins, 1, 99), new LocationData(Locations.dirtDung, 1, 99)
    };

    /// <summary>The mobs of the floors: a rat and a skeleton (AIController + Mob), then the bosses.</summary>
    public static GameObject[] Mobs
    {
        get
        {
            if (mobs == null)
            {
                mobs = new[] { MobPrefab("rat", 8f, 2f, global::Mob.MobClassess.animal), MobPrefab("skeleton", 14f, 3f, global::Mob.MobClassess.undead) };
                foreach (GameObject mob in mobs)
                    mob.GetComponent<global::Mob>().locations.AddRange(MobLocations);
            }
            return mobs;
        }
    }

    /// <summary>A mob fighting in melee, or shooting the arrow given (its Arch state calls ArchEvent) from afar.</summary>
    public static GameObject MobPrefab(string id, float hp, float damage, global::Mob.MobClassess cls, GameObject arrow = null)
    {
        return Make.Prefab("Mob_" + id, p =>
        {
            p.layer = Layers.Mobs;
            Make.Go<SpriteRenderer>("Sprite", p.transform);
            Rigidbody2D rb = p.AddComponent<Rigidbody2D>();
            rb.gravityScale = 0f;
            p.AddComponent<CircleCollider2D>().radius = 0.2f;
            Animator anim = p.AddComponent<Animator>();
            anim.runtimeAnimatorController = new RuntimeAnimatorController { name = "Mob_" + id };
            Fighter(anim);
            if (arrow)
            {
                anim.MapTrigger("Arch", "Arch");
                anim.AddStateEvent("Arch", "ArchEvent");
                p.AddComponent<Pathfinding.AIPath>(); // a shooter keeps its distance along the path
            }
            global::Mob mob = p.AddComponent<global::Mob>();
            mob.creatureID = id;
            mob.faction = c.Factions.Monster;
            mob.mobClass = cls;
            mob.SetBaseStats(hp, 10f);
            mob.attackDamage = damage;
            mob.attackCD = 1f;
            mob.XP_price = 10;
            mob.mobPrice = 10;
            Kit.Serialized(mob);
            mob.Coins = Resources.Load<GameObject>("_DropGold");
            mob.dropItems.AddRange(new SO_Item[] { ItemAssets.Sword, ItemAssets.Helmet, ItemAssets.Potion, Combat.Elixir });
            mob.dropTrash.AddRange(new SO_Item[] { ItemAssets.Bones, ItemAssets.Idol, UsableKit.Torch });
            mob.dropTrash.AddRange(ItemAssets.Finds);
            mob.bloodParticle = Make.Prefab("BloodParticle_" + id, b => b.AddComponent<SpriteRenderer>());
            mob.stuningParticles = Make.Prefab("StunParticles_" + id, b => b.AddComponent<SpriteRenderer>());
            AIController ai = Kit.Serialized(p.AddComponent<AIController>());
            ai.targets = (1 << Layers.Player) | (1 << Layers.Pets) | (1 << Layers.Mobs); // the faction check keeps each side off its own
            ai.obstaclesLayer = (1 << Layers.Walls) | (1 << Layers.Obstacles);
            ai.speed_move = 4f;
            ai.behaviorsList = new List<AIController.BEHAVIORS> { arrow ? AIController.BEHAVIORS.COMBAT_DISTANCE : AIController.BEHAVIORS.COMBAT_MELEE };
            ai.arrowGo = arrow;
            ai.AttackDebuff = Combat.Poison; // what a poison upper's hit gives
            p.AddComponent<BoltEntity>().gameObject.AddComponent<CreaturePhotonController>();
        });
    }

    /// <summary>A melee fighter's parts: the strike states that call AttackEvent, and the RangeTrigger its AIController sees through.</summary>
    public static void Fighter(Animator anim)
    {
        Bosses.Strikes(anim, "AttackEvent", "Attack", "AttackSlow", "AttackStr");
        GameObject range = Make.Go("RangeTrigger", anim.transform);
        range.transform.localScale = new Vector3(8f, 8f, 1f); // a sight of 4 from a circle of 0.5: the map editor's overlap check (InEditor_Manager.CheckColls) probes each collider's own radius
        CircleCollider2D trigger = range.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        trigger.radius = 0.5f;
        range.AddComponent<RangeTrigger>();
    }

    static void Tiles()
    {
        if (floorTile != null)
            return;
        floorTile = NewTile<Tile>("floor");
        wallTile = NewTile<Tile>("wall");
        floorMini = NewTile<Tile>("floorMinimap");
        wallMini = NewTile<Tile>("wallMinimap");
        bgMini = NewTile<Tile>("bgMinimap");
        shadow = Make.Prefab("Shadow", p => p.AddComponent<SpriteRenderer>());
    }

    static T NewTile<T>(string name) where T : TileBase
    {
        T tile = ScriptableObject.CreateInstance<T>();
        tile.name = name;
        return tile;
    }

    /// <summary>A generated floor: the kit, the tilemaps, and the GenerationManager with the Generation of its map type.</summary>
    public static GameManager Generated(c.MapTypes type)
    {
        Tiles();
        GameManager gm = Kit.Gameplay();
        Transform grid = Make.Go<Grid>("Grid").transform;
        grid.position = new Vector3(-0.5f, -0.5f); // cell (x, y) centred on (x, y), where Generation puts the player, mobs, shadows and breakable walls
        Tilemap floor = Map("Floor", grid);
        Tilemap top = Map("FloorTop", grid);
        Tilemap walls = Map("Walls", grid);
        walls.gameObject.layer = Layers.Walls;
        walls.gameObject.AddComponent<TilemapCollider2D>();
        CompositeCollider2D composite = walls.gameObject.AddComponent<CompositeCollider2D>();
        Tilemap minimap = Map("Minimap", grid);

        GameObject genGo = Make.Go("Generation", gm.transform);
        GenerationManager manager = genGo.AddComponent<GenerationManager>();
        manager.mapType = type;
        manager.width = manager.height = type == c.MapTypes.PALACE ? 40 : 30; // a palace keeps 8 cells clear at each edge: a first room in a corner of 30 has no side for a neighbour
        manager.roomsCount = 8;
        Generation gen = Kit.Serialized(type == c.MapTypes.PALACE ? genGo.AddComponent<GeneratePalace>() : (Generation)genGo.AddComponent<GenerateCatacombs>());
        gen.tilemap_Floor = floor;
        gen.tilemap_FloorTop = top;
        gen.tilemap_Walls = walls;
        gen.tilemap_Minimap = minimap;
        gen.compositeCollider = composite;
        gen.shadowsContainer = Make.Go("Shadows").transform;
        gen.shadowPrefab = shadow;
        gen.ResacnPathOnStart = false;
        gen.floorTile = floorTile;
        gen.wallsTile = wallTile;
        gen.floorMinimap = floorMini;
        gen.wallsMinimap = wallMini;
        gen.bgMinimap = bgMini;
        gen.characters = Kit.Characters;
        gen.stairs = Stairs;
        Bosses.Heroes(type, gen);
        LevelLists level = new LevelLists();
        level.mobsList.AddRange(Mobs);
        gen.monstersLevelLists = new[] { level };
        gen.destrObjects1 = new List<GameObject> { Barrel };
        SavesKit.Floor(gm, gen);
        gen.Altars = UsableKit.Altars;
        Props.Floor(gm, gen);
        Combat.Floor(type, gen);
        return gm;
    }

    /// <summary>A hand-made scene (boss arena, side room, tutorial): one room, the player at its centre, the stairs at its end.</summary>
    public static GameManager Arena(string scene)
    {
        Tiles();
        GameManager gm = Kit.Gameplay();
        Transform grid = Make.Go<Grid>("Grid").transform;
        grid.position = new Vector3(-0.5f, -0.5f); // cell (x, y) centred on (x, y), as on the generated floors
        Tilemap floor = Map("Floor", grid);
        Tilemap walls = Map("Walls", grid);
        walls.gameObject.layer = Layers.Walls;
        walls.gameObject.AddComponent<TilemapCollider2D>();
        for (int x = -8; x <= 8; x++)
            for (int y = -6; y <= 6; y++)
            {
                bool edge = x == -8 || x == 8 || y == -6 || y == 6;
                (edge ? walls : floor).SetTile(new Vector3Int(x, y, 0), edge ? wallTile : floorTile);
            }
        GenerationManager manager = Make.Go<GenerationManager>("Generation", gm.transform);
        manager.generateOnStart = false;
        manager.useCustomCP = true;
        manager.customCharacterPosition = new Vector2(-5, 0);
        manager.gameObject.AddComponent<Generation>().characters = Kit.Characters;
        gm.gameObject.AddComponent<DungeonSaving>();
        Object.Instantiate(Stairs, new Vector3(6, 0), Quaternion.identity).name = "Stairs";
        if (scene.StartsWith("_treasury")) SavesKit.Treasury(GameObject.Find("Stairs"));
        if (scene.StartsWith("_treasury")) Treasury();
        if (scene == "_shop") ItemsKit.Shop(gm);
        UsableKit.Room(scene);
        if (scene == "_tutorial_light") InterfaceKit.TutorialLevel(manager);
        if (scene.StartsWith("_ambush")) Ambush();
        StatsKit.Arena(scene);
        Props.Room(scene, floor, walls);
        Bosses.Arena(scene, gm);
        foreach (SavingObject saved in Object.FindObjectsOfType<SavingObject>())
            if (!saved.GetComponent<Creature>())
                Object.DestroyImmediate(saved); // the room's own stairs, gates, altars: brought back from a save (LoadObjects adds the saved objects to the scene's), it keeps them as built
        return gm;
    }

    // the ambush's mobs: three random mobs of the region (RandomMob), made as the room starts, saved with the room
    static void Ambush()
    {
        foreach (GameObject mob in Mobs)
            SavesKit.Saved(mob);
        foreach (Vector3 at in new[] { new Vector3(2, 3), new Vector3(4, 0), new Vector3(2, -3) })
        {
            RandomMob spot = Kit.Serialized(Make.Go<RandomMob>("RandomMob"));
            spot.transform.position = at;
            foreach (List<GameObject> list in new[] { spot.catacombsMobs, spot.cryptMobs, spot.prisonMobs, spot.tombMobs, spot.waterDungMobs, spot.ruinsMobs, spot.grottoMobs })
                list.AddRange(Mobs);
        }
    }

    // the treasury's manager (LM_TreasuryManager): greets with the dungeon's name; its two locked doors open by OpenDoorLeft/OpenDoorRight
    static void Treasury()
    {
        LM_TreasuryManager lm = Make.Go<LM_TreasuryManager>("TreasuryManager");
        lm.doorLeft = UsableKit.Door(new Vector2(-7, 5), lm.transform, true);
        lm.doorLeft.name = "DoorLeft";
        lm.doorRight = UsableKit.Door(new Vector2(7, 5), lm.transform, true);
        lm.doorRight.name = "DoorRight";
    }

    static Tilemap Map(string name, Transform grid)
    {
        Tilemap map = Make.Go<Tilemap>(name, grid);
        map.gameObject.AddComponent<TilemapRenderer>();
        return map;
    }
}
