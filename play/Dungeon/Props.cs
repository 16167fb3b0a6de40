// Floor props: palace rooms and doors, hand-made rooms with random props, breakable walls, re-skinned tilemaps, side-room gates, minimap zoom and the arrow to the stairs.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Tilemaps;

public static class Props
{
    static GameObject door, particles, arrow;
    static PalaceRoom[] palaceRooms;
    static ManualRoomChances[] manualRooms;
    static GameObject destrWall, beam, chains;
    static Dictionary<string, TileBase> tiles = new Dictionary<string, TileBase>();

    /// <summary>A generated floor's extras: palace rooms and door, hand-made rooms, breakable walls, wall beams and chains, the arrow to the stairs.</summary>
    public static void Floor(GameManager gm, Generation gen)
    {
        GeneratePalace palace = gen as GeneratePalace;
        if (palace)
        {
            palace.palaceRooms = PalaceRooms;
            palace.doorPrefab = Door;
        }
        gen.AllManualRooms = ManualRooms;
        gen.DestrWalls = DestrWall;
        gen.useDestrWalls = true;
        gen.storeDestrData = true;
        gen.trapsOnWalls = new[] { Beam };
        gen.decorOnWalls = new List<GameObject> { Chains };
        gm.DirArrowPrefab = Arrow;
        Minimap();
    }

    /// <summary>A hand-made scene's extras: side rooms take the region's tiles, the side trips' return and veterans' gates.</summary>
    public static void Room(string scene, Tilemap floor, Tilemap walls)
    {
        Minimap();
        if (!scene.StartsWith("_") || scene == "_tutorial_light")
            return;
        AutoLocationTilemap auto = walls.gameObject.AddComponent<AutoLocationTilemap>();
        auto.tile_catacombs = Tile("wall_catacombs");
        auto.tile_crypt = Tile("wall_crypt");
        auto.tile_prison = Tile("wall_prison");
        auto.tile_tomb = Tile("wall_tomb");
        auto.tile_waterDung = Tile("wall_waterDung");
        auto.tile_borderlands = Tile("wall_borderlands");
        auto.tile_grotto = Tile("wall_grotto");
        auto.shadowsPrefab = Particles;
        GenerateContextTilemap context = floor.gameObject.AddComponent<GenerateContextTilemap>();
        context.tile_Catacombs = Tile("floor_catacombs");
        context.tile_Crypt = Tile("floor_crypt");
        context.tile_Prison = Tile("floor_prison");
        context.tile_Garden = Tile("floor_garden");
        context.tile_Hill = Tile("floor_hill");
        context.tile_Borderlands = Tile("floor_borderlands");
        Gate("ReturnGate", new Vector2(-6, -5), null, 0).GetComponent<UO_Move_to_Location>()._returnToDungeon = true;
        if (scene != "_treasury3" && !scene.StartsWith("_miniBoss")) // not into itself, nor out of a boss fight (the arena's stairs stand hidden until its boss dies)
            Gate("VeteransGate", new Vector2(6, -5), "maxRaids", 5).GetComponent<UO_Move_to_Location>().targetSceneID = "_treasury3";
    }

    static GameObject Gate(string name, Vector2 position, string condition, int value)
    {
        GameObject go = Object.Instantiate(SavesKit.Gate, position, Quaternion.identity);
        go.name = name;
        UO_Move_to_Location gate = go.GetComponent<UO_Move_to_Location>();
        gate.condition_str = condition;
        gate.condition_int = value;
        return go;
    }

    // the minimap's zoom buttons on the right top bar's minimap tab, and the drag-and-scroll view of the full map
    static void Minimap()
    {
        UI_RightTopBar rtb = Object.FindObjectOfType<UI_RightTopBar>(true);
        if (!rtb || rtb.transform.Find("RTB_bar_minimap/MinimapZoomOut"))
            return;
        Transform bar = rtb.transform.Find("RTB_bar_minimap");
        Make.Button("MinimapZoomIn", bar, () => rtb.MinimapZoom(true), "+");
        Make.Button("MinimapZoomOut", bar, () => rtb.MinimapZoom(false), "-");
        Make.Button("MinimapFull", bar, rtb.ShowFullMap, "Map");
        Make.Go<MinimapMove>("MapView", rtb.MapFullscreen.transform).translateSpeed = 0.05f;
        Make.Button("MapClose", rtb.MapFullscreen.transform, () => rtb.ShowMapScreen(false), "X");
    }

