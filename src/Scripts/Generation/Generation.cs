/*
 * Builds a dungeon floor as a grid of tile types, draws it onto tilemaps, and fills it with the
 * player, stairs, monsters, traps, containers and decorations. In room mode, GenerateWalls places
 * rectangular or prefab rooms and joins them with corridors, FinilizeFloor normalizes and paints
 * the grid, and BuildOtherForRooms populates the rooms; RandomGen is a second populator that
 * scatters content over free cells. BuildFloor must run before any placement, because it allocates
 * the occupieds grid and the cell lists that placement reads and marks. Joining clients receive
 * the grid through SetFloorFromServer and rebuild it in WaitWhileFloorGenerate; DestroyTile later
 * edits cells, shadows and cached wall objects.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Serialization;
using Bolt;
using Bolt.Matchmaking;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Random = UnityEngine.Random;
using JalleTro;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Extensions;

/// <summary>
/// Scene component that owns the generated floor. Init stores it in the static Instance, and
/// RestartGeneration clears everything it built before running the manager's pipeline again.
/// </summary>
public class  Generation : MonoBehaviour {
	#region Parameters

	[Header("Tilemaps")]
	public Tilemap tilemap_Floor;
	public Tilemap tilemap_FloorTop;
	public Tilemap tilemap_Walls;
	public Tilemap tilemap_Minimap;

	[Header("Creatures")]
	public GameObject[] characters;
	/// <summary>
	/// Mob pools per depth. The pool at index curDeep - 1 is used, and any depth at or past the
	/// array length uses the last pool. Init strips null prefabs from every pool before generation
	/// picks from them.
	/// </summary>
	public LevelLists[] monstersLevelLists;
	/// <summary>
	/// Extra pool used with an 8% chance per spawned mob at any depth, when it has entries.
	/// </summary>
	public LevelLists GenerateOnAnyFloor;
	/// <summary>
	/// Candidate prefab rooms; an empty array turns prefab-room mode off in GenerateWalls.
	/// </summary>
	public ManualRoomChances[] AllManualRooms;
		
	[Space]
	[Header("Palace Rooms")]
	public float changeOfAltGeneration = 0.5f;
	/// <summary>
	/// In prefab-room mode, the probability that each room after the first is a prefab room instead
	/// of a random rectangle.
	/// </summary>
	public float changeOfManualRoom = 0.1f;

	/// <summary>
	/// Probability that each RandomMob found inside prefab rooms stays active; BuildOtherForRooms
	/// deactivates the rest.
	/// </summary>
	public float chanceOfEnemy = 0.4f;

	/// <summary>
	/// Chance, per eligible floor cell beside a wall, of placing a usable wall object instead of
	/// plain wall decor in BuildDecorations.
	/// </summary>
	public float ChanceOfUsableObjectsOnWalls = 0.2f;
	
	[Space]
	[Header("Walls")]
	public TileBase wallsTile;
	/// <summary>
	/// When set, wall cells use this rule tile in place of wallsTile.
	/// </summary>
	public RuleTile wallsTileFull;
	public TileBase floorTile;
	public TileBase bgTile;

	/// <summary>
	/// When true, floorTile is also painted under wall cells.
	/// </summary>
	public bool generateFloorUnderWalls;

	[Space]
	public Tile wallsMinimap;
	public Tile floorMinimap;
	public Tile bgMinimap;

	/// <summary>
	/// Prefab spawned on destr cells when useDestrWalls is set; otherwise destr cells are drawn as
	/// ordinary walls.
	/// </summary>
	public GameObject DestrWalls;
	public bool useDestrWalls; 


	[Space]
	public GameObject[] wallsObj;
	public GameObject[] floorObj;
	public GameObject[] bgObj;

	[Space]
	[SerializeField]
	[Header("Objects")]
	public GameObject stairs;

	[SerializeField]
	public GameObject[] doors;

	[SerializeField]
	public GameObject[] MonsterHeroes;
	[SerializeField]
	public GameObject[] MonsterHeroes_OnWall;

	[SerializeField]
	[FormerlySerializedAs("Altars")]
	public List<GameObject> Altars;
	public GameObject[] AltarsOnWall;

	[SerializeField]
	public GameObject[] Gates;

	[SerializeField]
	public GameObject[] UsableObjectsOnWalls;

	[Header("Destr Objects")]
	[FormerlySerializedAs("destrObjects1")]
	public List<GameObject> destrObjects1;
	[FormerlySerializedAs("destrObjects2")]
	public List<GameObject> destrObjects2;
	[FormerlySerializedAs("destrObjects3")]
	public List<GameObject> destrObjects3;

	public GameObject[] destrObjectsOnWall_1;
	public GameObject[] destrObjectsOnWall_2;
	public GameObject[] destrObjectsOnWall_3;
	/// <summary>
	/// Free-standing objects placed at a random multiple of 45 degrees instead of facing a wall.
	/// </summary>
	public GameObject[] destrObjectRandomRotation90;

	[Header("Traps")]
	public GameObject[] trapsObjects1;
	public GameObject[] trapsObjects2;
	public GameObject[] trapsOnWalls;
	/// <summary>
	/// Wall traps placed on a checked wall midpoint by BuildOtherForRoomsBase, which reserves the
	/// 3x3 cells around each one.
	/// </summary>
	public GameObject[] trapsOnWalls_x3;

	[Header("Decorations")]
	[FormerlySerializedAs("randomTile")]
	public List<RandomGenTile> randomTile;
	[FormerlySerializedAs("decorations")]
	public List<GameObject> decorations;
	[FormerlySerializedAs("decorOnWalls")]
	public List<GameObject> decorOnWalls;

	[Space]
	[Header("Other")]
	public bool generateBackground;

    /// <summary>
    /// Logical cell grid; the tilemaps and all placement decisions are derived from it.
    /// </summary>
    public Floor floor;
    /// <summary>
    /// Grid size in cells, set by GenerateWalls or taken from the received floor in
    /// WaitWhileFloorGenerate.
    /// </summary>
    public int sizeX, sizeY;

    public GenerationManager GenerManager;

	[SerializeField]
    bool[,] occupieds;
    /// <summary>
    /// Room adjacency matrix, room count by room count, filled by GenerateCorridorsCoroutine and
    /// read by IsConnected.
    /// </summary>
    bool[,] Graph;

	/// <summary>
	/// Rooms in creation order. Room 0 is never a prefab room; in room mode it holds the player
	/// start and is the origin of the stairs-room distance search.
	/// </summary>
	protected List<Room> rooms = new List<Room>();
	/// <summary>
	/// Cell paths recorded by GenerateCorridorsCoroutine; GenerateWalls carves them into floor only
	/// after the rooms are connected.
	/// </summary>
	List<List<Vector2>> corridors = new List<List<Vector2>>();

	/// <summary>
	/// RandomMob components gathered from instantiated prefab rooms and resolved after all rooms
	/// are built.
	/// </summary>
	private List<RandomMob> randomMobsTempList = new List<RandomMob>();
	/// <summary>
	/// Index in rooms of the room that received the stairs.
	/// </summary>
	private int stairsRoomIndex;

	[Serializable]
	[SerializeField]
	public class Room {
		public int x1;
		public int x2;
		public int y1;
		public int y2;
		public bool[,] map;

		/// <summary>
		/// Danger score added by BuildCreatures for traps and mobs; BuildEnvironment uses it to
		/// pick the container tier.
		/// </summary>
		public int price;
		/// <summary>
		/// Prefab layout when this is a prefab room, otherwise null. Its door offsets and its start
		/// and stairs positions are relative to x1 and y1.
		/// </summary>
		public PalaceRoom manualRoom;

		/// <summary>
		/// Counts that ReBuildRoomsContent uses to decide whether a room needs more containers or
		/// mobs.
		/// </summary>
		public int containersCount;
		public int monstersCount;

		public int Length;
		public int Height;

		/// <summary>
		/// Room this one was joined to; null means it is not linked yet. GenerateCorridors and
		/// GenerateCorridorsCoroutine start corridors only from rooms that are still null here.
		/// </summary>
		public Room neighbour;
		public int S {
			get { return (x2 - x1) * (y2 - y1);}
		}
        /// <summary>
        /// Midpoint of the span. For x1 = 10 and x2 = 17 it is 13.5, which callers truncate to cell
        /// 13.
        /// </summary>
        public float centerX {
			get { return ((float)x1 + (float)x2) / 2f;}
		}
        public float centerY {
			get { return ((float)y1 + (float)y2) / 2f;}
		}
		public Vector2 Center {
			get { return new Vector2(centerX, centerY);}
		}

		/// <summary>
		/// The second and fourth arguments are sizes, not end coordinates: Room(10, 7, 20, 5) gives
		/// x1 = 10, x2 = 17, y1 = 20, y2 = 25, Length 7 and Height 5.
		/// </summary>
		public Room(int x1, int x2, int y1, int y2) {
			this.x1 = x1;
			this.x2 = x1 + x2;
			this.y1 = y1;
			this.y2 = y1 + y2;
			this.Length = x2;
			this.Height = y2;
			this.map = new bool[x2,y2];
			neighbour = null;

			containersCount = 0;
			monstersCount = 0;
		}
	
	}

    /// <summary>
    /// Returns true if the ObjectsOnWall dictionary has at least one entry.
    /// </summary>
    public bool HasObjectsOnWallCache {
        get { return objectsOnWallCache != null && objectsOnWallCache.Count > 0; }
    }

    /// <summary>
    /// Returns the live list stored for the cell, or null when the cache is missing or has no entry
    /// there.
    /// </summary>
    public List<GameObject>GetObjectsOnWallCache(Vector2Int position) { return objectsOnWallCache != null && objectsOnWallCache.ContainsKey(position) ? objectsOnWallCache[position] : null; }
    /// <summary>
    /// Returns the shadow object recorded for the cell, or null when none was stored.
    /// </summary>
    public GameObject GetDestroyableWallsCache(Vector2Int position) { 
        return destroyableWallsCache != null && destroyableWallsCache.ContainsKey(position) ? destroyableWallsCache[position] : null;
    }
    
    /// <summary>
    /// Removes the entry at the given position from the destroyable walls cache
    /// </summary>
    /// <param name="position">The position of the wall tile</param>
    public void RemoveDestroyableWallsCache(Vector2Int position)
    { 
        if(destroyableWallsCache != null && destroyableWallsCache.ContainsKey(position)) {
            destroyableWallsCache.Remove(position);
        }
    }

    /// <summary>
    /// Set by Init to the most recently initialized generator.
    /// </summary>
    public static Generation Instance;
	
    /// <summary>
    /// When true, GenerateWalls keeps the current floor instead of building a new layout;
    /// RestartGeneration sets it back to false.
    /// </summary>
    public bool WasGetBoolMap;
	public GameObject stairsOnThisFloor;

    private bool debugGeneration;
    /// <summary>
    /// When true, CreateTile records wall shadows in destroyableWallsCache, and plain wall shadows
    /// also in shadowsList.
    /// </summary>
    public bool storeDestrData;
    /// <summary>
    /// Objects placed on walls, keyed by the wall tile position.
    /// </summary>
	public Dictionary<Vector2Int, List<GameObject>> objectsOnWallCache;
    /// <summary>
    /// Shadow objects created for wall tiles, keyed by the tile position.
    /// </summary>
	public Dictionary<Vector2Int, GameObject> destroyableWallsCache;

	/// <summary>
	/// Reseeds Unity's random generator from the tick count, so layouts differ between runs. It
	/// then sets Instance, creates both wall caches, finds the GenerationManager on the same
	/// object, and falls back to a GameManager among the parents when none is registered. Finally
	/// it removes null prefabs from every depth pool.
	/// </summary>
	public void Init() {
		Random.InitState(Environment.TickCount);
        if (debugGeneration) {
			ConsoleProDebug.Watch("Generation Init", $"Init");

        }

        Instance = this;
		objectsOnWallCache = new Dictionary<Vector2Int, List<GameObject>>();
		destroyableWallsCache = new Dictionary<Vector2Int, GameObject>();
		GenerManager = GetComponent<GenerationManager>();
        if(!GameManager.Instance) {
			GameManager.Instance = GetComponentInParent<GameManager>();
		}
		for (int i = 0; i < monstersLevelLists.Length; i++) {
			monstersLevelLists[i].mobsList.RemoveAll(item => item == null);
		}		
	}

	public bool restarted = false;

    /// <summary>
    /// A full reset of the map, everything is cleared,
    /// game objects, mobs are removed from the scene, and after that it's generated completely.
    /// </summary>
    public void RestartGeneration() {
        restarted = true;
		// Tilemap cells are cleared over the old floor's extent first, because that extent is gone
		// once floor is set to null.
		if(floor != null)
		{
			for(int i = 0; i < floor.GetWidth(); i++)
			{
				for(int j = 0; j < floor.GetHeight(); j++)
				{
					ClearTile(i,j);
				}
			}
		}
        floor = null;
		rooms.Clear();
        
        WasGetBoolMap = false;

		// Removes every child object, such as shadows and the objects parented here when offline.
		if(transform.childCount > 0) {
			for(int i = transform.childCount - 1; i >= 0; i--) {
				Destroy(transform.GetChild(i).gameObject);
			}
		}

		// Mobs, containers and stairs are searched for across the whole scene, because networked
		// ones are not parented to this object.
		Mob[] mobs = FindObjectsOfType<Mob>();
		if(mobs.Length > 0) {
			for(int i = mobs.Length - 1; i >= 0; i--) {
				Destroy(mobs[i].gameObject);
			}
		}

		Container[] containers = FindObjectsOfType<Container>();
		if(containers.Length > 0) {
			for(int i = containers.Length - 1; i >= 0; i--) {
				Destroy(containers[i].gameObject);
			}
		}

		UO_Stairs uO_Stairs = FindObjectOfType<UO_Stairs>();
		if(uO_Stairs) {
			Destroy(uO_Stairs.gameObject);
		}

		// Clears the GameManager's mob registries, so counts such as mobsGo.Count, which
		// BuildCreatures uses to cap spawns, start again from zero.
		if(GameManager.Instance) {
			GameManager.Instance.mobsAI.Clear();
			GameManager.Instance.mobsGo.Clear();
			GameManager.Instance.mobsGoAlt.Clear();
			GameManager.Instance.mobsCount = 0;
		}

        GenerManager.GenerateFunction();
    }

	/// <summary>
	/// Client side: stores the floor the server sent as cell positions, then copies the server's
	/// floor depth into curDungLvl and the curDeep preference, which the depth rules here read.
	/// </summary>
	public void SetFloorFromServer(int sizeX, int sizeY, Vector2[] positions) {
		Debug.Log("Generate : GET SetFloorFromServer");
		floor = new Floor(sizeX, sizeY);
		floor.SetPositionsArray(positions);

		GameManager.Instance.curDungLvl = DungeonNetworkManager.Instance.state.FloorDeep;
		PlayerPrefs.SetInt("curDeep", GameManager.Instance.curDungLvl);
	}	
	/// <summary>
	/// Works like the positions overload, but the grid arrives as a serialized bool[,] whose
	/// dimensions give the floor size.
	/// </summary>
	public void SetFloorFromServer(byte[] bytes) {
		Debug.Log("Generate : GET SetFloorFromServer");
		var boolMap = bytes.Deserialize<bool[,]>();
		floor = new Floor(boolMap.GetLength(0), boolMap.GetLength(1));
		floor.SetBoolMap(boolMap);
		
		GameManager.Instance.curDungLvl = DungeonNetworkManager.Instance.state.FloorDeep;
		PlayerPrefs.SetInt("curDeep", GameManager.Instance.curDungLvl);
	}

	/// <summary>
	/// Coroutine for a joining client. It requests the dungeon and, outside static locations, waits
	/// for the floor, then builds it locally. It then waits until a character has been placed,
	/// moves the local player near the cached spawn point, and announces that player.
	/// </summary>
	public IEnumerator WaitWhileFloorGenerate(bool waitFloor) {
		Debug.Log($"WaitWhileFloorGenerate - waitFloor: {waitFloor}");
		if(waitFloor) {
            var scene = SceneManager.GetActiveScene().name;
            GlobalEventListener_Dungeon.SendEvent_ForceDungRequest();
            if (LobbyManager.CheckStaticLocation(scene) == false)
			{
				// Polls every 0.1 s. After 61 polls (about 6 s) the request is sent again and
				// fails drops to -10, so later requests go out every 71 polls.
				int fails = 0;
                while (floor == null || floor.GetWidth() == 0) {
                    fails++;
                    Debug.Log("Generate : wait for floor...");
                    yield return new WaitForSecondsRealtime(0.1f);
					if(fails > 60) {
						GlobalEventListener_Dungeon.SendEvent_ForceDungRequest();
						fails = -10;
					}
                }
            
				Debug.Log("Generate : get data from master");
				if(GameManager.Instance.WG == null) {
					GameManager.Instance.WG = GameManager.Instance.GetComponent<WorldGrid>();
				}
				sizeX = floor.GetWidth();
				sizeY = floor.GetHeight();

				GameManager.Instance.WG.InitGrid(sizeX, sizeY);

				// The received grid is normalized before it is painted, the same way FinilizeFloor
				// handles locally built floors.
				floor.NormalizeMap();
				BuildFloor(floor);
			}
        }

        // Moves the player to the server's spawn point early, so it is already near the map while
        // waiting.
        if (GameManager.Instance.Player_Mine(true) && GlobalEventListener_Dungeon.CachedSpawnPosition != Vector2.zero) {
			GameManager.Instance.Player_Mine(true).transform.position = GlobalEventListener_Dungeon.CachedSpawnPosition;
		}

		// CharacterHasMoved is set by CreateCharacter, so this waits until the generator reached
		// through GenerationManager has placed a character.
		while (!GenerationManager.Instance.GEN.CharacterHasMoved) {
			Debug.Log("Generate : wait for server player...");
			yield return new WaitForSecondsRealtime(0.25f);
		}

        Debug.Log("Generate : Server player was founded!. Try create own player");
        Debug.Log("target player position: " + GameManager.Instance.Player_Server().transform.position);

		if (GameManager.Instance.Player_Mine(true) && GlobalEventListener_Dungeon.CachedSpawnPosition != Vector2.zero) {
			
            // Draws points at distance 1 around the spawn (a normalized point from inside the unit
            // circle). It keeps drawing until a point is not inside an obstacle and a 0.4-unit ray
            // from the spawn toward it hits nothing.
            Vector2 tpos;
			do {
				tpos = GlobalEventListener_Dungeon.CachedSpawnPosition + Random.insideUnitCircle.normalized;
			} while(Physics2D.OverlapPoint(tpos, (int)GameManager.Instance.Player_Mine(true).ctrl.obstaclesLayer) || Physics2D.Raycast(GlobalEventListener_Dungeon.CachedSpawnPosition, tpos - GlobalEventListener_Dungeon.CachedSpawnPosition, 0.4f, (int)GameManager.Instance.Player_Mine(true).ctrl.obstaclesLayer));
			
			GameManager.Instance.Player_Mine(true).transform.position = tpos;
            // Also pushes the new position into the Bolt state transform.
            GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>().state.ForceTransform(GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>().state.CreatureTransform, GameManager.Instance.Player_Mine(true).transform.position);
			CameraController.Instance.transform.position = tpos;
		}


        // The stairs were spawned by the server, so they are found by tag instead of by reference.
        stairsOnThisFloor = GameObject.FindGameObjectWithTag("Stairs");
        GlobalEventListener_Dungeon.SendPlayerSpawnEntity(GameManager.Instance.Player_Mine(true).GetComponent<BoltEntity>());

        if (GenerManager) {
			GenerManager.WasGenerated = true;
		}


		// Schedules the shadow polygon rebuild 0.05 s later instead of running it this frame.
		Invoke("UpdateSFSS", 0.05f);
	}
	
	#endregion
	
	#region Generation

    /// <summary>
    /// Tries to place one room and returns false, leaving the grid unchanged, when it does not fit.
    /// The corner is drawn from 4 + roomsOffset up to three quarters of the map; with sizeX 60 and
    /// roomsOffset 2, x lies in 6 to 44.
    /// </summary>
    protected bool GenerateRoom() {
		if(debugGeneration) {
			ConsoleProDebug.Watch("Generate Room", $"Generate Room");

		}
		int x = Random.Range(4 + GenerManager.roomsOffset, sizeX - sizeX / 4);
		int y = Random.Range(4 + GenerManager.roomsOffset, sizeY - sizeY / 4);
		int xLength = 1;
		int yLength = 1;

		// A prefab room requires prefab-room mode, at least one room already placed (so room 0 is
		// always a rectangle), some candidates, and a roll under changeOfManualRoom.
		if(manualRoomsGeneration && rooms.Count > 0 && AllManualRooms != null && AllManualRooms.Length > 0 && Random.value < changeOfManualRoom) {
			var manualRoom = ManualRoomChances.GetRandomItem(AllManualRooms);
			xLength = manualRoom.sizeX;
			yLength = manualRoom.sizeY;
			
			// Rejects the prefab room if it would reach past the map edge together with its
			// margin.
			if(x + xLength + GenerManager.roomsOffset + 1 >= sizeX || y + yLength + GenerManager.roomsOffset >= sizeY + 1) {
				return false;
			}
			// The checked area is the room grown by roomsOffset + 1 on every side; any floor cell
			// in it means overlap or contact, so the attempt fails.
			for(int ix = x - GenerManager.roomsOffset - 1; ix < x + xLength + GenerManager.roomsOffset + 1; ix++) {
				for(int iy = y - GenerManager.roomsOffset - 1; iy < y + yLength + GenerManager.roomsOffset + 1 ; iy++) {
					if(floor.GetTile(ix, iy) == Floor.TileTypes.floor) {
						return false;
					}
				}			
			}

			floor.FillArea(x, xLength, y, yLength, Floor.TileTypes.floor);


			rooms.Add(new Room(x, xLength, y, yLength));
			// Links the room record and the chosen PalaceRoom both ways. Corridor, door and
			// content code look up door offsets and start or stairs positions through manualRoom.
			rooms[rooms.Count - 1].manualRoom = manualRoom;
			rooms[rooms.Count - 1].manualRoom.room = rooms[rooms.Count - 1];
		}
		else {
			// Random rectangle size: from an eighth to a fifth of the map, clamped to at least 5
			// and at most 7 to 9. With sizeX 60, Random.Range(7, 12) gives 7 to 11, so widths come
			// out as 7 to 9.
			xLength = Mathf.Clamp(Random.Range(sizeX / 8, sizeX / 5), 5, Random.Range(7, 10));
			yLength = Mathf.Clamp(Random.Range(sizeY / 8, sizeY / 5), 5, Random.Range(7, 10));
			
			if(x + xLength + GenerManager.roomsOffset >= sizeX || y + yLength + GenerManager.roomsOffset >= sizeY) {
				return false;
			}
			// Same overlap scan as for prefab rooms, but with a margin of roomsOffset only.
			for(int ix = x - GenerManager.roomsOffset; ix < x + xLength + GenerManager.roomsOffset; ix++) {
				for(int iy = y - GenerManager.roomsOffset; iy < y + yLength + GenerManager.roomsOffset ; iy++) {
					if(floor.GetTile(ix, iy) == Floor.TileTypes.floor) {
						return false;
					}
				}			
			}

			floor.FillArea(x, xLength, y, yLength, Floor.TileTypes.floor);

			rooms.Add(new Room(x, xLength, y, yLength));
		}
		return true;
	}

	/// <summary>
	/// Joins two rooms with an L-shaped corridor between their truncated centers: first along x on
	/// r1's row, then along y on r2's column. Only empty cells become floor. For centers (13, 22)
	/// and (30, 40) it carves x 14 to 30 at y 22, then y 23 to 40 at x 30. Finally it marks r1 as
	/// linked to r2.
	/// </summary>
	protected void CreateCorridor(Room r1, Room r2) {
		int x = 0;
		int y = 0;
		int xFinal = 0;
		int yFinal = 0;

		x = (int)r1.centerX;
		y = (int)r1.centerY;

		xFinal = (int)r2.centerX;
		yFinal = (int)r2.centerY;

		while(x != xFinal) {
			x += Mathf.Clamp(xFinal - x, -1, 1);
			if(floor.GetTile(x,y) == Floor.TileTypes.empty) {
				floor.SetTile(x, y, Floor.TileTypes.floor);
			}
		}

		while(y != yFinal) {
			y += Mathf.Clamp(yFinal - y, -1, 1);
			if(floor.GetTile(x,y) == Floor.TileTypes.empty) {
				floor.SetTile(x, y, Floor.TileTypes.floor);
			}
		}
		r1.neighbour = r2;
	}

    /// <summary>
    /// Every floor cell, gathered by BuildFloor; RandomEnemies draws spawn cells from it.
    /// </summary>
    private List<Vector2Int> availableTiles = new List<Vector2Int>();
	/// <summary>
	/// Floor cells whose whole 3x3 block is floor, gathered by BuildFloor; Gen2 draws player and
	/// stairs cells from it, so they are not placed against a wall.
	/// </summary>
	private List<Vector2Int> nonWallTiles = new List<Vector2Int>();

    /// <summary>
    /// Paints the floor onto the tilemaps and resets placement state: a fresh occupieds grid,
    /// optional removal of old children, and rebuilt availableTiles and nonWallTiles. Cells are
    /// scanned 10 past each edge, so the empty surround also gets background and minimap tiles.
    /// </summary>
    public void BuildFloor(Floor floor, bool destroyOld = true) {
		if(debugGeneration) {
			ConsoleProDebug.Watch("Build Floor", $"Build Floor");

		}

		occupieds = new bool[floor.GetWidth(), floor.GetHeight()];
		
    	if(destroyOld && transform.childCount > 0) {
			for(int i = transform.childCount - 1; i >= 0; i--) {
				Destroy(transform.GetChild(i).gameObject);
			}
		}		
		int offset = 10;
		
		availableTiles.Clear();
		nonWallTiles.Clear();

		for(int x = -offset; x < floor.GetWidth() + offset; x++) {
			for(int y = -offset; y < floor.GetHeight() + offset; y++) {
				if(floor.GetTile(x,y) == Floor.TileTypes.floor) {
					availableTiles.Add(new Vector2Int(x, y));
					
					// Checks the cell and its eight neighbours; any non-floor cell among them
					// keeps this cell out of nonWallTiles.
					bool isNot = false;
					for(int ix = -1; ix <= 1; ix++) {
						for(int iy = -1; iy <= 1; iy++) {
							if(floor.GetTile(x + ix, y + iy) != Floor.TileTypes.floor) {
								isNot = true;
							}
						}
					}
					if(isNot == false) {
						nonWallTiles.Add(new Vector2Int(x, y));
					}
				}

				CreateTile(x,y,floor.GetTile(x,y));
			}
		}
    }

	/// <summary>
	/// Chosen once per layout in GenerateWalls and read by GenerateRoom.
	/// </summary>
	private bool manualRoomsGeneration;
    /// <summary>
    /// Sets the map size from the manager plus a 6-cell border and depth bonuses, and prepares the
    /// WorldGrid. Unless a floor was already supplied, it then places rooms and connects them.
    /// Example: width 40 at depth 30 gives sizeX 46 + 8 = 54 and 10 extra rooms.
    /// </summary>
    public void GenerateWalls() {
		if(debugGeneration) {
			ConsoleProDebug.Watch("Generate Walls", $"Generate Walls");
		}

		sizeX = (int)GenerManager.width + 6;
		sizeY = (int)GenerManager.height + 6;

		// bigger maps on high lvls
		if(PlayerPrefs.GetInt("curDeep", 1) >= 50) {
			sizeX += 12;
			sizeY += 12;
			GenerManager.roomsCount += 15;
		}
		else if(PlayerPrefs.GetInt("curDeep", 1) >= 25) {
			sizeX += 8;
			sizeY += 8;
			GenerManager.roomsCount += 10;
		}
		else if(PlayerPrefs.GetInt("curDeep", 1) >= 10) {
			sizeX += 4;
			sizeY += 4;
			GenerManager.roomsCount += 5;
		}		

		if(GameManager.Instance.WG == null) {
			GameManager.Instance.WG = GameManager.Instance.GetComponent<WorldGrid>();
		}
		GameManager.Instance.WG.InitGrid(sizeX, sizeY);

		if (!WasGetBoolMap) {
			floor = new Floor(this.sizeX, this.sizeY);
			floor.ClearMap();
			rooms.Clear();

			manualRoomsGeneration = AllManualRooms.Length > 0 && Random.value < changeOfAltGeneration;

			int fail = 0;
			// A failed room attempt retries the same slot (i--). After failsMax failures,
			// placement stops with however many rooms fit.
			for (int i = 0; i < GenerManager.roomsCount; i++){
				if(fail >= GenerManager.failsMax) {
					break;
				}
				if (GenerateRoom() == false) {
					i--;
					fail++;
				}
			}
			// The adjacency matrix is sized to the final room count, so it must be created after
			// room placement.
			Graph = new bool[rooms.Count, rooms.Count];

			if(manualRoomsGeneration) {
				corridors = new List<List<Vector2>>();

                fail = 0;
				floor.NormalizeMap();
                // Corridor passes repeat until every room is reachable from room 0. A thrown
                // exception, or more than 10 passes, starts the whole layout over through a
                // recursive GenerateWalls call, builds that floor and returns.
                while (IsConnected() == false) {
                    fail++;
					try {
						GenerateCorridorsCoroutine();
					}
					catch(Exception ex) {
						Debug.LogWarning(ex);
						GenerateWalls();
						FinilizeFloor();
						return;
					}
	
					if(fail > 10) {
						GenerateWalls();
						FinilizeFloor();
						return;
					}
                }

				// Paths are carved only at this point; single-cell paths are skipped.
				foreach(var corridor in corridors) {
					if(corridor.Count > 1) {
						foreach(var pos in corridor) {
							floor.SetTile((int)pos.x, (int)pos.y, Floor.TileTypes.floor);
						}
					}
				}
			}
			else {
				// Rectangle mode links rooms with straight L-shaped corridors.
				GenerateCorridors();				
			}
		}
    }

	/// <summary>
	/// BuildFloor runs after NormalizeMap, so the painted tiles match the normalized grid.
	/// </summary>
	public void FinilizeFloor() {
		floor.NormalizeMap();
		BuildFloor(floor);
	}

	/// <summary>
	/// Chains rooms in list order: each room that is still unlinked is joined to the first other
	/// room that is also unlinked. With rooms A, B, C and D this draws A to B, B to C and C to D. D
	/// then finds no unlinked partner and keeps a null neighbour, but C already reaches it.
	/// </summary>
	public void GenerateCorridors() {
		Room curRoom;
		Room nearRoom;

		foreach(var room in rooms) {
			if(room.neighbour == null) {
				curRoom = room;

				foreach(var r in rooms) {
					if(r != room && r.neighbour == null) {
						nearRoom = r;
						CreateCorridor(curRoom, nearRoom);
						break;
					}
				}
			}
		}
	}

	#endregion

	#region Network

	/// <summary>
	/// Polls every 0.15 s for an object tagged Player, then moves or creates the character at its
	/// position.
	/// </summary>
	private IEnumerator WaitWhileHostLoad() {
		while(GameObject.FindGameObjectWithTag("Player") == null) {
			yield return new WaitForSecondsRealtime(0.15f);
		}
        CreateCharacter(GameObject.FindGameObjectWithTag("Player").transform.position);
	}
	
	#endregion

	#region Additive

	/// <summary>
	/// Populates a room-mode floor. First come the stairs, player, mobs and special features; then
	/// containers or prefab contents per room; then the prefab rooms' random mobs, extra content
	/// for sparse rooms, decorations, and finally the AI range recalculation.
	/// </summary>
	public void BuildOtherForRooms() {
        BuildOtherForRoomsBase();

        for (int i = 0; i < rooms.Count; i++) {
			BuildEnvironment(rooms[i]);
		}

		if(randomMobsTempList.Count > 0) {
			foreach(var a in randomMobsTempList) {
				// Each RandomMob is kept with probability chanceOfEnemy; kept ones receive the
				// saved loc string before Init.
				if(Random.value > chanceOfEnemy) {
					a.gameObject.SetActive(false);
				}
				else {
					a.next = FileBasedPrefs.GetString("loc", "");
					a.Init();
				}
			}
		}
        
        ReBuildRoomsContent();
		BuildDecorations();
        GameManager.Instance.Recalculate_AI_Range();
	}

    /// <summary>
    /// Chooses the stairs room, spawns creatures, and adds the optional miniboss, altar, gate and
    /// triple wall traps. Every placement reserves cells in occupieds, so later steps avoid them.
    /// </summary>
    public void BuildOtherForRoomsBase() {
		float max = 0f;
        int index = -1;
        

		// The stairs room is the room whose center is farthest from room 0, skipping prefab rooms
		// that cannot hold stairs. Room 0 itself is never chosen.
		for (int i = 1; i < rooms.Count; i++) {
            if (rooms[i].manualRoom == null || rooms[i].manualRoom.canBeStairsRoom) {
                if (Vector2.Distance(rooms[0].Center, rooms[i].Center) > max) {
                    index = i;
                    max = Vector2.Distance(rooms[0].Center, rooms[i].Center);
                }                
            }
		}

		// No candidate exists when there is a single room or when every other room is an
		// ineligible prefab; the layout is then regenerated.
		if(index == -1) {   // generation fail!!! restart
			Debug.Log("!!! WARNING: BAD GENERATION");
			RestartGeneration();
			return;
		}
		
		stairsRoomIndex = index;
		// Depth raises the mob budget by half the depth, at most 30; depth 20 adds 10.
		GenerManager.maxMobsDefault += Mathf.Clamp(PlayerPrefs.GetInt("curDeep") / 2, 0, 30);

		for (int i = 0; i < rooms.Count; i++) {            
            BuildCreatures(rooms[i], i == 0, i == index);
        }

		int miniBoss = -1;
		int altars = -1;
		if(!BoltNetwork.IsConnected) {
			// Offline only. The three rolls short-circuit, so a deeper floor gets several chances.
			// At depth 15 or more the miniboss chance is 1 - 0.68 x 0.75 x 0.82, about 58%. At
			// depths 6 to 14 it is about 38%, at depths 3 to 5 it is 18%, and below 3 there is
			// none.
			if (PlayerPrefs.GetInt("curDeep", 1) >= 15 && Random.value < 0.32f || PlayerPrefs.GetInt("curDeep", 1) >= 6 &&  Random.value < 0.25f || PlayerPrefs.GetInt("curDeep", 1) >= 3 &&  Random.value < 0.18f) {
           		int sum = 0;
				for (int i = 0; i < rooms.Count; i++) {
					// The miniboss goes in the largest rectangle room, other than the start and
					// stairs rooms, whose center cell is still free.
					if (rooms[i].manualRoom == null && rooms[i].S > sum && i != 0 && i != index && occupieds[(int)rooms[i].centerX, (int)rooms[i].centerY] == false) {
						sum = rooms[i].S;
						miniBoss = i;
					}
				}
				if (miniBoss != -1) {
					CreateMiniboss(rooms[miniBoss]);
				}
			}
		}
        // 80% chance of altars in the largest such room, excluding the miniboss room.
        if (Random.value < 0.8f) {
            int sum = 0;
            for (int i = 0; i < rooms.Count; i++) {
                if(i != miniBoss && rooms[i].manualRoom == null && rooms[i].S > sum && i != 0 && i != index && occupieds[(int)rooms[i].centerX, (int)rooms[i].centerY] == false)
                {
                    sum = rooms[i].S;
                    altars = i;
                }
            }
            if (altars != -1)
            {
                BuildAltars(rooms[altars]);
            }
        }

		// Offline gate from depth 2, with a 30% chance. Random rectangle rooms are tried until
		// GetGoodWall finds a wall midpoint, where a zero position means the search failed. The
		// gate is placed only if found within 15 attempts, and the 3x3 around it is reserved.
		if (!BoltNetwork.IsConnected && PlayerPrefs.GetInt("curDeep", 1) > 1 && Random.value < 0.3f) {
			int roomps = -1;
			int fail = 0;
			Vector2 position = Vector2.zero;
			Quaternion rotation = Quaternion.identity;
			do {
				if(fail > 15) {
					break;
				}
				
				roomps = Random.Range(0, rooms.Count);
				if(rooms[roomps].manualRoom == null) {
                	GetGoodWall(rooms[roomps], out position, out rotation);
				}
				fail++;
            } while (roomps == -1 || position == Vector2.zero);

			if(fail <= 15) {
				CreateOnWall(Gates, position, rotation);

				for (int ix = (int)position.x - 1; ix <= position.x + 1; ix++) {
					for (int iy = (int)position.y - 1; iy <= position.y + 1; iy++) {
						occupieds[ix, iy] = true;
					}
				}
			}
		}

		// Random.Range(-3, 3) returns -3 to 2, so only 2 of its 6 outcomes place any triple wall
		// traps (one or two).
		int trapsX3N = Random.Range(-3, 3);
		if(trapsOnWalls_x3.Length > 0 && trapsX3N > 0) {
			for (int i = 0; i < trapsX3N; i++) {
				int roomps = -1;
				int fail = 0;
				Vector2 position = Vector2.zero;
				Quaternion rotation = Quaternion.identity;
				do {
					if(fail > 15) {
						break;
					}
					roomps = Random.Range(0, rooms.Count);
					if(rooms[roomps].manualRoom == null) {
                		GetGoodWall(rooms[roomps], out position, out rotation);
					}
					fail++;

              } while (roomps == -1 || position == Vector2.zero);
			  
                if(fail <= 15)
                {
                    CreateOnWall(trapsOnWalls_x3, position, rotation);

                    for (int ix = (int)position.x - 1; ix <= position.x + 1; ix++) {
                        for (int iy = (int)position.y - 1; iy <= position.y + 1; iy++) {
                            occupieds[ix, iy] = true;
                        }
                    }
                }
			}
		}

	}

    /// <summary>
    /// Appends the object to the list for its cell (floored position), creating the list the first
    /// time, so several objects can share one wall cell. Does nothing before Init has created the
    /// cache.
    /// </summary>
    public void TryAddObjectToPosCache(Vector2 pos, GameObject go) {
        if(objectsOnWallCache != null) {
            //we do not want multiple lists in one entry
            if(objectsOnWallCache.ContainsKey(Vector2Int.FloorToInt(pos)) == false) {
                objectsOnWallCache.Add(Vector2Int.FloorToInt(pos), new List<GameObject>());
            }
            
            objectsOnWallCache[Vector2Int.FloorToInt(pos)].Add(go);
        }
    }

    /// <summary>
    /// Adds containers and mobs to rectangle rooms that ended up sparse. index counts rectangle
    /// rooms only, because prefab rooms skip the increment. Room 0 is a rectangle, so index 0 is
    /// the start room, which gets nothing.
    /// </summary>
    public void ReBuildRoomsContent() {
		int index = 0;
		foreach (var room in rooms) {
            if (room.manualRoom != null) {
                continue;
            }
			
			if(index != 0) {
				if(room.containersCount < 3) {
					// Rooms with fewer than 3 containers get 1 to 5 tries; a try that finds no
					// free cell, or rolls no object, places nothing.
					for (int i = Random.Range(1,6); i > 0; i -= 1) {
						Vector2Int randomPos = GetEmptySpaceInRoom(room);
						if (randomPos.x != -1) {
                            if ((index != 0 && index != stairsRoomIndex) || (randomPos.x != 0 && randomPos.y != 0)) {
                                // Orientation of wall-backed objects: a wall at x - 1 uses 0
                                // degrees, at y - 1 uses 90, at x + 1 uses 180, and at y + 1 uses
                                // 270. These are spawned with onWallObject false, so they are not
                                // tied to the wall cell in the cache.
                                if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(randomPos.x - 1, randomPos.y) == Floor.TileTypes.wall) {
                                    CreateOnWall(destrObjectsOnWall_1, new Vector2(randomPos.x, randomPos.y), Quaternion.Euler(0, 0, 0f), false);
                                }
                                else if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(randomPos.x, randomPos.y - 1) == Floor.TileTypes.wall) {
                                    CreateOnWall(destrObjectsOnWall_1, new Vector2(randomPos.x, randomPos.y), Quaternion.Euler(0, 0, 90), false);
                                }
                                else if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(randomPos.x + 1, randomPos.y) == Floor.TileTypes.wall) {
                                    CreateOnWall(destrObjectsOnWall_1, new Vector2(randomPos.x, randomPos.y), Quaternion.Euler(0, 0, 180), false);
                                }
                                else if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(randomPos.x, randomPos.y + 1) == Floor.TileTypes.wall) {
                                    CreateOnWall(destrObjectsOnWall_1, new Vector2(randomPos.x, randomPos.y), Quaternion.Euler(0, 0, 270), false);
                                }
								else {
									// Cells not beside a wall get an object only 15% of the time;
									// otherwise continue skips the reservation.
									if(Random.value < 0.15f) {
										if(destrObjectRandomRotation90.Length > 0 && Random.value < 0.25f) {
											CreateOnWall(destrObjectRandomRotation90, new Vector2(randomPos.x, randomPos.y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45f), false);
										}
										else
                                    		CreateOnWall(destrObjects1.ToArray(), new Vector2(randomPos.x, randomPos.y), Quaternion.identity, false);
									}
									else {
										continue;
									}
								}
                           		occupieds[randomPos.x, randomPos.y] = true;
                            }
						}
					}
				}
				
				// Minimum mobs per room from the saved realDeep: 1 below 3, 2 below 8, otherwise
				// 3. Rooms below that minimum get from that many up to two more spawn tries.
				int monstersCount = FileBasedPrefs.GetInt("realDeep", 0) < 3 ? 1 : FileBasedPrefs.GetInt("realDeep", 0) < 8 ? 2 : 3;
				if(room.monstersCount < monstersCount) {
					for (int i = Random.Range(monstersCount, monstersCount+3); i > 0; i -= 1) {
						Vector2Int randomPos = GetEmptySpaceInRoom(room);
						if (randomPos.x != -1) {
							GameObject mob = null; 

							if(GenerateOnAnyFloor != null && GenerateOnAnyFloor.mobsList != null && GenerateOnAnyFloor.mobsList.Count > 0 && Random.value < 0.08f) {
								mob = CustomPhotonNetwork.Instantiate(GenerateOnAnyFloor.mobsList[Random.Range(0, GenerateOnAnyFloor.mobsList.Count)].name, new Vector3(randomPos.x, randomPos.y), Quaternion.identity);
							}
							else {
								// Depth pool selection: pool curDeep - 1, or the last pool once
								// the depth reaches the array length. With 10 pools, depth 3 uses
								// pool 2 and depth 12 uses pool 9.
								if(monstersLevelLists.Length <= PlayerPrefs.GetInt("curDeep", 1)) {
									mob = CustomPhotonNetwork.Instantiate(monstersLevelLists[monstersLevelLists.Length - 1].mobsList[Random.Range(0, monstersLevelLists[monstersLevelLists.Length - 1].mobsList.Count)].name, new Vector3(randomPos.x, randomPos.y), Quaternion.Euler(0,0,Random.Range(0,360))); 
								}
								else {
									mob = CustomPhotonNetwork.Instantiate(monstersLevelLists[PlayerPrefs.GetInt("curDeep", 1) - 1].mobsList[Random.Range(0, monstersLevelLists[PlayerPrefs.GetInt("curDeep", 1) - 1].mobsList.Count)].name, new Vector3(randomPos.x, randomPos.y), Quaternion.Euler(0,0,Random.Range(0,360)));
								}
							}
							
							int lvl = GetRandomMobLvl();
							// Mobs in the room whose counter equals stairsRoomIndex get 3 to 7
							// extra levels.
							if(index == stairsRoomIndex) {
								lvl += Random.Range(3,8);
							}

							mob.GetComponent<Creature>().lvl = lvl;
							// On the first dungeon level outside endless mode, levels are clamped
							// to 4 to 25.
							if(GameManager.Instance.curDungLvl <= 1 && PlayerPrefs.GetInt("Endless") != 1) {
								mob.GetComponent<Creature>().lvl = Mathf.Clamp(mob.GetComponent<Creature>().lvl, 4, 25);							
							}							

							mob.GetComponent<Creature>().Init();
							GameManager.Instance.AddMob(mob.GetComponent<AIController>(), true);
							mob = null;
							room.monstersCount++;
							occupieds[randomPos.x, randomPos.y] = true;
						}
					}
				}	
			}
			index++;
		}
		
	}

    /// <summary>
    /// Draws random cells inside the room until one is free. After 31 occupied draws it returns
    /// (-1, -1), which callers detect through x.
    /// </summary>
    private Vector2Int GetEmptySpaceInRoom(Room r) {
		Vector2Int position = new Vector2Int();

		int fails = 0;
		do {
			position.x = Random.Range(r.x1, r.x2);
			position.y = Random.Range(r.y1, r.y2);
			if(fails > 30) {
				return new Vector2Int(-1, -1);
			}
			fails++;
		} while (occupieds[position.x, position.y]);
		
		return position;
    }

    /// <summary>
    /// Tries random sides of the room, looking for a wall cell whose two neighbours along the side
    /// are also walls and whose adjacent inner cell is free. pos lies 0.6 in from the y2 or x2
    /// line, or 1.4 past y1 or x1, with the matching side rotation; for y2 = 25 and centerX 13.5
    /// the w case gives (13, 24.4). After 30 tries it returns a zero position, which callers treat
    /// as not found.
    /// </summary>
    public void GetGoodWall(Room room, out Vector2 pos, out Quaternion rot) {
        bool findIt;
		int fail = 0;
        do {
            int rn = Random.Range(0, 4);
			findIt = false;

			fail++;
			if(fail > 30) {
				pos = Vector2.zero;
				rot = Quaternion.identity;
				return;
			}

            switch ((direction)rn) {
                case direction.w:
                    findIt = floor.GetTile((int)room.centerX, room.y2) == Floor.TileTypes.wall &&
                             occupieds[(int)room.centerX, room.y2 - 1] == false && 
                             floor.GetTile((int)room.centerX + 1, room.y2) == Floor.TileTypes.wall &&
                             floor.GetTile((int)room.centerX - 1, room.y2) == Floor.TileTypes.wall;

                    pos = new Vector2((int)room.centerX, room.y2 - 0.6f);
                    rot = Quaternion.Euler(0, 0, 0);
                    break;
                case direction.n:
                    findIt = floor.GetTile(room.x2, (int)room.centerY) == Floor.TileTypes.wall && 
                             occupieds[room.x2 - 1, (int)room.centerY] == false &&
                             floor.GetTile(room.x2, (int)room.centerY + 1) == Floor.TileTypes.wall &&
                             floor.GetTile(room.x2, (int)room.centerY - 1) == Floor.TileTypes.wall;

                    pos = new Vector2(room.x2 - 0.6f, (int)room.centerY);
                    rot = Quaternion.Euler(0, 0, -90);
                    break;
                case direction.e:
                    findIt = floor.GetTile((int)room.centerX, room.y1) == Floor.TileTypes.wall &&
                             occupieds[(int)room.centerX, room.y1 + 1] == false && 
                             floor.GetTile((int)room.centerX + 1, room.y1) == Floor.TileTypes.wall &&
                             floor.GetTile((int)room.centerX - 1, room.y1) == Floor.TileTypes.wall;

                    pos = new Vector2((int)room.centerX, room.y1 + 1.4f);
                    rot = Quaternion.Euler(0, 0, -180);
                    break;
                case direction.s:
                    findIt = floor.GetTile(room.x1, (int)room.centerY) == Floor.TileTypes.wall &&
                             occupieds[room.x1 + 1, (int)room.centerY] == false && 
                             floor.GetTile(room.x1, (int)room.centerY + 1) == Floor.TileTypes.wall &&
                             floor.GetTile(room.x1, (int)room.centerY - 1) == Floor.TileTypes.wall;

                    pos = new Vector2(room.x1 + 1.4f, (int)room.centerY);
                    rot = Quaternion.Euler(0, 0, 90);
                    break;

				default:
					pos = Vector2.zero;
					rot = Quaternion.identity;
					break;
            }
        } while (!findIt);
    }

	/// <summary>
	/// Four labels, used for room sides in the placement searches and for compass neighbours in
	/// GetNeighbourFloor and GetDirectionToRoom.
	/// </summary>
	private enum direction {
		w,
		n,
		e,
		s
	}

	/// <summary>
	/// Populator that needs no rooms. It places the player first and then the stairs, so the stairs
	/// search can measure from the player's cell, followed by mobs, traps, containers and
	/// decorations. Either Gen2 call can restart generation, and then this method stops.
	/// </summary>
	public void RandomGen() {
		if (!Gen2(true))
			return;
		
		if (!Gen2(false))
			return;

		RandomEnemies();
		RandomTraps();
		RandomEnvironment();

		BuildDecorations();

		GameManager.Instance.Recalculate_AI_Range();
	}
    /// <summary>
    /// Player cell chosen by Gen2; stairs, mob and trap placement measure their distance from it.
    /// </summary>
    private Vector2 charPos;
	/// <summary>
	/// Picks a free floor cell from nonWallTiles, accepting any free floor cell for the player. For
	/// the stairs, the squared distance from charPos must reach distMax, which starts at 200 (about
	/// 14 cells); the farthest suitable nearer cell is kept as a fallback. From the 100th roll that
	/// fallback is used, and 120 rolls without success restart generation and return false.
	/// </summary>
	bool Gen2(bool character) {
		float distMax = 200;
		Vector2 curPos;
		Vector2 pos = charPos;
		int fails = 0;
		bool isOk = true;
		float dist;
		float distTempMax = 0f;

		do {
			curPos = nonWallTiles[Random.Range(0, nonWallTiles.Count)];
			fails++;
			if(fails >= 120) {
				Debug.LogError("GENERATION FAILS: " + fails + " (character: " + character + ")");
				RestartGeneration();
				return false;
			}

			if (character == false) {
				isOk = true;
				dist = (charPos - curPos).sqrMagnitude;

				if (dist < distMax && fails < 100) {
					// A candidate nearer than the threshold becomes the fallback if it is farther
					// than the previous best and its cross of five cells is floor and free.
					if (dist > distTempMax && floor.GetTile((int)(curPos.x), (int)curPos.y) == Floor.TileTypes.floor && floor.GetTile((int)(curPos.x) - 1, (int)curPos.y) == Floor.TileTypes.floor  && floor.GetTile((int)(curPos.x) + 1, (int)curPos.y) == Floor.TileTypes.floor
						&& floor.GetTile((int)(curPos.x), (int)curPos.y - 1) == Floor.TileTypes.floor && floor.GetTile((int)(curPos.x), (int)curPos.y + 1) == Floor.TileTypes.floor && occupieds[(int)(curPos.x), (int)(curPos.y)] == false) {
						distTempMax = dist;
						pos = curPos;
						Debug.Log($"!!! New Pos: {pos}(new dist: {distTempMax})");
					}
					// Each nearer roll lowers the threshold by one, so after 50 such rolls a
					// squared distance of 150 (about 12 cells) is enough.
					distMax--;
					isOk = false;
				}
				else if(fails >= 100) {
					curPos = pos;
					Debug.LogError("GENERATION FAILS: " + fails);
				}
			}
		} while (isOk == false || floor.GetTile((int)(curPos.x), (int)(curPos.y)) != Floor.TileTypes.floor || occupieds[(int)(curPos.x), (int)(curPos.y)]);

		if(character) {
			charPos = new Vector2((int)(curPos.x), (int)(curPos.y));
			CreateCharacter(charPos);			
		}
		else {
			stairsOnThisFloor = CustomPhotonNetwork.Instantiate(stairs.name, new Vector2((int)(curPos.x), (int)(curPos.y)), Quaternion.identity);
		}
		occupieds[(int)(curPos.x), (int)(curPos.y)] = true;
		return true;
	}

	/// <summary>
	/// Scatters containers over the whole grid. Each free floor cell has a 3.8% chance, and the
	/// tier is then 82% tier 1, 14% tier 2 and 4% tier 3. The object is wall-backed when a wall
	/// touches the cell.
	/// </summary>
	protected void RandomEnvironment() {
		for (int x = 0; x < floor.GetWidth(); x++) {
			for (int y = 0; y < floor.GetHeight(); y++) {
				if (floor.GetTile(x, y) == Floor.TileTypes.floor && occupieds[x,y] == false) {
					if (Random.value < 0.038f) {
						float score = Random.value;
						if (score < 0.82f) {
                            if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(x - 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 0f), false);
                            }
                            else if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y - 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 90), false);
                            }
                            else if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(x + 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 180), false);
                            }
                            else if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y + 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 270), false);
                            }
							else {
								if(destrObjectRandomRotation90.Length > 0 && Random.value < 0.2f) {
									CreateOnWall(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45f), true);
								}
								else
									CreateOnWall(destrObjects1.ToArray(), new Vector2(x, y), Quaternion.identity);
							}
                        }
						else if (score < 0.96f) {
							if(destrObjectsOnWall_2.Length > 0 && floor.GetTile(x - 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 0f), false);
                            }
                            else if(destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y - 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 90), false);
                            }
                            else if(destrObjectsOnWall_2.Length > 0 && floor.GetTile(x + 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 180), false);
                            }
                            else if(destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y + 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 270), false);
                            }
							else {
								if(destrObjectRandomRotation90.Length > 0 && Random.value < 0.35f) {
									CreateOnWall(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45f), true);
								}
								else
									CreateOnWall(destrObjects2.ToArray(), new Vector2(x, y), Quaternion.identity);
							}
                        }
						else {
							if(destrObjectsOnWall_3.Length > 0 && floor.GetTile(x - 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 0f), false);
                            }
                            else if(destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y - 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 90), false);
                            }
                            else if(destrObjectsOnWall_3.Length > 0 && floor.GetTile(x + 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 180), false);
                            }
                            else if(destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y + 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 270), false);
                            }
							else {
								if(destrObjectRandomRotation90.Length > 0 && Random.value < 0.5f) {
									CreateOnWall(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45f), true);
								}
								else
									CreateOnWall(destrObjects3.ToArray(), new Vector2(x, y), Quaternion.identity);
							}
						}
                        occupieds[x, y] = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Spawns 25 to 29 mobs, plus 15 past depth 50, 10 past depth 25 or 5 past depth 8. They go on
	/// random free floor cells at least 8 cells from the player, and rolls repeat until the count
	/// is reached.
	/// </summary>
	private void RandomEnemies() {
		GameObject mob = null; 
		int mobsCount = Random.Range(25,30);
		if (PlayerPrefs.GetInt("curDeep") > 50) {
			mobsCount += 15;
		}
		else if (PlayerPrefs.GetInt("curDeep") > 25) {
			mobsCount += 10;
		}
		else if (PlayerPrefs.GetInt("curDeep") > 8) {
			mobsCount += 5;
		}

		int n = 0;
		while (n < mobsCount) {

			var pos = availableTiles[Random.Range(0, availableTiles.Count)];
			var x = pos.x;
			var y = pos.y;

			if (floor.GetTile(x, y) == Floor.TileTypes.floor && occupieds[x,y] == false) {
				if(Vector2.Distance(charPos, new Vector2(x,y)) < 8) {
					continue;
				}
				if(GenerateOnAnyFloor != null && GenerateOnAnyFloor.mobsList != null && GenerateOnAnyFloor.mobsList.Count > 0 && Random.value < 0.08f) {
					mob = CustomPhotonNetwork.Instantiate(GenerateOnAnyFloor.mobsList[Random.Range(0, GenerateOnAnyFloor.mobsList.Count)].name, new Vector3(x, y), Quaternion.identity);
				}
				else {
					if(monstersLevelLists.Length <= PlayerPrefs.GetInt("curDeep", 1)) {
						mob = CustomPhotonNetwork.Instantiate(monstersLevelLists[monstersLevelLists.Length - 1].mobsList[Random.Range(0, monstersLevelLists[monstersLevelLists.Length - 1].mobsList.Count)].name, new Vector3(x, y), Quaternion.Euler(0,0,Random.Range(0,360))); 
					}
					else {
						mob = CustomPhotonNetwork.Instantiate(monstersLevelLists[PlayerPrefs.GetInt("curDeep", 1) - 1].mobsList[Random.Range(0, monstersLevelLists[PlayerPrefs.GetInt("curDeep", 1) - 1].mobsList.Count)].name, new Vector3(x, y), Quaternion.Euler(0,0,Random.Range(0,360)));
					}
				}

				mob.GetComponent<Creature>().lvl = GetRandomMobLvl();
				mob.GetComponent<Creature>().Init();
				GameManager.Instance.AddMob(mob.GetComponent<AIController>(), true);
				occupieds[(int)x, (int)y] = true;
				mob = null;
				n++;
			}
		}
	}

	/// <summary>
	/// Each free floor cell at least 6 cells from the player gets a 15% roll. 80% of those get a
	/// wall trap facing the first wall found, or a floor trap; the rest get a tier 2 trap past
	/// depth 3. At depth 1 outside endless mode, half of the rolls skip wall traps and use floor
	/// traps directly.
	/// </summary>
	public void RandomTraps() {
		GameObject container = null; 
		for (int x = 0; x < floor.GetWidth(); x++) {
			for (int y = 0; y < floor.GetHeight(); y++) {
				if (!occupieds[x,y] && Vector2.Distance(charPos, new Vector2(x,y)) >= 6) {
					if (floor.GetTile(x, y) == Floor.TileTypes.floor && Random.value <= 0.15f) {
						if (Random.value < 0.8f) {
							if (PlayerPrefs.GetInt("curDeep") > 1 || Random.value < 0.5f || PlayerPrefs.GetInt("Endless") == 1) {
								if (floor.GetTile(x - 1, y) == Floor.TileTypes.wall) {
									container = CreateOnWall(trapsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 0f), true);
								}
								else if(floor.GetTile(x, y - 1) == Floor.TileTypes.wall) {
									container = CreateOnWall(trapsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 90), true);
								}
								else if (floor.GetTile(x + 1, y) == Floor.TileTypes.wall) {
									container = CreateOnWall(trapsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 180), true);
								}
								else if (floor.GetTile(x, y + 1) == Floor.TileTypes.wall) {
									container = CreateOnWall(trapsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 270), true);
								}
								else if(trapsObjects1.Length > 0) {
									container = CustomPhotonNetwork.Instantiate(trapsObjects1[trapsObjects1.Length == 1 ? 0 : Random.Range(0, trapsObjects1.Length)].name, new Vector2(x,y), Quaternion.Euler(new Vector3(0,0,Random.Range(0,360))));
								}
							}
							else if(trapsObjects1.Length > 0) {
								container = CustomPhotonNetwork.Instantiate(trapsObjects1[Random.Range(0, trapsObjects1.Length)].name, new Vector2(x,y), Quaternion.Euler(new Vector3(0,0,Random.Range(0,360))));
							}
							occupieds[x, y] = true;
						}
						else if(PlayerPrefs.GetInt("curDeep") > 3 && trapsObjects2.Length > 0) {
							container = CustomPhotonNetwork.Instantiate(trapsObjects2[Random.Range(0, trapsObjects2.Length)].name, new Vector2(x,y), Quaternion.Euler(new Vector3(0,0,Random.Range(0,360))));
							occupieds[x, y] = true;
						}
					}
				}
			}
		}

		if(container != null && !BoltNetwork.IsConnected) {
			container.transform.parent = transform;
			container = null;
		}
	}

	/// <summary>
	/// Places an altar in the given room. When Altars has entries, a free-standing altar goes at
	/// the rounded center with a 60% chance (always when there are no wall altars), and the 3x3
	/// around it is reserved. Otherwise, offline only, a wall altar is placed using the same side
	/// tests as GetGoodWall.
	/// </summary>
	private void BuildAltars(Room room) {
        if (Altars.Count > 0 && (AltarsOnWall.Length == 0 || Random.value < 0.6f)) {
            int index = Altars.Count == 1 ? 0 : Random.Range(0, Altars.Count);
            Vector2 pos = new Vector2Int(Mathf.RoundToInt(room.Center.x), Mathf.RoundToInt(room.Center.y));
            CustomPhotonNetwork.Instantiate(Altars[index].name, pos, Quaternion.identity);
            for (int ix = (int)pos.x - 1; ix <= pos.x + 1; ix++) {
                for (int iy = (int)pos.y - 1; iy <= pos.y + 1; iy++) {
                    occupieds[ix, iy] = true;
                }
            }
        }
        else {
			if(!BoltNetwork.IsConnected && AltarsOnWall.Length > 0) {
                int index = AltarsOnWall.Length == 1 ? 0 : Random.Range(0, AltarsOnWall.Length);

				bool findIt = false;
				int fail = 0;
                Vector2 pos = Vector2.zero;
				Quaternion rot = Quaternion.identity;
                do {
                    int rn = Random.Range(0, 4);
					findIt = false;
					pos = Vector2.zero;
					rot = Quaternion.identity;

					fail++;
					// Gives up without placing anything after 30 failed sides.
					if(fail > 30) {
						return;
					}

            		switch ((direction)rn) {
                	    case direction.w:
                	        findIt = floor.GetTile((int)room.centerX, room.y2) == Floor.TileTypes.wall &&
                	                 occupieds[(int)room.centerX, room.y2 - 1] == false && 
                	                 floor.GetTile((int)room.centerX + 1, room.y2) == Floor.TileTypes.wall &&
                	                 floor.GetTile((int)room.centerX - 1, room.y2) == Floor.TileTypes.wall;

                	        // Unlike GetGoodWall, this uses the untruncated center, so a room 7
                	        // cells wide with centerX 13.5 puts the altar at x 13.5.
                	        pos = new Vector2(room.centerX, room.y2 - 0.6f);
                	        rot = Quaternion.Euler(0, 0, 0);
                	        break;
                	    case direction.n:
                	        findIt = floor.GetTile(room.x2, (int)room.centerY) == Floor.TileTypes.wall && 
                	                 occupieds[room.x2 - 1, (int)room.centerY] == false &&
                	                 floor.GetTile(room.x2, (int)room.centerY + 1) == Floor.TileTypes.wall &&
                	                 floor.GetTile(room.x2, (int)room.centerY - 1) == Floor.TileTypes.wall;

                	        pos = new Vector2(room.x2 - 0.6f, room.centerY);
                	        rot = Quaternion.Euler(0, 0, -90);
                	        break;
                	    case direction.e:
                	        findIt = floor.GetTile((int)room.centerX, room.y1) == Floor.TileTypes.wall &&
                	                 occupieds[(int)room.centerX, room.y1 + 1] == false && 
                	                 floor.GetTile((int)room.centerX + 1, room.y1) == Floor.TileTypes.wall &&
                	                 floor.GetTile((int)room.centerX - 1, room.y1) == Floor.TileTypes.wall;

                	        pos = new Vector2(room.centerX, room.y1 + 1.4f);
                	        rot = Quaternion.Euler(0, 0, -180);
                	        break;
                	    case direction.s:
                	        findIt = floor.GetTile(room.x1, (int)room.centerY) == Floor.TileTypes.wall &&
                	                 occupieds[room.x1 + 1, (int)room.centerY] == false && 
                	                 floor.GetTile(room.x1, (int)room.centerY + 1) == Floor.TileTypes.wall &&
                	                 floor.GetTile(room.x1, (int)room.centerY - 1) == Floor.TileTypes.wall;

                	        pos = new Vector2(room.x1 + 1.4f, room.centerY);
                	        rot = Quaternion.Euler(0, 0, 90);
                	        break;
            		}
        		} while (!findIt);


                CustomPhotonNetwork.Instantiate(AltarsOnWall[index].name, pos, rot);

                for (int ix = (int)pos.x - 1; ix <= pos.x + 1; ix++) {
                    for (int iy = (int)pos.y - 1; iy <= pos.y + 1; iy++) {
                        occupieds[ix, iy] = true;
                    }
                }
            }
        }
	}

	/// <summary>
	/// With a 35% chance, places a wall-mounted hero: it walks from the center in a random
	/// direction until the cell is not floor, steps back once, and places the hero on the last
	/// floor cell. Example: center (13, 22), x1 = 10, direction w: cells 12, 11 and 10 are floor
	/// and 9 is not, so it lands at (10, 22). Otherwise the hero goes at the center. Both cases add
	/// doors.
	/// </summary>
	private void CreateMiniboss(Room room) {
		if(MonsterHeroes_OnWall != null && MonsterHeroes_OnWall.Length > 0 && Random.value < 0.35f) {
			Vector2 cur = new Vector2((int)room.centerX, (int)room.centerY);
			direction d = (direction)Random.Range(0, 4);
			Vector2 mod = Vector2.zero;
			int length = 0;
			do {
				// The walk is bounded by the room's width for e and w and by its height for n and
				// s; exceeding it aborts without a hero.
				if(length + 1 >  (d == direction.e || d == direction.w ? room.x2 - room.x1 : room.y2 - room.y1)) {
					return;
				}
				
				switch(d) {
					case direction.w: 
						mod += Vector2.left;
						break;
					case direction.n: 
						mod += Vector2.up;
						break;
					case direction.e: 
						mod += Vector2.right;
						break;
					case direction.s: 
						mod += Vector2.down;
						break;
				}
				length++;
			} while(floor.GetTile(cur + mod) == Floor.TileTypes.floor);

			switch(d) {
				case direction.w: 
					mod -= Vector2.left;
					break;
				case direction.n: 
					mod -= Vector2.up;
					break;
				case direction.e: 
					mod -= Vector2.right;
					break;
				case direction.s: 
					mod -= Vector2.down;
					break;
			}

			Quaternion rotation;
			if(d == direction.w) {
				rotation = Quaternion.Euler(0,0,0);
			}
			else if(d == direction.n) {
				rotation = Quaternion.Euler(0,0,-90f);
			}
			else if(d == direction.e) {
				rotation = Quaternion.Euler(0,0,180f);
			}
			else {
				rotation = Quaternion.Euler(0,0,90f);
			}
			
			Debug.Log($" - CREATE HERO! magnitude: {length}; Room center: {cur}, mod: {mod}, result: {cur + mod}, rotation: {rotation.eulerAngles}");
			
			var pos = new Vector2Int((int)(cur + mod).x, (int)(cur + mod).y);
			occupieds[pos.x, pos.y] = true;

			Instantiate(MonsterHeroes_OnWall[MonsterHeroes_OnWall.Length > 1 ? Random.Range(0, MonsterHeroes_OnWall.Length) : 0], (Vector2)pos, rotation);
			CreateDoors(room);
		}
		else if(MonsterHeroes.Length > 0) {
			occupieds[(int)room.centerX, (int)room.centerY] = true;
			Instantiate(MonsterHeroes[MonsterHeroes.Length > 1 ? Random.Range(0, MonsterHeroes.Length) : 0], room.Center, Quaternion.Euler(0,0,Random.Range(0,360)));
			CreateDoors(room);
		}
	}
	
	/// <summary>
	/// Puts doors on corridor openings in the ring just outside the room: rows y1 - 1 and y2 and
	/// columns x1 - 1 and x2, corners included. A cell qualifies when it is free floor, both of its
	/// ring neighbours are not floor, and the cells on both sides across the ring are floor,
	/// meaning a one-cell-wide passage into the room. Doors on the rows are rotated 90 degrees less
	/// than the prefab.
	/// </summary>
	public void CreateDoors(Room room) {

		if(doors.Length > 0) {
			int randomDoor = 0;
			for (int x = room.x1 - 1; x <= room.x2; x++) {
				if (occupieds[x, room.y1 - 1] == false && floor.GetTile(x, room.y1 - 1) == Floor.TileTypes.floor) {
					if (floor.GetTile(x - 1, room.y1 - 1) != Floor.TileTypes.floor
						&& floor.GetTile(x + 1, room.y1 - 1) != Floor.TileTypes.floor
						&& floor.GetTile(x, room.y1 - 2) == Floor.TileTypes.floor
						&& floor.GetTile(x, room.y1) == Floor.TileTypes.floor) {

						randomDoor = doors.Length > 1 ? Random.Range(0, doors.Length) : 0;
						Instantiate(doors[randomDoor], new Vector3(x, room.y1 - 1), Quaternion.Euler(0, 0, doors[randomDoor].transform.rotation.eulerAngles.z -90));

						occupieds[x, room.y1 - 1] = true;
						
					}
					// debugList2 collects every floor cell on the ring, and debugList collects the
					// others.
					debugList2.Add(new Vector2(x, room.y1-1));
				}
				else {
					debugList.Add(new Vector2(x, room.y1-1));
				}
				



				if (occupieds[x, room.y2] == false && floor.GetTile(x, room.y2) == Floor.TileTypes.floor) {
					if (floor.GetTile(x - 1, room.y2) != Floor.TileTypes.floor
						&& floor.GetTile(x + 1, room.y2) != Floor.TileTypes.floor
						&& floor.GetTile(x, room.y2 - 1) == Floor.TileTypes.floor
						&& floor.GetTile(x, room.y2 + 1) == Floor.TileTypes.floor) {

						randomDoor = doors.Length > 1 ? Random.Range(0, doors.Length) : 0;
						Instantiate(doors[randomDoor], new Vector3(x, room.y2), Quaternion.Euler(0, 0, doors[randomDoor].transform.rotation.eulerAngles.z -90));

						occupieds[x, room.y2] = true;
						
					}

					debugList2.Add(new Vector2(x, room.y2));
				}
				else {
					debugList.Add(new Vector2(x, room.y2));
				}
			}
			for (int y = room.y1 - 1; y <= room.y2; y++) {
				if (occupieds[room.x1 - 1, y] == false && floor.GetTile(room.x1 - 1, y) == Floor.TileTypes.floor) {
					if (floor.GetTile(room.x1 - 1, y - 1) != Floor.TileTypes.floor
						&& floor.GetTile(room.x1 - 1, y + 1) != Floor.TileTypes.floor
						&& floor.GetTile(room.x1 - 2, y) == Floor.TileTypes.floor
						&& floor.GetTile(room.x1, y) == Floor.TileTypes.floor) {

						randomDoor = doors.Length > 1 ? Random.Range(0, doors.Length) : 0;
						Instantiate(doors[randomDoor], new Vector3(room.x1 - 1, y), doors[randomDoor].transform.rotation);

						occupieds[room.x1 - 1, y] = true;
						
					}

					debugList2.Add(new Vector2(room.x1-1, y));
				}
				else {
					debugList.Add(new Vector2(room.x1-1, y));
				}


				if (occupieds[room.x2, y] == false && floor.GetTile(room.x2, y) == Floor.TileTypes.floor) {
					if (floor.GetTile(room.x2, y - 1) != Floor.TileTypes.floor
						&& floor.GetTile(room.x2, y + 1) != Floor.TileTypes.floor
						&& floor.GetTile(room.x2 - 1, y) == Floor.TileTypes.floor
						&& floor.GetTile(room.x2 + 1, y) == Floor.TileTypes.floor) {

						randomDoor = doors.Length > 1 ? Random.Range(0, doors.Length) : 0;
						Instantiate(doors[randomDoor], new Vector3(room.x2, y), doors[randomDoor].transform.rotation);
						occupieds[room.x2, y] = true;
						
					}
					debugList2.Add(new Vector2(room.x2, y));
				}
				else {
					debugList.Add(new Vector2(room.x2, y));
				}
			}
        }
	}

	/// <summary>
	/// For prefab rooms, instantiates the layout, switches door-dependent objects per side, and
	/// rolls optional objects. It also queues RandomMob children, initializes RandomChest children,
	/// and online sets the network flags on networked children. For rectangle rooms, each free cell
	/// has a 7.3% container chance, with the tier chosen by the room's price.
	/// </summary>
	private void BuildEnvironment(Room room) {
		if(room.manualRoom) {
			// Placed at the room center, shifted half a cell down and left.
			var palaceRoom = Instantiate(room.manualRoom, room.Center + new Vector2(-0.5f,-0.5f), Quaternion.identity);
			var palaceRoomGO = palaceRoom.gameObject;
			bool flag = false;
			// A side counts as having a door when any cell in the row or column just outside it is
			// floor; the north check uses row y2.
			for(int i = room.x1; i < room.x2; i++) {
				if(floor.GetTile(i, room.y2) == Floor.TileTypes.floor) {
					flag = true;
					break;
				}
			}
			foreach(var go in palaceRoomGO.GetComponent<PalaceRoom>().disable_IfDoorNorth) {
				go.SetActive(!flag);
			}
			foreach(var go in palaceRoomGO.GetComponent<PalaceRoom>().enable_IfDoorNorth) {
				go.SetActive(flag);
			}
			flag = false;
			for(int i = room.x1; i < room.x2; i++) {
				if(floor.GetTile(i, room.y1 - 1) == Floor.TileTypes.floor) {
					flag = true;
					break;
				}
			}
			foreach(var go in palaceRoomGO.GetComponent<PalaceRoom>().disable_IfDoorSouth) {
				go.SetActive(!flag);
			}
			foreach(var go in palaceRoomGO.GetComponent<PalaceRoom>().enable_IfDoorSouth) {
				go.SetActive(flag);
			}

			flag = false;
			for(int i = room.y1; i < room.y2; i++) {
				if(floor.GetTile(room.x1 - 1, i) == Floor.TileTypes.floor) {
					flag = true;
					break;
				}
			}
			foreach(var go in palaceRoomGO.GetComponent<PalaceRoom>().disable_IfDoorWest) {
				go.SetActive(!flag);
			}
			foreach(var go in palaceRoomGO.GetComponent<PalaceRoom>().enable_IfDoorWest) {
				go.SetActive(flag);
			}
			flag = false;
			for(int i = room.y1; i < room.y2; i++) {
				if(floor.GetTile(room.x2, i) == Floor.TileTypes.floor) {
					flag = true;
					break;
				}
			}
			foreach(var go in palaceRoomGO.GetComponent<PalaceRoom>().disable_IfDoorEst) {
				go.SetActive(!flag);
			}
			foreach(var go in palaceRoomGO.GetComponent<PalaceRoom>().enable_IfDoorEst) {
				go.SetActive(flag);
			}

			foreach(var a in palaceRoomGO.GetComponent<PalaceRoom>().ObjectsWithChance) {
				// value is a percentage, so 30 keeps the object with a 30% probability. Without
				// weightOfChilds only objects that are already active are rolled; with it, each
				// child is rolled separately.
				var f = a.value / 100f;
				if(!a.weightOfChilds) {
					if(a != null && a.item != null && a.item.activeInHierarchy) {
						if(Random.value >= f) {
							a.item.SetActive(false);
						}
						else {
							a.item.SetActive(true);
						}
					}
				}
				else {
					for(int i = 0; i < a.item.transform.childCount; i++) {
						if(Random.value >= f) {
							a.item.transform.GetChild(i).gameObject.SetActive(false);
						}
						else {
							a.item.transform.GetChild(i).gameObject.SetActive(true);
						}
					}
				}
			}

			// RandomMob components are resolved later in BuildOtherForRooms, once all rooms exist.
			randomMobsTempList.AddRange(palaceRoomGO.GetComponentsInChildren<RandomMob>());
			foreach(var a in palaceRoomGO.GetComponentsInChildren<RandomChest>()) {
				a.Initialize();
			}
			if(BoltNetwork.IsConnected) {
				var containers = palaceRoomGO.GetComponentsInChildren<ContainerNetworkController>();
				var destObj = palaceRoomGO.GetComponentsInChildren<StaticNetworkObject>();
				var arrows = palaceRoomGO.GetComponentsInChildren<ArrowPhotonController>();
				var chars = palaceRoomGO.GetComponentsInChildren<CreaturePhotonController>();

				foreach(var item in containers) {
					item.instantiateOnAwake = true;
				}
				foreach(var item in destObj) {
					item.instantiateOnAwake = true;
				}
				foreach(var item in arrows) {
					item.instantiateOnAwake = true;
				}
				foreach(var item in chars) {
					item.instantiateOnAwake = true;
					if(item.GetComponent<AIController>()) {
						item.GetComponent<AIController>().autoAddToGM = true;
					}
				}
			}
		}
		else {
			for (int x = room.x1; x < room.x2; x++) {
				for (int y = room.y1; y < room.y2; y++) {
					if (!occupieds[x,y] && Random.value < 0.073f) {
						// Tier by danger: a price below 400 gives tier 1, below 1200 tier 2,
						// otherwise tier 3. A room with three mobs priced 150 and one tier 1 trap
						// (20) totals 470 and gets tier 2.
						if(room.price < 400) {
							if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(x - 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 0f), false);
                            }
                            else if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y - 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 90), false);
                            }
                            else if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(x + 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 180), false);
                            }
                            else if(destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y + 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 270), false);
                            }
							else {
								if(destrObjectRandomRotation90.Length > 0 && Random.value < 0.2f) {
									CreateOnWall(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45f), true);
								}
								else
									CreateOnWall(destrObjects1.ToArray(), new Vector2(x, y), Quaternion.identity);
							}
                            room.containersCount++;
						}
						else if(room.price < 1200) {
							if(destrObjectsOnWall_2.Length > 0 && floor.GetTile(x - 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 0f), false);
                            }
                            else if(destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y - 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 90), false);
                            }
                            else if(destrObjectsOnWall_2.Length > 0 && floor.GetTile(x + 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 180), false);
                            }
                            else if(destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y + 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 270), false);
                            }
							else {
								if(destrObjectRandomRotation90.Length > 0 && Random.value < 0.35f) {
									CreateOnWall(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45f), true);
								}
								else
									CreateOnWall(destrObjects2.ToArray(), new Vector2(x, y), Quaternion.identity);
							}
                            room.containersCount++;
						}
						else {
							if(destrObjectsOnWall_3.Length > 0 && floor.GetTile(x - 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 0f), false);
                            }
                            else if(destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y - 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 90), false);
                            }
                            else if(destrObjectsOnWall_3.Length > 0 && floor.GetTile(x + 1, y) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 180), false);
                            }
                            else if(destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y + 1) == Floor.TileTypes.wall) {
                                CreateOnWall(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 270), false);
                            }
							else {
								if(destrObjectRandomRotation90.Length > 0 && Random.value < 0.5f) {
									CreateOnWall(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45f), false);
								}
								else
									CreateOnWall(destrObjects3.ToArray(), new Vector2(x, y), Quaternion.identity, false);
							}
							room.containersCount++;
						}
						occupieds[x, y] = true;
					}
				}
			}
		}
	}

    /// <summary>
    /// Spawns a random prefab from the array over the network and returns it, or returns null for
    /// an empty array. With onWallObject, the object is also cached under the wall cell behind it,
    /// found from the rotation: 90 degrees means y - 1, 180 means x + 1, 270 means y + 1, and
    /// anything else x - 1. So (5, 8) at 180 is cached at (6, 8), and DestroyTile removes it when
    /// that wall breaks.
    /// </summary>
    public GameObject CreateOnWall(GameObject[] array, Vector2 position, Quaternion rotation, bool onWallObject = true) {
        if (array.Length > 0) {
            GameObject container = CustomPhotonNetwork.Instantiate(array[array.Length > 1 ? Random.Range(0, array.Length) : 0], position, rotation);

            if(onWallObject) {
                var z = rotation.eulerAngles.z;
                
                if(90f.Equals(z)) {
                    position.y--;
                }
                else if(180f.Equals(z)) {
                    position.x++;
                }
                else if(270f.Equals(z)) {
                    position.y++;
                }
                else {
                    position.x--;
                }
                
                TryAddObjectToPosCache(position, container);
            }
            
            return container;
        }
        return null;
    }

	/// <summary>
	/// Walks every cell of the room. The center cell gets the stairs or the player, which a prefab
	/// room may move to its StairsPosition or StartPosition. Other floor cells of rectangle rooms
	/// roll for a trap (2.5%) or a mob; nothing else is spawned in the start room.
	/// </summary>
	private void BuildCreatures(Room room, bool character = false, bool stairsRoom = false) {
		if(debugGeneration) {
			ConsoleProDebug.Watch("Generation", $"Build Creatures (character: {character}, stairsRoom:{stairsRoom})");
		}
		GameObject container = null; 
		int mobs = 0;
		
		for (int x = room.x1; x < room.x2; x++) {
			for (int y = room.y1; y < room.y2; y++) {
				if (x == (int)room.centerX && y == (int)room.centerY) {
					if(stairsRoom) {
                        if (room.manualRoom == null || !room.manualRoom.canBeStairsRoom) {
                            container = CustomPhotonNetwork.Instantiate(stairs.name, new Vector3(x, y), Quaternion.identity);
                        }
                        else {
                            container = CustomPhotonNetwork.Instantiate(stairs.name, new Vector3(room.x1 + room.manualRoom.StairsPosition.x, room.y1 + room.manualRoom.StairsPosition.y), Quaternion.identity);
                        }
                        stairsOnThisFloor = container;
                        occupieds[x, y] = true;
					}
					else if(character) {
                        if (room.manualRoom == null || !room.manualRoom.canBeStartRoom) {
                            CreateCharacter(new Vector2(x,y));
                        }
                        else {
                            CreateCharacter(new Vector2(room.x1 + room.manualRoom.StartPosition.x, room.y1 + room.manualRoom.StartPosition.y));
							foreach(var go in room.manualRoom.GetComponentsInChildren<RandomMob>()) {
								go.gameObject.SetActive(false);
							}
                        }
						occupieds[x, y] = true;
					}
				}
				else if (room.manualRoom == null && floor.GetTile(x, y) == Floor.TileTypes.floor) {
					if (Random.value <= 0.025f) {
						if(!character) {
							if (Random.value < 0.8f) {
								if (PlayerPrefs.GetInt("curDeep") > 1 || PlayerPrefs.GetInt("Endless") == 1) {
									if (floor.GetTile(x - 1, y) == Floor.TileTypes.wall && trapsOnWalls.Length > 0) {
								  		CreateOnWall(trapsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 0f));
								  	}
								  	else if(floor.GetTile(x, y - 1) == Floor.TileTypes.wall && trapsOnWalls.Length > 0) {
								  		CreateOnWall(trapsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
								  	}
								  	else if(floor.GetTile(x + 1, y) == Floor.TileTypes.wall && trapsOnWalls.Length > 0) {
								  		CreateOnWall(trapsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
								  	}
								  	else if(floor.GetTile(x, y + 1) == Floor.TileTypes.wall && trapsOnWalls.Length > 0) {
								  		CreateOnWall(trapsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
								  	}
								  	else if(trapsObjects1.Length > 0) {
										container = CustomPhotonNetwork.Instantiate(trapsObjects1[Random.Range(0, trapsObjects1.Length)].name, new Vector2(x, y), Quaternion.identity);
									}
								}
								else if(trapsObjects1.Length > 0) {
									container = CustomPhotonNetwork.Instantiate(trapsObjects1[Random.Range(0, trapsObjects1.Length)].name, new Vector2(x, y), Quaternion.identity);
								}
								// Traps add to the room's price: 20 for tier 1 traps and 100 for
								// tier 2 traps.
								room.price += 20;
								occupieds[x, y] = true;
							}
							else if(PlayerPrefs.GetInt("curDeep") > 3 && trapsObjects2.Length > 0) {
								container = CustomPhotonNetwork.Instantiate(trapsObjects2[Random.Range(0, trapsObjects2.Length)].name, new Vector2(x, y), Quaternion.identity);
								room.price += 100;
								occupieds[x, y] = true;
							}
						}
					}
					else if (Random.value < 0.06f + Mathf.Clamp(0.005f * (PlayerPrefs.GetInt("curDeep") - 1), 0, 0.2f)
							+ (mobs < 3 ? 0.15f : 0) + (GameManager.Instance.mobsGo.Count < 10 ? 0.015f : 0)
							&& !character) {
								
						// The mob chance per cell is 0.06, plus 0.005 per depth above 1 (at most
						// 0.2), plus 0.15 while the room has fewer than 3 mobs, plus 0.015 while
						// fewer than 10 mobs exist; at depth 11 that is 0.275 for the first three.
						// Past 3 mobs, the cell is skipped once the room reaches its share of
						// maxMobsDefault, or once the total exceeds maxMobsDefault plus a third of
						// the depth.
						if ((mobs > 3 && mobs >= GenerManager.maxMobsDefault / rooms.Count) || (mobs > 3 && GameManager.Instance.mobsGo.Count > (GenerManager.maxMobsDefault + PlayerPrefs.GetInt("curDeep") / 3))) {
							continue;
						}
						if(GenerateOnAnyFloor != null && GenerateOnAnyFloor.mobsList != null && GenerateOnAnyFloor.mobsList.Count > 0 && Random.value < 0.08f) {
							container = CustomPhotonNetwork.Instantiate(GenerateOnAnyFloor.mobsList[Random.Range(0, GenerateOnAnyFloor.mobsList.Count)].name, new Vector3(x, y), Quaternion.identity);
						}
						else {
							if(monstersLevelLists.Length <= PlayerPrefs.GetInt("curDeep", 1)) {
								container = CustomPhotonNetwork.Instantiate(monstersLevelLists[monstersLevelLists.Length - 1].mobsList[Random.Range(0, monstersLevelLists[monstersLevelLists.Length - 1].mobsList.Count)].name, new Vector3(x, y), Quaternion.Euler(0,0,Random.Range(0,360))); 
							}
							else {
								container = CustomPhotonNetwork.Instantiate(monstersLevelLists[PlayerPrefs.GetInt("curDeep", 1) - 1].mobsList[Random.Range(0, monstersLevelLists[PlayerPrefs.GetInt("curDeep", 1) - 1].mobsList.Count)].name, new Vector3(x, y), Quaternion.Euler(0,0,Random.Range(0,360)));
							}
						}

						int lvl = GetRandomMobLvl();
						if(stairsRoom) {
							// Mobs in the stairs room get 5 to 11 extra levels.
							lvl += Random.Range(5, 12);
						}
						container.GetComponent<Creature>().lvl = lvl;
						if(GameManager.Instance.curDungLvl <= 1 && PlayerPrefs.GetInt("Endless") != 1) {
							container.GetComponent<Creature>().lvl = Mathf.Clamp(container.GetComponent<Creature>().lvl, 4, 25);							
						}
						container.GetComponent<Creature>().Init();
						GameManager.Instance.AddMob(container.GetComponent<AIController>(), true);

						// The mob's price feeds the container tier that BuildEnvironment chooses
						// later.
						room.price += container.GetComponent<Mob>().mobPrice;
						occupieds[x, y] = true;
						mobs++;
						container = null;
						room.monstersCount++;
					}
					
				}
				// Offline, stairs and floor traps still held in container are parented here, so
				// the child sweeps in RestartGeneration and BuildFloor remove them; mobs were
				// already cleared from container above.
				if (container != null && BoltNetwork.IsConnected == false) {
					container.transform.parent = transform;
					container = null;
				}
			}
		}
	}

	/// <summary>
	/// Mob level from the depth plus a random bonus scaled by player levels. The player offset
	/// (level / 5 per listed player, plus the network global level / 5, or the saved level / 4
	/// offline) is capped at 18 to 25 times the connection count online, or 18 to 25 plus five per
	/// depth offline. rnd spans -16 to 4 + offset, shifted down by 3 to 7 at depths 1 and 2 and up
	/// by 3 to 7 past depth 5.
	/// </summary>
	public static int GetRandomMobLvl() {
		int charactersOffsetLvl = 0;
		if(GameManager.Instance.Player_Mine(true)) {
			foreach(var ch in GameManager.Instance.playerList) {
				charactersOffsetLvl += ch.lvl / 5;
			}
		}
		if(BoltNetwork.IsConnected) {
			charactersOffsetLvl += GlobalEventListener_Dungeon.GetGlobalLvl(8) / 5;
		}
		else {
			charactersOffsetLvl += FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0) / 4;
		}

		charactersOffsetLvl = Mathf.Clamp(charactersOffsetLvl, 0, BoltNetwork.IsConnected ? Random.Range(18,26) * (int)BoltMatchmaking.CurrentSession.ConnectionsCurrent : Random.Range(18,26) + PlayerPrefs.GetInt("curDeep", 1) * 5);
		int rnd = Random.Range(-16, 5 + charactersOffsetLvl);
               
		if(PlayerPrefs.GetInt("curDeep", 1) <= 2) {
			rnd -= Random.Range(3, 8);
		}
		else if(PlayerPrefs.GetInt("curDeep", 1) > 5) {
			rnd += Random.Range(3, 8);
		}

		// Also sets curDungLvl to the saved depth. The result is depth / 3 + Random.Range(1,
		// depth) + Random.Range(0, depth, or depth / 2 below 3) + max(rnd, 0); at depth 9 with rnd
		// 10 that is 3 + 1..8 + 0..8 + 10, so 14 to 29.
		GameManager.Instance.curDungLvl = PlayerPrefs.GetInt("curDeep", 1);
		charactersOffsetLvl = GameManager.Instance.curDungLvl / 3 + Random.Range(1, GameManager.Instance.curDungLvl) + Random.Range(0, GameManager.Instance.curDungLvl / (PlayerPrefs.GetInt("curDeep") < 3 ? 2 : 1))
						+ (rnd > 0 ? rnd : 0);
		return charactersOffsetLvl;
	}

    /// <summary>
    /// Adds decorations and floor overlay tiles across the map. Each floor cell gets a 17% roll.
    /// Beside a wall it receives a usable wall object or wall decor facing the first wall found,
    /// checked in x - 1, y - 1, x + 1, y + 1 order; elsewhere it gets a free decoration offset by
    /// up to half a cell. Usable wall objects are skipped in prefab rooms, on occupied cells, and
    /// when decorsOnly is set.
    /// </summary>
    public void BuildDecorations(bool decorsOnly = false) {
		GameObject container = null;
		for (int x = 0; x < sizeX; x++) {
			for (int y = 0; y < sizeY; y++) {
				bool useOnWallDecor = UsableObjectsOnWalls.Length > 0 && TileFromRoom(x,y)?.manualRoom == null;
				
				if(decorsOnly) {
					useOnWallDecor = false;
				}

				if (floor.GetTile(x, y) == Floor.TileTypes.floor && Random.value < 0.17f) {
					bool avest = floor.GetTile(x-1,y) == Floor.TileTypes.wall;
					bool north = floor.GetTile(x,y-1) == Floor.TileTypes.wall;
					bool est = floor.GetTile(x+1,y) == Floor.TileTypes.wall;
					bool south = floor.GetTile(x,y+1) == Floor.TileTypes.wall;

					if(avest || north || est || south) {
						if(useOnWallDecor && Random.value < ChanceOfUsableObjectsOnWalls && occupieds[x, y] == false) {
							if(avest) {
								container = CreateOnWall(UsableObjectsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 0f));
							}
							else if(north) {
								container = CreateOnWall(UsableObjectsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
							}
							else if(est) {
								container = CreateOnWall(UsableObjectsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
							}
							else if(south) {
								container = CreateOnWall(UsableObjectsOnWalls, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
							}
							occupieds[x, y] = true;
						}
						else if(decorOnWalls.Count > 0) {
							if(avest) {
								container = CreateOnWall(decorOnWalls.ToArray(), new Vector2(x, y), Quaternion.Euler(0, 0, 0f));
							}
							else if(north) {
								container = CreateOnWall(decorOnWalls.ToArray(), new Vector2(x, y), Quaternion.Euler(0, 0, 90));
							}
							else if(est) {
								container = CreateOnWall(decorOnWalls.ToArray(), new Vector2(x, y), Quaternion.Euler(0, 0, 180));
							}
							else if(south) {
								container = CreateOnWall(decorOnWalls.ToArray(), new Vector2(x, y), Quaternion.Euler(0, 0, 270));
							}
						}
					}
					else {
						if(decorations.Count > 0) {
							container = Instantiate(decorations[decorations.Count == 1 ? 0 : Random.Range(0, decorations.Count)],  new Vector2(x + Random.Range(-0.5f, 0.5f), y + Random.Range(-0.5f, 0.5f)), Quaternion.identity);
						}
					}
					
					if (container != null && BoltNetwork.IsConnected == false) {
						container.transform.parent = transform;
					}
				}
				if(randomTile.Count > 0) {
					if(floor.GetTile(x, y) == Floor.TileTypes.floor || floor.HasNeighbour(x,y, Floor.TileTypes.floor)) {
						var index = randomTile.Count > 1 ? Random.Range(0, randomTile.Count) : 0;
						// The noise offset is depth squared plus twice the location value, so the
						// same depth and location give the same pattern. Depth 4 and location 3
						// give 22, and cell (5, 7) then samples the noise at (2.7, 2.9). Each cell
						// uses a randomly chosen entry's tile and threshold.
						var pn = PlayerPrefs.GetInt("curDeep", 1) * PlayerPrefs.GetInt("curDeep", 1) + (int)GameManager.Instance.location * 2;
						if (Mathf.PerlinNoise((pn + x) / 10f, (pn + y) / 10f) < randomTile[index].chance) {
							tilemap_FloorTop.SetTile(new Vector3Int(x,y,0), randomTile[index].tile);
						}
					}
				}
			}
		}
		// The overlay's trigger components take their settings from the first entry only.
		if(randomTile.Count > 0) {
			if(tilemap_FloorTop.TryGetComponent(out TilemapTrigger_CustomMoveSpeed trigger1)) {
				trigger1.useCustomSpeed = randomTile[0].customSpeed != 1f;
				trigger1.customSpeed = randomTile[0].customSpeed;
				trigger1.surfaceType = randomTile[0].surfaceType;
			}
			if(tilemap_FloorTop.TryGetComponent(out TilemapTrigger_CustomAppearance trigger2)) {
				trigger2.showHeadOnly = randomTile[0].showHeadOnly;
				trigger2.customStepsParticles = randomTile[0].customStepsParticles;
				trigger2.stepsAfterExitTime = randomTile[0].stepsAfterExitTime;
				trigger2.customStepsParticles_AfterExit = randomTile[0].customStepsParticles_AfterExit;
			}
		}
	}

	/// <summary>
	/// Set by CreateCharacter once a player has been placed; WaitWhileFloorGenerate polls it.
	/// </summary>
	public bool CharacterHasMoved {
		get; private set;
	}
	/// <summary>
	/// Places the local player at position, reusing an existing one when possible: first the
	/// GameManager's own player, then an object tagged Player that is owned here or offline, and
	/// only then a new instance of the saved character. Clients add up to 0.4 of random offset
	/// unless it is disabled. Online, the Bolt state transform is forced to match, and the server
	/// stores the spawn point for clients.
	/// </summary>
	public void CreateCharacter(Vector2 position, bool useRandomOffset = true) {
		if(GameManager.Instance && GameManager.Instance.Player_Mine(true)) {
			if (BoltNetwork.IsConnected && BoltNetwork.IsServer == false) {
				GameManager.Instance.Player_Mine(true).transform.position = position + (useRandomOffset ? new Vector2(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f)) : Vector2.zero);
			}
			else {
				GameManager.Instance.Player_Mine(true).transform.position = position;
			}
			if (BoltNetwork.IsConnected) {
				GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>().state.ForceTransform(GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>().state.CreatureTransform, GameManager.Instance.Player_Mine(true).transform.position);
				if(BoltNetwork.IsServer) {
					GlobalEventListener_Dungeon.CachedSpawnPosition = position;
				}
			}
			
			GameManager.Instance.Player_Mine(true).GetComponent<PlayerController>().Init();
		}
		else {
			if (GameObject.FindGameObjectWithTag("Player")) {
				if (BoltNetwork.IsConnected == false || GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterPhotonController>().entity.IsOwner) {
					if (BoltNetwork.IsConnected && BoltNetwork.IsServer == false) {
						GameObject.FindGameObjectWithTag("Player").transform.position = position + (useRandomOffset ? new Vector2(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f)) : Vector2.zero);
					}
					else {
	                	GameObject.FindGameObjectWithTag("Player").transform.position = position;
					}
					
					if (BoltNetwork.IsConnected) {
						GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>().state.ForceTransform(GameManager.Instance.Player_Mine(true).GetComponent<CharacterPhotonController>().state.CreatureTransform, GameObject.FindGameObjectWithTag("Player").transform.position);
						if(BoltNetwork.IsServer) {
							GlobalEventListener_Dungeon.CachedSpawnPosition = position;
						}
					}
					
					GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().Init();
					CharacterHasMoved = true;
					return;
				}
			}
			// No usable player exists yet, so this spawns the character saved under curChar,
			// through Bolt when connected, with a random facing, and registers it.
			int index = FileBasedPrefs.GetInt("curChar", 0);
			GameObject player = BoltNetwork.IsConnected ? (GameObject)BoltNetwork.Instantiate(characters[index], position, Quaternion.Euler(0, 0, Random.Range(0, 360))) : Instantiate(characters[index], position, Quaternion.Euler(0, 0, Random.Range(0, 360)));
			player.GetComponent<Creature>().Init();

			GameManager.Instance.RegisterPlayer(player);
			GameManager.Instance.Player_Add(player.GetComponent<Character>());
		}
		CharacterHasMoved = true;
	}

    #endregion
	
	#region Shadows

    /// <summary>
    /// Lists the directions whose neighbour is floor: e is x + 1, s is y - 1, w is x - 1 and n is y
    /// + 1.
    /// </summary>
    List<direction> GetNeighbourFloor(int x, int y) {
		List<direction> dirs = new List<direction>();
		if(floor.GetTile(x + 1, y) == Floor.TileTypes.floor) {
    		dirs.Add(direction.e);
        }
        if(floor.GetTile(x, y - 1) == Floor.TileTypes.floor) {
    		dirs.Add(direction.s);
        }
        if(floor.GetTile(x - 1, y) == Floor.TileTypes.floor) {
    		dirs.Add(direction.w);
        }
        if(floor.GetTile(x, y + 1) == Floor.TileTypes.floor) {
    		dirs.Add(direction.n);
        }
        return dirs;
    }

	[Header("Shadows")]
	public CompositeCollider2D compositeCollider;
	public Transform shadowsContainer;
	public Transform shadowsContainer2;
	public GameObject shadowPrefab;
	public WeightedRandom_GameObject[] shadowPrefabVariations;
	
    private List<Vector2Int>shadowsList = new List<Vector2Int>();
	public bool ResacnPathOnStart = true;
	public bool DebugCorridors;
	public List<Color> CorridorColors;

	private List<Vector2> debugList = new List<Vector2>();
	private List<Vector2> debugList2 = new List<Vector2>();

	/// <summary>
	/// Picks the shadow prefab for a wall cell. Random variations are used only when requested and
	/// available, and only when x lies in 8 to sizeX - 8 and y in 8 to sizeY - 8. They are turned
	/// toward a random floor neighbour (e 0, n 90, w 180, s -90 degrees), or in a random direction
	/// if there is none.
	/// </summary>
	public GameObject GetShadowPrefab(int x, int y, bool useRandomShadow, out Vector3 rotation) {
		rotation = Vector3.zero;
		
		if(!useRandomShadow ||  shadowPrefabVariations.Length == 0 || x <= 7 || x >= sizeX - 7 || y <= 7 || y >= sizeY - 7) {
			return shadowPrefab;
		}
		
		List<direction> dirs;
		dirs = GetNeighbourFloor(x,y);

		direction dir;
		if(dirs.Count == 0) {
			dir = (direction)Random.Range(0, 4);
		}
		else if(dirs.Count == 1) {
			dir = dirs[0];
		}
		else {
			dir = dirs[Random.Range(0, dirs.Count)];
		}

		switch(dir) {
			case direction.w:
				rotation = new Vector3(0,0,180);
				break;
			case direction.n:
				rotation = new Vector3(0,0,90);
				break;
			case direction.e:
				rotation = new Vector3(0,0,0);
				break;
			case direction.s:
				rotation = new Vector3(0,0,-90);
				break;
		}
		return WeightedRandom_GameObject.GetRandomItem(shadowPrefabVariations).item;
	}

	/// <summary>
	/// Rebuilds shadow polygons from the composite collider. It can first regenerate the path grid
	/// over the whole map. It then copies each collider path, with full light penetration, into the
	/// SFPolygon child at the same index under shadowsContainer, appending new children as the
	/// index check decides.
	/// </summary>
	[ContextMenu("UpdateSFSS")]
	public void UpdateSFSS() {
		if(ResacnPathOnStart) {
			GameManager.Instance.WG.GenerateGrid(0, 0, sizeX, sizeY);
		}

		for (int i = 0; i < compositeCollider.pathCount; i++)
		{
			Vector2[] colliderPath = new Vector2[compositeCollider.GetPathPointCount(i)];
			compositeCollider.GetPath(i, colliderPath);
			if(shadowsContainer.childCount >= i || !shadowsContainer.GetChild(i).GetComponent<SFPolygon>()) {
				GameObject currentCollider = new GameObject("child " + i);
				currentCollider.transform.SetParent(shadowsContainer);
				currentCollider.AddComponent<SFPolygon>();
				currentCollider.transform.localPosition = Vector3.zero;
			}
			

			shadowsContainer.GetChild(i).GetComponent<SFPolygon>()._lightPenetration = 1f;
			shadowsContainer.GetChild(i).GetComponent<SFPolygon>()._CopyVertsFromCollider(colliderPath, compositeCollider.offset);
		}
	}

    /// <summary>
    /// Clears one cell on the floor, minimap and wall tilemaps; the floor-top overlay is not
    /// touched.
    /// </summary>
    private void ClearTile(int x, int y) {
		tilemap_Floor.SetTile(new Vector3Int(x, y, 0), null);
		tilemap_Minimap.SetTile(new Vector3Int(x, y, 0), null);
		tilemap_Walls.SetTile(new Vector3Int(x, y, 0), null);
	}

	/// <summary>
	/// Paints one cell by type. Floor marks the WorldGrid cell walkable when it lies inside the
	/// grid, excluding its last row and column. Walls, and destr cells drawn as walls, get a shadow
	/// object when a floor cell touches them orthogonally, recorded for destruction when
	/// storeDestrData is set. Destr cells with DestrWalls become floor plus a networked breakable
	/// object, and empty cells get a background tile only when that is enabled.
	/// </summary>
	private void CreateTile(int x, int y, Floor.TileTypes type) {

		GameObject go = null;

		if(GameManager.Instance.WG == null) {
			GameManager.Instance.WG = GameManager.Instance.GetComponent<WorldGrid>();
		}
		switch (type) {
			case Floor.TileTypes.floor:
				tilemap_Floor.SetTile(new Vector3Int(x, y, 0), floorTile);
				tilemap_Minimap.SetTile(new Vector3Int(x, y, 0), floorMinimap);
				if (x >= 0 && x < GameManager.Instance.WG.passageMap.GetLength(0)-1 && y >= 0 && (y) < GameManager.Instance.WG.passageMap.GetLength(1) - 1) {
					GameManager.Instance.WG.passageMap[x, y] = true;
				}
				break;
			case Floor.TileTypes.wall:
                Vector3 r;
                if (wallsTileFull != null) tilemap_Walls.SetTile(new Vector3Int(x, y, 0), wallsTileFull); else tilemap_Walls.SetTile(new Vector3Int(x, y, 0), wallsTile);
                if (generateFloorUnderWalls) tilemap_Floor.SetTile(new Vector3Int(x, y, 0), floorTile);
				if (floor.HasLineNeighbour(x, y, Floor.TileTypes.floor)) {
					go = Instantiate(GetShadowPrefab(x,y, true, out r), new Vector2(x,y), Quaternion.Euler(r));
					if (storeDestrData)
                    {
                        shadowsList.Add(new Vector2Int(x, y));
                        if(destroyableWallsCache != null && !destroyableWallsCache.ContainsKey(new Vector2Int(x, y)))
                            destroyableWallsCache.Add(new Vector2Int(x, y), go);
                    }
				}									// Shadows
                tilemap_Minimap.SetTile(new Vector3Int(x, y, 0), wallsMinimap);
                break;
			case Floor.TileTypes.destr:
                Vector3 rot2;
                if (useDestrWalls && DestrWalls != null)
                {
                    tilemap_Floor.SetTile(new Vector3Int(x, y, 0), floorTile);
                    tilemap_Minimap.SetTile(new Vector3Int(x, y, 0), floorMinimap);
					go = CustomPhotonNetwork.Instantiate(DestrWalls.name, new Vector2(x,y), Quaternion.identity);
                }
                else
                {
                    if (wallsTileFull != null) tilemap_Walls.SetTile(new Vector3Int(x, y, 0), wallsTileFull);
                    else tilemap_Walls.SetTile(new Vector3Int(x, y, 0), wallsTile);
                    if (generateFloorUnderWalls) tilemap_Floor.SetTile(new Vector3Int(x, y, 0), floorTile);
                    if (floor.HasLineNeighbour(x, y, Floor.TileTypes.floor)) {
						go = Instantiate(GetShadowPrefab(x,y, true, out rot2), new Vector2(x,y), Quaternion.Euler(rot2));
						shadowsList.Add(new Vector2Int(x, y));
                        if (storeDestrData)
                        {
                            if(destroyableWallsCache != null && !destroyableWallsCache.ContainsKey(new Vector2Int(x, y)))
                                destroyableWallsCache.Add(new Vector2Int(x, y), go);
                        }
					}									   // Shadows
                    tilemap_Minimap.SetTile(new Vector3Int(x, y, 0), wallsMinimap);
                }
				break;
			case Floor.TileTypes.empty:
                if(generateBackground)
                    tilemap_Walls.SetTile(new Vector3Int(x, y, 0), bgTile);
                tilemap_Minimap.SetTile(new Vector3Int(x, y, 0), bgMinimap);
                break;
		}
		// Local objects are parented here and named by type and cell; Bolt entities are left
		// unparented.
		if(go != null && !go.GetComponent<BoltEntity>()) {
			go.transform.parent = transform;
            go.name = $"{type.ToString()} ({x},{y})";
		}
	}
	
	/// <summary>
	/// True when some room has no neighbour yet.
	/// </summary>
	bool AnyRoomsHasNotNeighbor() {
		foreach(var room in rooms) {
			if(room.neighbour == null) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks through Graph that every room is reachable from room 0. Marks are 1 for unvisited, 2
	/// for queued and 3 for done; each pass finishes the first queued room and queues its unvisited
	/// neighbours, until nothing is queued. Example: with three rooms and only the edge 0-1, room 1
	/// is queued and finished, room 2 stays at 1, and the result is false.
	/// </summary>
	public bool IsConnected() {
        int rn = rooms.Count;
        int[] reachabilityArr = new int[rn];
        bool allReachable = false;
        int index = 0;
        int rooms_count = 0;

        for (int i = 0; i < rn; i++) {
			reachabilityArr[i] = 1;
		}
        reachabilityArr[0] = 2;
        do {
            allReachable = true;
            for (int i = 0; i < rn; i++) {
                if (reachabilityArr[i] == 2) {
                    reachabilityArr[i] = 3;
                    index = i;
                    break;
                }
            }
            for (int i = 0; i < rn; i++) {
                if (Graph[index, i] == true && reachabilityArr[i] == 1) {
                    reachabilityArr[i] = 2;
                }
            }
            for (int i = 0; i < rn; i++) {
                if (reachabilityArr[i] == 2) {
					allReachable = false;
				}
            }
        } while (allReachable == false);
        for (int i = 0; i < rn; i++) {
            if (reachabilityArr[i] == 1) {
				rooms_count++;
			}
        }
		return rooms_count == 0;
    }

	/// <summary>
	/// Runs synchronously despite its name. For each unlinked room, it links the nearest room and
	/// walks a corridor from a door cell on the side facing it to a door cell on the neighbour's
	/// side facing back. The cells go into a new corridors entry. A rectangle door sits 1 to Height
	/// - 3 cells (or Length - 3) from the corner, while prefab rooms use their fixed offsets.
	/// </summary>
	public void GenerateCorridorsCoroutine() {
        for (int i = 0; i < rooms.Count; i++) {
            
            Room curRoom = rooms[i];

            if (curRoom.neighbour == null) {
                int x, y, tx, ty, nearestIndex;
                Vector2 mod;
                direction dir;
                Room nearestRoom;
                nearestRoom = curRoom.neighbour = GetNearest(curRoom, out dir, out nearestIndex);
                direction dirNearby;

                if (nearestRoom != null) {
                    corridors.Add(new List<Vector2>());
                    dirNearby = GetDirectionToRoom(curRoom.neighbour, curRoom);
                    switch (dir) {
                        case direction.w:
                            x = curRoom.x1 - 1;
                            y = curRoom.manualRoom ? curRoom.y1 + curRoom.manualRoom.DoorWest : curRoom.y1 + Random.Range(1, curRoom.Height - 2);
                            break;
                        case direction.n:
                            x = curRoom.manualRoom ? curRoom.x1 + curRoom.manualRoom.DoorNorth : curRoom.x1 + Random.Range(1, curRoom.Length - 2);
                            y = curRoom.y2;
                            break;
                        case direction.e:
                            x = curRoom.x2;
                            y = curRoom.manualRoom ? curRoom.y1 + curRoom.manualRoom.DoorEst : curRoom.y1 + Random.Range(1, curRoom.Height - 2);
                            break;
                        case direction.s:
                            x = curRoom.manualRoom ? curRoom.x1 + curRoom.manualRoom.DoorSouth : curRoom.x1 + Random.Range(1, curRoom.Length - 2);
                            y = curRoom.y1 - 1;
                            break;
                        default:
                            x = curRoom.x1;
                            y = curRoom.y1;
                            break;
                    }
                    switch (dirNearby) {
                        case direction.w:
                            tx = curRoom.neighbour.x1 - 1;
                            ty = curRoom.neighbour.manualRoom ? curRoom.neighbour.y1 + curRoom.neighbour.manualRoom.DoorWest : curRoom.neighbour.y1 + Random.Range(1, curRoom.neighbour.Height - 2);
                            break;
                        case direction.n:
                            tx = curRoom.neighbour.manualRoom ? curRoom.neighbour.x1 + curRoom.neighbour.manualRoom.DoorNorth : curRoom.neighbour.x1 + Random.Range(1, curRoom.neighbour.Length - 2);
                            ty = curRoom.neighbour.y2;
                            break;
                        case direction.e:
                            tx = curRoom.neighbour.x2;
                            ty = curRoom.neighbour.manualRoom ? curRoom.neighbour.y1 + curRoom.neighbour.manualRoom.DoorEst : curRoom.neighbour.y1 + Random.Range(1, curRoom.neighbour.Height - 2);
                            break;
                        case direction.s:
                            tx = curRoom.neighbour.manualRoom ? curRoom.neighbour.x1 + curRoom.neighbour.manualRoom.DoorSouth : curRoom.neighbour.x1 + Random.Range(1, curRoom.neighbour.Length - 2);
                            ty = curRoom.neighbour.y1 - 1;
                            break;
                        default:
                            tx = curRoom.neighbour.x1;
                            ty = curRoom.neighbour.y1;
                            break;
                    }
                    int fail = 0;
                    // Greedy walk: each step moves to the orthogonal neighbour nearest the target
                    // that is not already on this path and is empty, outside every room's margin,
                    // or inside a rectangle room. A target next to the current cell is recorded,
                    // both rooms are marked connected in Graph, and the walk ends. With no step
                    // available the walk ends unconnected; more than 125 steps returns and leaves
                    // the later rooms for the next pass.
                    while (x != tx || y != ty) {
                        
                        corridors[corridors.Count - 1].Add(new Vector2(x, y));

                        mod = Vector2.zero;
                        float dist = float.PositiveInfinity;
                        for (int ix = -1; ix <= 1; ix++) { for (int iy = -1; iy <= 1; iy++) {
                                if (Mathf.Abs(ix) != Mathf.Abs(iy))
                                {
                                    if (floor.GetTile(x + ix, y + iy) == Floor.TileTypes.empty || TileFromRoom(x + ix, y + iy) == null || TileFromRoom(x + ix, y + iy).manualRoom == null)
                                    {
                                        if(!corridors[corridors.Count-1].Contains(new Vector2(x + ix, y + iy))) {
                                            if((new Vector2(x + ix, y + iy) - new Vector2(tx,ty)).sqrMagnitude < dist){
                                                Debug.DrawLine(new Vector3(tx, ty, -8), new Vector3(x + ix, y + iy, -8), Color.red);
                                                dist = (new Vector2(x + ix, y + iy) - new Vector2(tx, ty)).sqrMagnitude;
                                                mod = new Vector2(ix, iy);
                                            }
                                        }
                                    }
                                    if (x + ix == tx && y + iy == ty)
                                    {
                                        corridors[corridors.Count - 1].Add(new Vector2(tx, ty));
                                        Graph[i, nearestIndex] = true;
                                        Graph[nearestIndex, i] = true;
                                        corridors[corridors.Count - 1].Add(new Vector2(x, y));
                                        x = tx;
                                        y = ty;
                                        mod = Vector2.zero;
                                        break;
                                    }
                                }
                        } }
                        fail++;
                        if(fail > 125) {
							return;
						}
                        if (mod.x != 0) {
                            x += (int)mod.x;    
                        }
                        else if (mod.y != 0) {
                            y += (int)mod.y;
                        }
						else {
							break;
						}
                    }
                }
            }
	    }
    }

    /// <summary>
    /// Returns the first room whose rectangle, widened to x1 - 1 through x2 + 1 and y1 - 1 through
    /// y2 + 1 inclusive, contains the cell, or null if none does.
    /// </summary>
    private Room TileFromRoom(int x, int y) {
        foreach (var r in rooms) {
            if (x >= r.x1 - 1 && x <= r.x2 + 1 && y >= r.y1 - 1 && y <= r.y2 + 1) {
                return r;
            }
        }
        return null;
    }

	/// <summary>
	/// Finds the room with the nearest center, skipping r itself and rooms already linked to r. For
	/// a prefab room, it rejects candidates whose direction from r falls on a side without a door
	/// (offset -1). n returns the chosen room's index, and GetDirectionToRoom sets D for each
	/// closer candidate examined.
	/// </summary>
	Room GetNearest(Room r, out direction D, out int n) {
		float distance = float.PositiveInfinity;
		Room rFinal = null;
		n = 0;
		D = direction.w;
		for(int i = 0; i < rooms.Count; i++) {
			Room cur = rooms[i];
			if(cur != r && cur.neighbour != r) {
				if((r.Center - cur.Center).sqrMagnitude < distance) {
					bool isOk = true;

					D = GetDirectionToRoom(r, cur);
					
					if(r.manualRoom) {
						switch(D) {
							case direction.w:
								if(r.manualRoom.DoorWest == -1) {
									isOk = false;
								}
								break;
							case direction.n:
								if(r.manualRoom.DoorNorth == -1) {
									isOk = false;
								}
								break;
							case direction.e:
								if(r.manualRoom.DoorEst == -1) {
									isOk = false;
								}
								break;
							case direction.s:
								if(r.manualRoom.DoorSouth == -1) {
									isOk = false;
								}
								break;
						}
					}
					if(isOk) {
						distance = (r.Center - cur.Center).sqrMagnitude;
						rFinal = cur;
						n = i;
					}
				}
			}
		}

		return rFinal;
	}

	/// <summary>
	/// Direction from a toward b along the larger center gap, picked at random on a tie: w when b
	/// lies at lower x, e at higher x, s at lower y and n at higher y. For a prefab room, it falls
	/// back in a fixed order per direction to a side whose door offset is positive; if no offset is
	/// positive, the computed direction stays.
	/// </summary>
	private direction GetDirectionToRoom(Room a, Room b) {
		direction d;
		bool yd;
		if(Mathf.Abs(a.centerX - b.centerX) > Mathf.Abs(a.centerY - b.centerY)) {
			yd = true;
		}
		else if(Mathf.Abs(a.centerX - b.centerX) == Mathf.Abs(a.centerY - b.centerY)) {
			yd = Random.value < 0.5 ?  true : false;
		}
		else {
			yd = false;
		}

		if(yd == true && a.manualRoom == null) {
			d = a.centerX > b.centerX ? direction.w : direction.e;
		}
		else if(yd == false && a.manualRoom == null) {
			d = a.centerY > b.centerY ? direction.s : direction.n;
		}
		else {
			if(yd == true) {
				d = a.centerX > b.centerX ? direction.w : direction.e;
			}
			else {
				d = a.centerY > b.centerY ? direction.s : direction.n;
			}


			if(a.manualRoom) {

				if(d == direction.w) {
					if(a.manualRoom.DoorWest > 0) {
						d = direction.w;
					}
					else if(a.manualRoom.DoorNorth > 0) {
						d = direction.n;
					}
					else if(a.manualRoom.DoorSouth > 0) {
						d = direction.s;
					}
					else if(a.manualRoom.DoorEst > 0) {
						d = direction.e;
					}
				}
				else if(d == direction.n) {
					if(a.manualRoom.DoorNorth > 0) {
						d = direction.n;
					}
					else if(a.manualRoom.DoorWest > 0) {
						d = direction.w;
					}
					else if(a.manualRoom.DoorEst > 0) {
						d = direction.e;
					}
					else if(a.manualRoom.DoorSouth > 0) {
						d = direction.s;
					}
				}
				else if(d == direction.e) {
					if(a.manualRoom.DoorEst > 0) {
						d = direction.e;
					}
					else if(a.manualRoom.DoorNorth > 0) {
						d = direction.n;
					}
					else if(a.manualRoom.DoorSouth > 0) {
						d = direction.s;
					}
					else if(a.manualRoom.DoorWest > 0) {
						d = direction.w;
					}
				}
				else if(d == direction.s) {
					if(a.manualRoom.DoorSouth > 0) {
						d = direction.s;
					}
					else if(a.manualRoom.DoorWest > 0) {
						d = direction.w;
					}
					else if(a.manualRoom.DoorEst > 0) {
						d = direction.e;
					}
					else if(a.manualRoom.DoorNorth > 0) {
						d = direction.n;
					}
				}
			}
		}

		return d;
	}

	#endregion
	
	#region Destroy
	
	/// <summary>
	/// Turns a wall cell into floor: it removes the wall tile, repaints the minimap, and paints
	/// floor over the 3x3 around it. Each neighbour that is not floor, touches floor orthogonally
	/// and has no shadow yet gets a plain shadow, and an empty neighbour among them becomes a destr
	/// cell. Objects cached on the cell are destroyed, and the shadow polygons are rebuilt.
	/// </summary>
	public void DestroyTile(int x, int y) {
		floor.SetTile(x, y, Floor.TileTypes.floor);

		tilemap_Walls.SetTile(new Vector3Int(x, y, 0), null);
		tilemap_Minimap.SetTile(new Vector3Int(x, y, 0), floorMinimap);
		
		for(int xx = x-1; xx <= x+1; xx++) {
			for(int yy = y-1; yy <= y+1; yy++) {
				tilemap_Floor.SetTile(new Vector3Int(xx, yy, 0), floorTile);
				if(floor.HasLineNeighbour(xx, yy, Floor.TileTypes.floor) && floor.GetTile(xx,yy) != Floor.TileTypes.floor && !shadowsList.Contains(new Vector2Int(xx, yy))) {
					if (floor.GetTile(xx,yy) == Floor.TileTypes.empty) {
						floor.SetTile(xx, yy, Floor.TileTypes.destr);
					}
					tilemap_Minimap.SetTile(new Vector3Int(xx, yy, 0), wallsMinimap);
                    Vector3 r;
                    GameObject go = Instantiate(GetShadowPrefab(xx,yy, false, out r), new Vector2(xx,yy), Quaternion.Euler(r), transform);
					shadowsList.Add(new Vector2Int(xx, yy));
                    if (storeDestrData && destroyableWallsCache != null && !destroyableWallsCache.ContainsKey(new Vector2Int(xx, yy)))
                        destroyableWallsCache.Add(new Vector2Int(xx, yy), go);
				}
			}
		}

		var position = new Vector2Int(x, y);
		if(objectsOnWallCache != null && objectsOnWallCache.Count > 0 && objectsOnWallCache.ContainsKey(position)) {
				
			for(int i = objectsOnWallCache[position].Count - 1; i >= 0; i--) {
				Destroy(objectsOnWallCache[position][i]);
			}
			objectsOnWallCache.Remove(position);
		}

		if(DelayUpdateSFSS() != null)
			StopCoroutine(DelayUpdateSFSS());
		StartCoroutine(DelayUpdateSFSS());
	}

	/// <summary>
	/// Moves the current shadow polygons into shadowsContainer2, which is created beside
	/// shadowsContainer if missing, then waits for the end of the frame and rebuilds into the
	/// emptied container. The old polygons are destroyed only afterwards, so shadows stay in the
	/// scene until the new ones exist.
	/// </summary>
	private IEnumerator DelayUpdateSFSS() {
		if(shadowsContainer2 == null) {
			shadowsContainer2 = new GameObject("shadowsContainer2").transform;
			shadowsContainer2.SetParent(shadowsContainer.parent);
		}

		if(shadowsContainer.childCount > 0) {
			for(int i = shadowsContainer.childCount - 1; i >= 0; i--) {
				shadowsContainer.GetChild(i).SetParent(shadowsContainer2);
			}
		}


		yield return new WaitForEndOfFrame();
		UpdateSFSS();

		if(shadowsContainer2.childCount > 0) {
			for(int i = shadowsContainer2.childCount - 1; i >= 0; i--) {
				Destroy(shadowsContainer2.GetChild(i).gameObject);
			}
		}
	}
	#endregion
}
