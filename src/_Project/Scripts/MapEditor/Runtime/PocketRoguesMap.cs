/*
 * Holds an editable tile map and converts it to and from the form that is saved. The working state
 * is a 2D grid of tile assets plus a dictionary of covered tiles. The PrepareToSave methods
 * flatten the grid into rows of tile indexes and the dictionary into parallel key and index lists,
 * and they turn the scene's objects and spawn markers into lists. On load, LoadMapFromWrapper
 * rebuilds the grid through the editor manager's sortedList, and LoadObjects and
 * LoadSpawnPositions create the saved objects and markers. Drawing goes through DrawOnMap, which
 * checks the border and records any lower tile it covers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class PocketRoguesMap
{

    [SerializeField]
    public string MapTitle = "New Pocket Rogues Map";

    /// <summary>
    /// Unity's serializer does not store multidimensional arrays or dictionaries, so the grid and
    /// the undertiles live only in memory and are saved through mapWrapper and the undertile lists.
    /// </summary>
    [NonSerialized]
    public InEditor_Tile[,] Map;
    /// <summary>
    /// Keyed by cell x, y and the covered tile's depth, so one cell can hold several covered tiles
    /// at different depths.
    /// </summary>
    [NonSerialized]
    public Dictionary<Vector3Int, InEditor_Tile> MapUndertiles = new Dictionary<Vector3Int, InEditor_Tile>();

    /// <summary>
    /// Optional depth per tile index, applied in LoadMapFromWrapper only when the array is long
    /// enough for that index.
    /// </summary>
    [SerializeField]
    public int[] deeps;
    [SerializeField]
    public List<MapData> mapWrapper;
   
    /// <summary>
    /// undertile_indexes[i] belongs to undertile_keys[i]; PrepareToSaveMap rebuilds both together.
    /// </summary>
    [SerializeField]
    public List<int> undertile_indexes = new List<int>();
    [SerializeField]
    public List<Vector3Int> undertile_keys = new List<Vector3Int>();

    /// <summary>
    /// SpawnPosition[i] pairs with SpawnRotation[i], the z rotation in degrees.
    /// </summary>
    [SerializeField]
    public List<Vector2> SpawnPosition = new List<Vector2>();
    [SerializeField]
    public List<float> SpawnRotation = new List<float>();

    [SerializeField]
    public List<DungObject> savingObjects;

    /// <summary>
    /// Margin kept clear of non-wall tiles; the constructor adds it on each side.
    /// </summary>
    public const int Borders = 6;
    public int SizeX
    {
        get
        {
            if(Map != null)
            return Map.GetLength(0);
            else return 0;
        }
    }
    public int SizeY
    {
        get
        {
            if (Map != null)
                return Map.GetLength(1);
            else return 0;
        }
    }

    public bool isInitialized
    {
        get
        {
            return (Map != null && SizeX > 0 && SizeY > 0);
        }
    }
    
    /// <summary>
    /// Allocates the requested size plus 6 on each side (12 = 2 * Borders): a 10 by 8 request gives
    /// a 22 by 20 grid. CheckPoint's strict test keeps row 0 and column 0 out of FillMap, so those
    /// cells stay null.
    /// </summary>
    public PocketRoguesMap(int sizeX, int sizeY, InEditor_Tile defaultTiles)
    {
        Map = new InEditor_Tile[sizeX+12, sizeY+12];
        FillMap(0, 0, sizeX + 12, sizeY + 12, defaultTiles);
    }

    public void SetDeeps(int[] deeps)
    {
        this.deeps = deeps;
    }

    public void LoadMapFromWrapper()
    {
        // Width comes from the first row's length and height from the row count, so mapWrapper
        // needs at least one row and every row must be at least that long.
        Map = new InEditor_Tile[mapWrapper[0].indexes.Length, mapWrapper.Count];

        for (int iy = 0; iy < SizeY; iy++)
        {
            for (int ix = 0; ix < SizeX; ix++)
            {
                // -1 marks an empty cell, which stays null.
                if (mapWrapper[iy].indexes[ix] != -1)
                {
                    // Saved values are tile indexes into the manager's sortedList.
                    Map[ix, iy] = InEditor_Manager.Instance.sortedList[mapWrapper[iy].indexes[ix]];
                    if (deeps != null && deeps.Length > mapWrapper[iy].indexes[ix])
                    {
                        // This sets zPos on the tile asset itself, which every cell with that
                        // index shares.
                        Map[ix, iy].zPos = deeps[mapWrapper[iy].indexes[ix]];
                    }
                }
            }
        }

        MapUndertiles = new Dictionary<Vector3Int, InEditor_Tile>();
        if (undertile_indexes.Count > 0)
        {
            // Pairs stop at the shorter list; a repeated key would make Dictionary.Add throw.
            for (int ik = 0; ik < undertile_indexes.Count && ik < undertile_keys.Count; ik++)
            {
                MapUndertiles.Add(undertile_keys[ik], InEditor_Manager.Instance.sortedList[undertile_indexes[ik]]);
            }
        }
    }

    public void LoadObjects(bool unloadAfter)
    {
        if (savingObjects != null && savingObjects.Count > 0)
        {
            foreach(DungObject o in savingObjects)
            {
                // Only the last segment of the saved path is used, so the prefab must load by that
                // bare name from a Resources folder.
                string[] sp = o.path.Split('/');
                var obj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(sp[sp.Length - 1]), o.position, o.rotation);
                // True loads into the editor: objects go under the editor parents and are frozen
                // below. False instead registers AI-driven objects with the game manager.
                if (unloadAfter)
                {
                    obj.transform.SetParent(obj.GetComponent<Mob>() ? InEditor_Manager.Instance.CreaturesParent : InEditor_Manager.Instance.ObjectsParent);
                }
                obj.transform.localScale = o.size;

                if (unloadAfter)
                {
                    // Kinematic bodies are not moved by physics, so placed objects keep their
                    // positions while being edited.
                    Rigidbody2D[] bodies = obj.GetComponentsInChildren<Rigidbody2D>();
                    if (bodies != null)
                    {
                        foreach (Rigidbody2D b in bodies)
                        {
                            b.bodyType = RigidbodyType2D.Kinematic;
                        }
                    }
                    Container[] containers = obj.GetComponentsInChildren<Container>();
                    if (containers != null)
                    {
                        foreach (Container c in containers)
                        {
                            c.EDITOR_OBJECT = true;
                        }
                    }
                    UsableObject[] usableObjects = obj.GetComponentsInChildren<UsableObject>();
                    if (usableObjects != null)
                    {
                        foreach (UsableObject uO in usableObjects)
                        {
                            uO.EDITOR_OBJECT = true;
                        }
                    }
                    // In the editor, mobs are left uninitialised and their pathfinding AI is
                    // disabled.
                    if (obj.GetComponentInChildren<Mob>())
                    {
                        obj.GetComponentInChildren<Mob>().EnableShadows(InEditor_System.Instance.autoupdateShadows);
                        obj.GetComponentInChildren<Mob>().initialed = false;
                    }
                    if (obj.GetComponentInChildren<Pathfinding.AIBase>())
                    {
                        obj.GetComponentInChildren<Pathfinding.AIBase>().enabled = false;
                    }
                }
                else
                {
                    if (GameManager.Instance && obj.GetComponent<AIController>())
                    {
                        GameManager.Instance.AddMob(obj.GetComponent<AIController>(), true);
                    }
                }
                // Put "isEditor" code ABOVE!!
            }
        }
    }

    public void LoadSpawnPositions()
    {
        if(SpawnPosition.Count > 0)
        {
            for(int i = 0; i < SpawnPosition.Count && i < SpawnRotation.Count; i++)
            {
                // Uses ObjectsSystem[1] when more than one spawn was saved and ObjectsSystem[0]
                // for a single spawn; only indexes present in both lists are created.
                GameObject sP = UnityEngine.Object.Instantiate((SpawnPosition.Count > 1) ? InEditor_Manager.Instance.ObjectsSystem[1] : InEditor_Manager.Instance.ObjectsSystem[0], SpawnPosition[i], Quaternion.Euler(0, 0, (float)SpawnRotation[i]), InEditor_Manager.Instance.ObjectsParent), sPHolder = sP;

                // EditorEnable registers the new marker and applies its replacement rules against
                // the markers already placed.
                sPHolder.GetComponent<InEditor_Object>()?.EditorEnable();
            }
        }
    }

    public void PrepareToSaveMap()
    {
        // Rebuilt on every save, so no rows from an earlier save remain.
        mapWrapper = new List<MapData>();
        mapWrapper.Clear();

        undertile_indexes = new List<int>();
        undertile_keys = new List<Vector3Int>();
        // Each covered tile is saved as its key plus its index; its depth stays in the key's z.
        foreach(var tile in MapUndertiles)
        {
            undertile_keys.Add(tile.Key);
            undertile_indexes.Add(tile.Value.index);
        }

        // Rows are written by y, each holding indexes in x order, matching how LoadMapFromWrapper
        // reads mapWrapper[iy].indexes[ix].
        for (int iy = 0; iy < SizeY; iy++)
        {
            List<InEditor_Tile> row = new List<InEditor_Tile>();
            for (int ix = 0; ix < SizeX; ix++)
            {
                row.Add(Map[ix, iy]);
            }
            mapWrapper.Add(new MapData(row.ToArray()));
        }

    }

    public void PrepareToSaveObjects()
    {
        savingObjects = new List<DungObject>();
        savingObjects.Clear();

        // Only direct children that carry SavingObject are saved, objects first and then
        // creatures, each with the path later used to load it.
        if (InEditor_Manager.Instance.ObjectsParent.childCount > 0)
        {
            for (int i = 0; i < InEditor_Manager.Instance.ObjectsParent.childCount; i++)
            {
                if (InEditor_Manager.Instance.ObjectsParent.GetChild(i).GetComponent<SavingObject>())
                {
                    savingObjects.Add(new DungObject(InEditor_Manager.Instance.ObjectsParent.GetChild(i), InEditor_Manager.Instance.ObjectsParent.GetChild(i).GetComponent<SavingObject>().path));
                }
            }
        }
        if (InEditor_Manager.Instance.CreaturesParent.childCount > 0)
        {
            for (int i = 0; i < InEditor_Manager.Instance.CreaturesParent.childCount; i++)
            {
                if (InEditor_Manager.Instance.CreaturesParent.GetChild(i).GetComponent<SavingObject>())
                {
                    savingObjects.Add(new DungObject(InEditor_Manager.Instance.CreaturesParent.GetChild(i), InEditor_Manager.Instance.CreaturesParent.GetChild(i).GetComponent<SavingObject>().path));
                }
            }
        }
    }

    public void PrepareToSaveSpawnPositions()
    {
        SpawnPosition = new List<Vector2>();
        SpawnRotation = new List<float>();
        if(InEditor_SpawnPosition.InstanceS!=null && InEditor_SpawnPosition.InstanceS.Count > 0)
        {
            foreach(GameObject g in InEditor_SpawnPosition.InstanceS)
            {
                // Markers destroyed since they were registered compare equal to null and are
                // skipped.
                if (g != null)
                {
                    // The Vector3 position is narrowed to Vector2, which drops z.
                    SpawnPosition.Add(g.transform.position);
                    SpawnRotation.Add(g.transform.eulerAngles.z);
                }
            }
        }
    }

    /// <summary>
    /// Fills the rectangle starting at (x, y) with one tile and skips cells that CheckPoint
    /// rejects; undertiles are left untouched.
    /// </summary>
    public void FillMap(int x, int y, int sizeX, int sizeY, InEditor_Tile tile)
    {
        for (int ix = x; ix < x + sizeX; ix++)
        {
            for (int iy = y; iy < y + sizeY; iy++)
            {
                if (CheckPoint(ix, iy, false))
                    Map[ix, iy] = tile;
            }
        }
    }

    public void DrawOnMap(InEditor_Tile tile, int posX, int posY)
    {
        // Walls get border -1, clamped to 0, so they may go anywhere but the outer edge. Other
        // tiles must stay inside the 6-cell margin: on a 22-wide grid, walls reach x 1 to 21 and
        // other tiles x 7 to 15.
        if (CheckPoint(posX, posY, !tile.IsWall, tile is InEditor_TileWall?-1:0))
        {
            if (Map[posX, posY] != null)
            {
                // The key uses the depth of the tile being covered.
                Vector3Int pos = new Vector3Int(posX, posY, Map[posX, posY].zPos);
                // Removes any undertile already stored at this cell and depth, which also keeps
                // the Add below from throwing on a duplicate key.
                if (MapUndertiles != null && MapUndertiles.Count > 0)
                {
                    if(MapUndertiles.ContainsKey(pos))
                    {
                        MapUndertiles.Remove(pos);
                    }
                }
                if (MapUndertiles == null)
                {
                    MapUndertiles = new Dictionary<Vector3Int, InEditor_Tile>();
                }
                // Only a non-wall tile lower than the new one is kept underneath: grass at depth 1
                // painted over at depth 3 is stored at (x, y, 1), while a tile that is higher or
                // at equal depth is dropped.
                if (Map[posX, posY].zPos < tile.zPos && !Map[posX, posY].IsWall)
                {
                    MapUndertiles.Add(pos, Map[posX, posY]);
                }
            }
            Map[posX, posY] = tile;
        }
    }

    /// <summary>
    /// Accepts only cells strictly inside the border, so both index border and SizeX - border are
    /// rejected; an uninitialised map rejects every cell.
    /// </summary>
    public bool CheckPoint(int x, int y, bool useBorder = false, int borderMod = 0)
    {
        if (!isInitialized)
            return false;

        int border = useBorder ? Borders : 0;
        border += borderMod;
        if (border < 0) border = 0;

        return ((x > border && x < SizeX - border) && (y > border && y < SizeY - border));
    }

    /// <summary>
    /// One saved row: a tile index per column.
    /// </summary>
    [Serializable]
    public struct MapData
    {
        public int[] indexes;
        public MapData(InEditor_Tile[] MapRow)
        {
            indexes = new int[MapRow.Length];
            for (int ix = 0; ix < MapRow.Length; ix++)
            {
                // An empty cell is saved as -1.
                indexes[ix] = MapRow[ix] != null ? MapRow[ix].index : -1;
            }
        }
    }
}