    static TileBase Tile(string name)
    {
        if (!tiles.ContainsKey(name))
        {
            Tile tile = ScriptableObject.CreateInstance<Tile>();
            tile.name = name;
            tiles[name] = tile;
        }
        return tiles[name];
    }

    static GameObject Particles
    {
        get
        {
            if (particles == null)
                particles = Make.Prefab("Dust", p => p.AddComponent<SpriteRenderer>());
            return particles;
        }
    }

    /// <summary>The palace door (UO_Door): closed blocks the way, opened lets through.</summary>
    static GameObject Door
    {
        get
        {
            if (door == null)
                door = Make.Prefab("PalaceDoor", p =>
                {
                    p.AddComponent<SpriteRenderer>();
                    CircleCollider2D trigger = p.AddComponent<CircleCollider2D>();
                    trigger.isTrigger = true;
                    trigger.radius = 0.8f;
                    p.AddComponent<UsableObject>().disableButtonOnUse = false;
                    UO_Door d = p.AddComponent<UO_Door>();
                    d.Title_EN = d.Title_RU = "Door";
                    d.Opened = Make.Go("Opened", p.transform, false);
                    d.Closed = Make.Go("Closed", p.transform);
                    d.Closed.layer = Layers.Door;
                    d.Closed.AddComponent<BoxCollider2D>();
                    p.AddComponent<BoltEntity>().gameObject.AddComponent<UsableObjectPhotonController>();
                });
            return door;
        }
    }

    /// <summary>Two palace rooms with a door in the middle of each side, each holding a skeleton, a rat and a barrel: a square hall and a long gallery.</summary>
    static PalaceRoom[] PalaceRooms
    {
        get
        {
            if (palaceRooms == null)
                palaceRooms = new[] { NewPalaceRoom("Hall", 7, 7), NewPalaceRoom("Gallery", 9, 5) };
            return palaceRooms;
        }
    }

    static PalaceRoom NewPalaceRoom(string name, int x, int y)
    {
        PalaceRoom room = null;
        Make.Prefab("PalaceRoom_" + name, p =>
        {
            room = p.AddComponent<PalaceRoom>();
            room.sizeX = x;
            room.sizeY = y;
            room.DoorNorth = room.DoorSouth = x / 2;
            room.DoorEst = room.DoorWest = y / 2;
            room.StartPosition = room.StairsPosition = new Vector2(x / 2, y / 2);
            RoomMob(Floors.Mobs[1], new Vector3(x / 2 - 1, y / 2 - 1), p.transform);
            RoomMob(Floors.Mobs[0], new Vector3(1 - x / 2, 1 - y / 2), p.transform);
            Object.Instantiate(Floors.Barrel, new Vector3(1 - x / 2, y / 2 - 1), Quaternion.identity, p.transform).name = "Barrel";
        });
        return room;
    }

    // a mob placed in a room: its level from the floor, counted by the GameManager when it wakes
    static void RoomMob(GameObject prefab, Vector3 position, Transform room)
    {
        GameObject mob = Object.Instantiate(prefab, position, Quaternion.identity, room);
        mob.name = prefab.name;
        mob.GetComponent<Mob>().autoSetLvl = true;
        mob.GetComponent<AIController>().autoAddToGM = true;
    }

