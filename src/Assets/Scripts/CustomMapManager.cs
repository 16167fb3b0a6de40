/*
 * Builds a layered tilemap view of a custom map stored as JSON and spawns the player on it. Awake
 * sorts the editor tiles by index and creates a floor tilemap from the prefab for each non-wall
 * tile. It then loads the map saved under the customMapDATA preference. LoadCustomMap parses the
 * JSON into CurrentMap, passes per-tile depths to it, rebuilds it from its wrapper, redraws the
 * wall and floor layers, spawns the selected character and then loads map objects. RedrawMap and
 * InstantiateCharacter both read CurrentMap, so they need a loaded map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UnityEngine;
using UnityEngine.Tilemaps;
using static GameManager;

public class CustomMapManager : MonoBehaviour
{
    [Header("Scene Data")]
    public Tilemap tilemap_FloorPrefab;
    /// <summary>
    /// Floor layers indexed by depth: a cell's zPos picks the layer its floor tile is drawn on, and
    /// layer 0 receives a fallback tile wherever it is empty.
    /// </summary>
    public List<Tilemap> tilemap_Floor;
    public Tilemap tilemap_Walls;

    [Header("Objects")]
    public GameObject[] characters;
    /// <summary>
    /// After SortTilesByIndex, allTiles[0] is the lowest-index tile, and RedrawMap uses it as the
    /// base floor.
    /// </summary>
    public List<InEditor_Tile> allTiles;

    [Header("Map Data")]
    public PocketRoguesMap CurrentMap;

    void Awake()
    {
        // Sorting comes first so that layer creation and the depth table built in LoadCustomMap
        // see tiles in index order.
        SortTilesByIndex();
        tilemap_Floor = new List<Tilemap>();

        for (int i = 0; i < allTiles.Count; i++)
        {
            if (!allTiles[i].IsWall)
            {
                tilemap_Floor.Add(Instantiate(tilemap_FloorPrefab, tilemap_Walls.transform.parent));
                // Higher layers sit further back in z. For example, for i = 4 the layer index is 4
                // / 2 = 2 and z = 1 - 4 / 2f = -1.
                tilemap_Floor[i / 2].transform.localPosition = new Vector3(-.5f, -.5f, 1f - i / 2f);
                tilemap_Floor[i / 2].tileAnchor = new Vector3(.5f, .5f, i);
                tilemap_Floor[i / 2].name = "TileMap_Floor [z" + (i / 2) + "]";

                // Sorting order follows the layer index, so a higher layer draws over a lower one.
                tilemap_Floor[i / 2].GetComponent<TilemapRenderer>().sortingOrder = i / 2;
            }
        }

        // The map is loaded last so the floor layers already exist when RedrawMap indexes them.
        LoadCustomMap(FileBasedPrefs.GetString("customMapDATA", ""));
    }

    void SortTilesByIndex()
    {
        allTiles = allTiles.OrderBy(tile => tile.index).ToList<InEditor_Tile>();
    }

    public void LoadCustomMapFromFile(string path)
    {
        // Reads the whole file as text and handles it exactly like JSON stored in preferences.
        LoadCustomMap(File.ReadAllText(path));
    }

    public void LoadCustomMap(string mapJSON)
    {
        CurrentMap = JsonUtility.FromJson<PocketRoguesMap>(mapJSON);
        // deeps gets one entry per entry of the manager's sorted list, each holding the zPos of
        // the tile at that index in allTiles.
        int[] deeps = new int[InEditor_Manager.Instance.sortedList.Count];
        for (int i = 0; i < deeps.Length; i++)
        {
            if (allTiles != null)
                deeps[i] = allTiles[i].zPos;
        }
        // Depths are handed over before LoadMapFromWrapper, and both run before RedrawMap reads
        // Map.
        CurrentMap.SetDeeps(deeps);
        CurrentMap.LoadMapFromWrapper();
        RedrawMap();
        Debug.Log("SpawnPositions count: " + CurrentMap.SpawnPosition.Count);
        Debug.Log("SpawnRotation count: " + CurrentMap.SpawnRotation.Count);
        if (CurrentMap.SpawnPosition.Count > 0)
            Debug.Log("SpawnPositions[0]: " + CurrentMap.SpawnPosition[0]);
        if (CurrentMap.SpawnRotation.Count > 0)
            Debug.Log("SpawnRotation[0]: " + CurrentMap.SpawnRotation[0]);
        // The player is spawned before the map's objects are loaded.
        InstantiateCharacter();
        CurrentMap.LoadObjects(false);
    }

    public void RedrawMap()
    {
        // Collects each wall cell that touches a non-wall cell or, with wallsBorders on, a
        // different wall, with no duplicates.
        List<Vector2Int> positions = new List<Vector2Int>();
        positions.Clear();
        for (int x = 0; x < CurrentMap.SizeX; x++)
        {
            for (int y = 0; y < CurrentMap.SizeY; y++)
            {
                if (CurrentMap.CheckPoint(x, y, false, 0))
                {
                    // Walls
                    bool borders = true;
                    // borders stays true only for a wall whose neighbors are all walls (the same
                    // wall when wallsBorders is on); such a wall is drawn with its background tile
                    // instead of its normal tile.
                    if (CurrentMap.Map[x, y].IsWall)
                    {
                        for (int i = -1; i <= 1; i++)
                        {
                            for (int j = -1; j <= 1; j++)
                            {
                                if (CurrentMap.CheckPoint(x + i, y + j, false, 0))
                                {
                                    if (CurrentMap.Map[x + i, y + j] is InEditor_TileWall == false || (InEditor_System.Instance.wallsBorders && CurrentMap.Map[x + i, y + j] != CurrentMap.Map[x, y]))
                                    {
                                        if (!positions.Contains(new Vector2Int(x, y)))
                                        {
                                            positions.Add(new Vector2Int(x, y));
                                        }
                                        borders = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Non-wall cells set the wall layer to null, so a wall tile from an earlier
                    // draw does not remain there.
                    tilemap_Walls.SetTile(new Vector3Int(x, y, 0), CurrentMap.Map[x, y].IsWall ? (borders ? ((InEditor_TileWall)CurrentMap.Map[x, y])._backgroundTile : CurrentMap.Map[x, y]._tile) : null);

                    // From the cell's own depth upward, a wall clears every layer and a floor
                    // clears occupied layers, dropping the undertile entries stored at those
                    // depths.
                    for (int z = CurrentMap.Map[x, y].zPos; z < tilemap_Floor.Count; z++)
                    {
                        if (CurrentMap.Map[x, y].IsWall || tilemap_Floor[z].GetTile(new Vector3Int(x, y, 0)) != null)
                        {
                            tilemap_Floor[z].SetTile(new Vector3Int(x, y, 0), null);
                            //MapUndertiles
                            if (CurrentMap.MapUndertiles.ContainsKey(new Vector3Int(x, y, z)))
                                CurrentMap.MapUndertiles.Remove(new Vector3Int(x, y, z));
                        }
                    }

                    // Undertiles
                    if (CurrentMap.MapUndertiles != null && CurrentMap.MapUndertiles.Count > 0)
                    {
                        // Scans from the top layer down and draws only the highest stored
                        // undertile that is not on the cell's own depth.
                        for (int i = tilemap_Floor.Count - 1; i >= 0; i--)
                        {
                            if (i != CurrentMap.Map[x, y].zPos)
                            {
                                if(CurrentMap.MapUndertiles.ContainsKey(new Vector3Int(x, y, i)))
                                {
                                    var tileWrap = CurrentMap.MapUndertiles[new Vector3Int(x, y, i)];
                                    tilemap_Floor[i].SetTile(new Vector3Int(x, y, 0), tileWrap._tile);
                                    break;
                                }
                            }
                        }
                    }

                    // Gives every checked cell a base tile on layer 0 when nothing else was drawn
                    // there.
                    if (tilemap_Floor[0].GetTile(new Vector3Int(x, y, 0)) == null)
                    {
                        tilemap_Floor[0].SetTile(new Vector3Int(x, y, 0), allTiles[0]._tile);
                    }

                    // The cell's own floor tile is drawn last on its zPos layer.
                    if (!CurrentMap.Map[x, y].IsWall)
                        tilemap_Floor[CurrentMap.Map[x, y].zPos].SetTile(new Vector3Int(x, y, 0), CurrentMap.Map[x, y].IsWall ? null : CurrentMap.Map[x, y]._tile);
                }
            }
        }
        // Once the map is initialized, each non-wall cell copies its tile onto its depth layer at
        // every adjacent wall cell. Where a wall touches several floor cells, the last one visited
        // in x-then-y order wins.
        if (CurrentMap.isInitialized)
            for (int x = 0; x < CurrentMap.SizeX; x++)
            {
                for (int y = 0; y < CurrentMap.SizeY; y++)
                {
                    if (CurrentMap.CheckPoint(x, y, true, 0))
                    {
                        if (!(CurrentMap.Map[x, y] is InEditor_TileWall))
                        {
                            for (int i = -1; i <= 1; i++)
                            {
                                for (int j = -1; j <= 1; j++)
                                {
                                    if (CurrentMap.CheckPoint(x + i, y + j, false, 0))
                                    {
                                        if (CurrentMap.Map[x + i, y + j] is InEditor_TileWall)
                                        {
                                            tilemap_Floor[CurrentMap.Map[x, y].zPos].SetTile(new Vector3Int(x + i, y + j, 0), CurrentMap.Map[x, y]._tile);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
    }

    public void InstantiateCharacter()
    {
        // Index 0 of both spawn lists is read, so SpawnRotation needs an entry whenever
        // SpawnPosition has one.
        if (CurrentMap.SpawnPosition != null && CurrentMap.SpawnPosition.Count > 0)
        {
            // The stored curChar value indexes characters directly and defaults to 0.
            int idPlayerPrefab = FileBasedPrefs.GetInt("curChar", 0);
            // The spawn rotation is applied as degrees around the z axis.
            GameObject player = Instantiate(characters[idPlayerPrefab], CurrentMap.SpawnPosition[0], Quaternion.Euler(0, 0, CurrentMap.SpawnRotation[0]));
            player.GetComponent<Creature>().Init();
            // Instance resolves through the static GameManager import, and registration happens
            // after Init.
            Instance.RegisterPlayer(player);
        }
    }
}
