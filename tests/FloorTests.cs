// Dungeon floors beyond generation and stairs: bad generation, palace, props, re-skinned tilemaps, walls, stairs of hand-made scenes, gates, minimap.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class FloorTests
{
    /// <summary>
    /// Every scene here starts with the "input" pref at 3. The caller's prefs run after it and can
    /// override it. Ten frames then let the scene settle before any check.
    /// </summary>
    static void Start(string scene, System.Action<string> prefs = null)
    {
        World.Start(scene, d => { PlayerPrefs.SetInt("input", 3); if (prefs != null) prefs(d); });
        World.Frames(10);
    }

    /// <summary>
    /// The player is moved onto the usable and given three frames so it is in reach before E is
    /// pressed. The thirty frames after let the use play out.
    /// </summary>
    static void Use(Component usable)
    {
        GameManager.Instance.Player_Mine(true).transform.position = usable.transform.position;
        World.Frames(3);
        Commands.Key("E", 1); // the use key (PlayerActions.Confirm)
        World.Frames(30);
    }

    [Theory]
    [InlineData("floor_catacombsBoss", "floor_prison")]
    [InlineData("floor_prisonBoss", "floor_waterDung")]
    [InlineData("floor_waterDungBoss", "floor_ruins")]
    [InlineData("_tutorial_light", "floor_catacombs")]
    public void StairsOfHandMadeScenesLeadOn(string scene, string next)
    {
        Start(scene);
        BossAI boss = Object.FindObjectOfType<BossAI>(); // a boss floor's stairs show when its boss dies
        if (boss) { boss.GetComponent<Mob>().SetDamage(1e6f); World.Frames(30); }
        if (scene == "_tutorial_light") GameManager.Instance.BossArena = true; // its stairs come after its boss fight (KillBossStart): no random detour
        Use(Object.FindObjectOfType<UO_Stairs>());
        // The tutorial's stairs open a class choice, and the scene only changes once a class is
        // picked.
        if (scene == "_tutorial_light")
            Assert.True(Commands.Click("ClassChoice_0"));
        World.Frames(200);
        // Both the saved location and the loaded scene must be the next floor.
        Assert.Equal(next, FileBasedPrefs.GetString("loc"));
        Assert.Equal(next, World.Scene);
        Assert.Equal(scene == "_tutorial_light" ? 1 : 0, FileBasedPrefs.GetInt("tutorialComplete"));
    }

    [Fact]
    public void FloorWithoutRoomForStairsIsGeneratedAgain()
    {
        // This calls World.Start directly, not Start, because Start would run the frames that
        // build the floor before the generator could be changed.
        World.Start("floor_catacombs", d => PlayerPrefs.SetInt("input", 3));
        Generation gen = Object.FindObjectOfType<Generation>();
        gen.WasGetBoolMap = true; // a map handed in (as from the host) holds no rooms: no room for stairs
        gen.floor = new Floor(36, 36);
        List<string> log = new List<string>();
        // The log sink is swapped so the warning can be read. The finally block puts the old sink
        // back even if a frame throws.
        System.Action<string> sink = Debug.Sink;
        Debug.Sink = log.Add;
        try { World.Frames(10); } finally { Debug.Sink = sink; }
        Assert.Contains("!!! WARNING: BAD GENERATION", log);
        // After the bad build the floor is generated anew, not from a handed-in map.
        Assert.False(gen.WasGetBoolMap);
        Assert.Single(Object.FindObjectsOfType<UO_Stairs>());
        Assert.Single(Object.FindObjectsOfType<PlayerController>());
        Assert.Equal(gen.floorTile, gen.tilemap_Floor.GetTile(Vector3Int.FloorToInt(GameManager.Instance.Player_Mine(true).transform.position)));
    }

    [Fact]
    public void PalaceFloorHasRoomsJoinedByDoorsWithStartAndStairsRooms()
    {
        Start("floor_crypt");
        Generation gen = Generation.Instance;
        Assert.IsType<GeneratePalace>(gen);
        PalaceRoom[] rooms = Object.FindObjectsOfType<PalaceRoom>();
        Assert.True(rooms.Length > 1);
        UO_Door[] doors = Object.FindObjectsOfType<UO_Door>();
        Assert.NotEmpty(doors);
        Assert.All(doors, d => Assert.Equal(Floor.TileTypes.floor, gen.floor.GetTile(d.transform.position)));
        PalaceRoom start = RoomAt(rooms, GameManager.Instance.Player_Mine(true).transform.position);
        PalaceRoom end = RoomAt(rooms, Object.FindObjectOfType<UO_Stairs>().transform.position);
        Assert.True(start && end && start != end);
        // Two mobs are expected for each room.
        Assert.Equal(2 * rooms.Length, GameManager.Instance.mobsCount);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Each room's bounds are widened by one tile on every side, so a position on its edge or in a
    /// doorway still counts. This gives null if no room holds the point, and the first match if
    /// rooms overlap.
    /// </summary>
    static PalaceRoom RoomAt(PalaceRoom[] rooms, Vector2 p)
    {
        return rooms.FirstOrDefault(r => p.x >= r.room.x1 - 1 && p.x <= r.room.x2 + 1 && p.y >= r.room.y1 - 1 && p.y <= r.room.y2 + 1);
    }

    [Fact]
    public void HandMadeRoomsOnFloor6KeepTheFloor5ShrineAndPlaceTheirRandomProps()
    {
        ObjectFloorRequired[] shrines = new ObjectFloorRequired[0];
        for (int i = 0; i < 60 && shrines.Length == 0; i++) // at the generation's own chances about one floor in five holds one
        {
            Start("floor_catacombs", d => PlayerPrefs.SetInt("curDeep", 6));
            shrines = Object.FindObjectsOfType<ObjectFloorRequired>();
        }
        Assert.NotEmpty(shrines);
        Assert.NotNull(World.Find("_DropOldKey"));
        // Only the floor-5 shrine is left active among each shrine's objects.
        Assert.All(shrines, s => Assert.Equal(new[] { "Shrine_5" }, s.objects.Where(o => o.obj.activeSelf).Select(o => o.obj.name)));
        // Each RandomChild keeps exactly one child. RandomChest and RandomMob are gone once their
        // props are placed.
        Assert.All(Object.FindObjectsOfType<RandomChild>(), r => Assert.Equal(1, r.transform.childCount));
        Assert.Empty(Object.FindObjectsOfType<RandomChest>());
        Assert.Empty(Object.FindObjectsOfType<RandomMob>());
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData("floor_prison", "wall_prison", "floor_prison")]
    [InlineData("floor_nowhere", "wall_crypt", "floor_crypt")]
    public void SideRoomTilemapsTakeTheRegionsTiles(string loc, string wall, string floor)
    {
        // The side room takes its tiles from the saved location. A location without tiles of its
        // own, like floor_nowhere, gets the crypt's.
        Start("_ambush", d => FileBasedPrefs.SetString("loc", loc));
        Tilemap walls = GameObject.Find("Walls").GetComponent<Tilemap>();
        Tilemap floors = GameObject.Find("Floor").GetComponent<Tilemap>();
        Assert.All(walls.GetTilesBlock(walls.cellBounds).Where(t => t), t => Assert.Equal(wall, t.name));
        Assert.All(floors.GetTilesBlock(floors.cellBounds).Where(t => t), t => Assert.Equal(floor, t.name));
        Assert.Equal(56, walls.transform.childCount); // a shadow under each wall tile
    }

    [Fact]
    public void BreakingAWallClearsItsTileAndMinimap()
    {
        DestroyableWall wall = null;
        // This tries up to ten floors. If none has a fitting wall, wall stays null and the next
        // use of it throws.
        for (int i = 0; i < 10 && !wall; i++)
        {
            Start("floor_catacombs");
            Generation g = Generation.Instance; // walls near the border are tougher (DestroyableWall.Awake)
            // a floor built twice (its corridors failed) leaves the first build's walls in the SpriteOverrideManager
            wall = Object.FindObjectsOfType<DestroyableWall>().FirstOrDefault(w => w.transform.position.x > 8 && w.transform.position.x < g.sizeX - 8 && w.transform.position.y > 9 && w.transform.position.y < g.sizeY - 9
                && SpriteOverrideManager.Instance.dictionary.ContainsValue(w.GetComponent<SpriteOverride>()));
        }
        Generation gen = Generation.Instance;
        Vector3Int cell = Vector3Int.RoundToInt(wall.transform.position);
        Assert.Equal(Floor.TileTypes.destr, gen.floor.GetTile(cell.x, cell.y));
        World.Frames(60); // a second after the walls start, each takes the sprite of its place in its block
        Assert.StartsWith("destrWall_", wall.GetComponent<SpriteRenderer>().sprite.name);
        // First throws if no side of the wall is floor, so the player always stands on floor to
        // swing.
        Vector3Int side = new[] { Vector3Int.left, Vector3Int.right, Vector3Int.down, Vector3Int.up }.First(d => gen.floor.GetTile(cell.x + d.x, cell.y + d.y) == Floor.TileTypes.floor);
        Character p = GameManager.Instance.Player_Mine(true);
        p.Immortal = true; // a mob of a near room could kill him while he swings, and the floor would load again
        // The loop ends early once the wall is destroyed, since a destroyed Unity object tests
        // false. Stamina is refilled before each swing so no swing is skipped.
        for (int i = 0; i < 12 && wall; i++) // the player's swings (mouse button) at the wall beside him
        {
            p.transform.position = cell + side;
            p.ST_cur = p.ST_max;
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(cell));
            Commands.Key("Mouse0", 2);
            World.Frames(40);
        }
        Assert.False(wall);
        Assert.Equal(Floor.TileTypes.floor, gen.floor.GetTile(cell.x, cell.y));
        Assert.Null(gen.tilemap_Walls.GetTile(cell));
        Assert.Equal(gen.floorMinimap, gen.tilemap_Minimap.GetTile(cell));
    }

    [Fact]
    public void BreakingAWallBeamBreaksTheWallBehindIt()
    {
        DestroyWall_Beam beam = null;
        for (int i = 0; i < 10 && !beam; i++)
        {
            Start("floor_catacombs", d => PlayerPrefs.SetInt("curDeep", 3));
            beam = Object.FindObjectOfType<DestroyWall_Beam>();
        }
        Generation gen = Generation.Instance;
        // The wall held up by the beam is one unit against its right vector.
        Vector3Int cell = Vector3Int.RoundToInt(beam.transform.position - beam.transform.right);
        Assert.Equal(Floor.TileTypes.wall, gen.floor.GetTile(cell.x, cell.y));
        beam.GetComponentInChildren<Container>().SetDamage(5f, true);
        World.Frames(2);
        Assert.False(beam);
        Assert.Equal(Floor.TileTypes.floor, gen.floor.GetTile(cell.x, cell.y));
        Assert.Null(gen.tilemap_Walls.GetTile(cell));
        Assert.Equal(gen.floorMinimap, gen.tilemap_Minimap.GetTile(cell));
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(4, false)]
    [InlineData(5, true)]
    public void GateWithAnUnmetConditionIsRemoved(int raids, bool stays)
    {
        Start("_ambush", d => FileBasedPrefs.SetInt("maxRaids", raids));
        Assert.Equal(stays, World.Find("VeteransGate") != null);
    }

    // the ambush as a floor's detour leaves it (prevLocation): its region's mobs; through the veterans' gate to the
    // treasury and back, the room as it was left (a mob killed, the player's HP), its return gate to the floor
    [Fact]
    public void SideRoomComesBackAsLeftAfterAGateTrip()
    {
        Start("_ambush", d => { FileBasedPrefs.SetInt("maxRaids", 5); PlayerPrefs.SetString("prevLocation", "floor_catacombs"); });
        Mob[] mobs = Object.FindObjectsOfType<Mob>();
        Assert.Equal(3, mobs.Length);
        Assert.Equal(3, GameManager.Instance.mobsCount);
        mobs[0].SetDamage(1e6f);
        Character p = GameManager.Instance.Player_Mine(true);
        p.HP_cur = 13f;
        World.Frames(2);
        // A snapshot of the mobs left after one is killed, to compare with the room once it is
        // back.
        string left = Mobs();
        Random.InitState(0); // no random detour on the way
        Use(World.Find("VeteransGate").transform);
        World.Frames(200);
        Assert.Equal("_treasury3", World.Scene);
        Use(World.Find("ReturnGate").transform);
        World.Frames(200);
        Assert.Equal("_ambush", World.Scene);
        Assert.Equal(left, Mobs());
        Assert.Equal(13, (int)p.HP_cur);
        // The return from the treasury leaves no pending load behind.
        Assert.Equal(0, FileBasedPrefs.GetInt("NeedLoading", 0));
        Use(World.Find("ReturnGate").transform);
        World.Frames(200);
        Assert.Equal("floor_catacombs", World.Scene);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Mobs are sorted by name and position, so the order FindObjectsOfType returns doesn't matter.
    /// </summary>
    static string Mobs()
    {
        return string.Join(" ", Object.FindObjectsOfType<Mob>().Select(m => m.name + (Vector2)m.transform.position).OrderBy(s => s));
    }

    [Fact]
    public void MinimapFogTakesThePlayersPosition()
    {
        Start("floor_catacombs", d => { FileBasedPrefs.SetInt("bld_map", 1); FileBasedPrefs.SetInt("RTB_state", 1); });
        GameObject fog = GameManager.Instance.rightBar.FOW_go;
        Vector3 stairs = Object.FindObjectOfType<UO_Stairs>().transform.position;
        GameManager.Instance.Player_Mine(true).transform.position = stairs;
        World.Frames(1);
        Assert.True(fog.activeInHierarchy);
        // The fog shader takes the player's x in its first component and y in its third.
        Assert.Equal(new Vector4(stairs.x, 0f, stairs.y, 0f), fog.GetComponent<Renderer>().sharedMaterial.GetVector("_Player0_Pos"));
    }

    [Fact]
    public void MinimapZoomsOutTo17AndTheArrowHidesNearTheStairs()
    {
        Start("floor_catacombs", d => { FileBasedPrefs.SetInt("bld_map", 1); FileBasedPrefs.SetInt("RTB_state", 1); });
        // Twenty clicks is more than the zoom range needs; the size stops at 17.
        for (int i = 0; i < 20; i++)
            Assert.True(Commands.Click("MinimapZoomOut"));
        Assert.Equal(17f, MinimapController.Instance.GetComponentInChildren<Camera>().orthographicSize);
        // The arrow is checked only after every mob is dead.
        for (int k = 0; k < 10 && GameManager.Instance.mobsGo.Count > 0; k++) // a hero may take several hits
        {
            foreach (GameObject mob in GameManager.Instance.mobsGo.ToArray())
                mob.GetComponent<Creature>().SetDamage(10000f, 10, true, null, true, true);
            World.Frames(10);
        }
        World.Frames(60);
        GameObject arrow = Object.FindObjectOfType<UIArrowToTarget>().transform.Find("Arrow").gameObject;
        Assert.True(arrow.activeSelf);
        GameManager.Instance.Player_Mine(true).transform.position = Object.FindObjectOfType<UO_Stairs>().transform.position;
        World.Frames(2);
        Assert.False(arrow.activeSelf);
    }
}