    /// <summary>The hand-made room of the catacombs, a door in the middle of each side: a shrine by floor (1/5/10), an urn left by chance, one of two statues, a chest by depth, a random mob, the old key (a unique drop), a healing spring.</summary>
    static ManualRoomChances[] ManualRooms
    {
        get
        {
            if (manualRooms != null)
                return manualRooms;
            PalaceRoom room = null;
            Make.Prefab("ManualRoom_Shrine", p =>
            {
                room = p.AddComponent<PalaceRoom>();
                room.sizeX = room.sizeY = 7;
                room.DoorNorth = room.DoorEst = room.DoorSouth = room.DoorWest = 3; // without a door on a side no corridor joins it, and the floor generates again
                room.canBeStairsRoom = true;
                room.StairsPosition = new Vector2(3, 3);
                room.StartPosition = new Vector2(3, 1);
                ObjectFloorRequired shrine = Make.Go<ObjectFloorRequired>("Shrine", p.transform);
                foreach (int floor in new[] { 10, 1, 5 })
                    shrine.objects.Add(new ObjFloorReqHolder { obj = Make.Go("Shrine_" + floor, shrine.transform), minFloor = floor });
                Make.Go<ObjectWithChance>("Urn", p.transform).chance = 0.5f;
                RandomChild statues = Make.Go<RandomChild>("Statues", p.transform);
                statues.objects = new[]
                {
                    new WeightedRandom_GameObject { item = Make.Go("Statue_Knight", statues.transform), value = 50f },
                    new WeightedRandom_GameObject { item = Make.Go("Statue_Angel", statues.transform), value = 50f }
                };
                RandomChest chest = Make.Go<RandomChest>("RandomChest", p.transform);
                chest.transform.localPosition = new Vector3(-2, 2);
                chest.objects = new List<GenerationObject> { new GenerationObject { minDeep = 1, obj = Floors.Barrel }, new GenerationObject { minDeep = 10, obj = SavesKit.Chest } };
                RandomMob mob = Kit.Serialized(Make.Go<RandomMob>("RandomMob", p.transform));
                mob.transform.localPosition = new Vector3(2, -2);
                mob.catacombsMobs.AddRange(Floors.Mobs);
                Object.Instantiate(Resources.Load<GameObject>("_DropOldKey"), new Vector3(2, 2), Quaternion.identity, p.transform).name = "_DropOldKey";
                Object.Instantiate(Combat.Spring, new Vector3(-2, -2), Quaternion.identity, p.transform).name = "HealthSpring";
            });
            manualRooms = new[] { new ManualRoomChances { room = room, value = 1f } };
            return manualRooms;
        }
    }

    /// <summary>A breakable wall (DestroyableWall) standing on a thick wall's tile.</summary>
    static GameObject DestrWall
    {
        get
        {
            if (destrWall == null)
            {
                destrWall = Make.Prefab("DestrWall", p =>
                {
                    p.layer = Layers.Destructible; // a destructible obstacle: hides what is behind it (Controller.destrObstaclesLayer), struck by the attacks' targets
                    p.AddComponent<SpriteRenderer>();
                    p.AddComponent<BoxCollider2D>();
                    DestroyableWall wall = Kit.Serialized(p.AddComponent<DestroyableWall>());
                    Set(wall, "HP", 3f);
                    Set(wall, "damageParticles", Particles);
                    Set(wall, "destroyParticles", Particles);
                    // a block of breakable walls joins: each takes the sprite of its place in the block (SpriteOverride)
                    SpriteOverride join = p.AddComponent<SpriteOverride>();
                    foreach (FieldInfo f in typeof(SpriteOverride).GetFields())
                        f.SetValue(join, new[] { Make.Sprite("destrWall_" + f.Name) });
                });
                Resources.Register(destrWall.name, destrWall);
            }
            return destrWall;
        }
    }

    /// <summary>A beam on a wall (DestroyWall_Beam), a saved object of the floor: its prop (a Container taking its parent down) breaks the wall behind it.</summary>
    static GameObject Beam
    {
        get
        {
            if (beam == null)
                beam = Make.Prefab("WallBeam", p =>
                {
                    DestroyWall_Beam b = p.AddComponent<DestroyWall_Beam>();
                    b.particlesOnDestroy = Particles;
                    b.spawnOnDestroy = new GameObject[0];
                    b.targetsLayer = (1 << Layers.Player) | (1 << Layers.Mobs) | (1 << Layers.Destructible);
                    GameObject prop = Make.Go("BeamProp", p.transform);
                    prop.layer = Layers.Destructible;
                    prop.AddComponent<SpriteRenderer>();
                    prop.AddComponent<BoxCollider2D>();
                    Container box = Kit.Serialized(prop.AddComponent<Container>());
                    box.hp = 3f;
                    box.DestroyParent = true;
                    box.canBeDestroyedByTrap = false;
                    SavesKit.Saved(p);
                });
            return beam;
        }
    }

    /// <summary>Chains hanging on the walls (Generation.decorOnWalls), made again with the floor: objects on walls fall with their wall.</summary>
    static GameObject Chains
    {
        get
        {
            if (chains == null)
                chains = Make.Prefab("WallChains", p => p.AddComponent<SpriteRenderer>());
            return chains;
        }
    }

    /// <summary>The arrow to the stairs once the floor is cleared (UIArrowToTarget).</summary>
    static GameObject Arrow
    {
        get
        {
            if (arrow == null)
                arrow = Make.Prefab("DirArrow", p =>
                {
                    p.AddComponent<UIArrowToTarget>();
                    Make.Go<SpriteRenderer>("Arrow", p.transform);
                });
            return arrow;
        }
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}
