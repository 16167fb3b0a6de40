using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using c;

/// <summary>
/// Classes for creating procedural levels.
/// </summary>
[System.Serializable]
public partial class Floor
{
    /// <summary>
    /// 2D matrix of texture blocks.
    /// </summary>
    [SerializeField]
    public TileTypes[,] map;
    /// <summary>
    /// Create map.
    /// </summary>
    /// <param name="sizeX"></param>
    /// <param name="sizeY"></param>
    public Floor(int sizeX, int sizeY) => map = new TileTypes[sizeX, sizeY];

    /// <summary>
    /// Both coordinates are floored, so (2.9, -0.1) reads cell (2, -1), which is out of range and
    /// returns empty.
    /// </summary>
    public TileTypes GetTile(Vector2 pos) => GetTile(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y));

    /// <summary>
    /// Get the type of tile at a given point.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public TileTypes GetTile(int x, int y)
    {
        // The outermost ring counts as out of range too. On a 48-wide map, only x 1..46 return
        // their stored type.
        if ((x > 0) && (x < map.GetLength(0) - 1) && (y > 0) && (y < map.GetLength(1) - 1)) return map[x, y];
        return TileTypes.empty;
    }
    /// <summary>
    /// Checking to see if a given point has neighboring points of the same type
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool HasNeighbour(int x, int y, TileTypes type)
    {
        // Checks the eight surrounding cells. Border and outside cells read as empty, so asking
        // for empty is true next to an edge.
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                if ((i != 0) || (j != 0))
                {
                    if (GetTile(x + i, y + j) == type) return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Checking to see if a given point has neighboring points of the same type
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool HasLineNeighbour(int x, int y, TileTypes type)
    {
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                // Keeps only the four orthogonal neighbours; diagonals are skipped.
                if (Mathf.Abs(i) != Mathf.Abs(j))
                {
                    if ((i != 0) || (j != 0))
                    {
                        if (GetTile(x + i, y + j) == type) return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Width of a level in blocks
    /// </summary>
    /// <returns></returns>
    public int GetWidth()
    {
        // A null map reports size 0 instead of throwing.
        if (map == null) return 0;
        return map.GetLength(0);
    }
    /// <summary>
    /// Height of a level in blocks
    /// </summary>
    /// <returns></returns>
    public int GetHeight()
    {
        if (map == null) return 0;
        return map.GetLength(1);
    }
    /// <summary>
    /// Fill in one block
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="type"></param>
    public void SetTile(int x, int y, TileTypes type)
    {
        // Has no bounds check, unlike GetTile. It can write border cells, and out-of-range indices
        // throw.
        map[x, y] = type;
    }
    /// <summary>
    /// Fill the area of the level with the appropriate block.
    /// </summary>
    /// <param name="x1"></param>
    /// <param name="x2"></param>
    /// <param name="y1"></param>
    /// <param name="y2"></param>
    /// <param name="type"></param>
    public void FillArea(int x1, int x2, int y1, int y2, TileTypes type)
    {
        // x2 and y2 are width and height, not end coordinates. FillArea(3, 4, 10, 2) fills x 3..6
        // and y 10..11.
        for (int i = x1; i < x1 + x2; i++)
        {
            for (int j = y1; j < y1 + y2; j++)
            {
                SetTile(i, j, type);
            }
        }
    }
    /// <summary>
    /// Check in the given area to see if there are any floor.
    /// </summary>
    /// <param name="x1"></param>
    /// <param name="y1"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public bool CheckFieldFloor(int x1, int y1, int width, int height, int offset)
    {
        // Any padded cell within the 8-cell margin counts as occupied. On a 48-wide map, only x
        // 9..38 can be free; the same holds for y.
        int scale = 8;
        for (int i = x1 - offset; i < x1 + width + offset; i++)
        {
            for (int j = y1 - offset; j < y1 + height + offset; j++)
            {
                if (i <= scale || i >= map.GetLength(0) - (scale + 1) || j <= scale || j >= map.GetLength(1) - (scale + 1)) return true;
                if (GetTile(i, j) == TileTypes.floor) return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Empty the level
    /// </summary>
    public void ClearMap()
    {
        for (int i = 0; i < map.GetLength(0); i++)
        {
            for (int j = 0; j < map.GetLength(1); j++)
            {
                map[i, j] = TileTypes.empty;
            }
        }
    }
    /// <summary>
    /// Create the correct outline of the map.
    /// </summary>
    public void NormalizeMap()
    {
        // First pass: empty cells that touch floor in any of the eight directions become walls.
        // The last row and column are never visited, and border cells are never counted as
        // neighbours.
        for (int i = 0; i < map.GetLength(0) - 1; i++)
        {
            for (int j = 0; j < map.GetLength(1) - 1; j++)
            {
                if (map[i, j] == TileTypes.empty)
                {
                    for (int r = -1; r <= 1; r++)
                    {
                        for (int t = -1; t <= 1; t++)
                        {
                            if ((i + r > 0) && (i + r < map.GetLength(0) - 1) && (j + t > 0) && (j + t < map.GetLength(1) - 1))
                            {
                                if (map[i + r, j + t] == TileTypes.floor)
                                {
                                    map[i, j] = TileTypes.wall;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Second pass, which needs the walls from the first: a wall with no empty cell in its 3x3
        // block becomes destr. Because borders read as empty, walls next to an edge stay walls.
        for (int i = 0; i < map.GetLength(0) - 1; i++)
        {
            for (int j = 0; j < map.GetLength(1) - 1; j++)
            {
                if (GetTile(i, j) == TileTypes.wall)
                {
                    bool clear = true;
                    for (int r = -1; r <= 1; r++)
                    {
                        for (int t = -1; t <= 1; t++)
                        {
                            if (GetTile(i + r, j + t) == TileTypes.empty) clear = false;
                        }
                    }
                    if (clear) map[i, j] = TileTypes.destr;
                }
            }
        }
    }

    /// <summary>
    /// Set boolMap by map
    /// </summary>
    /// <param name="boolMap"></param>
    public void SetBoolMap(bool[,] boolMap)
    {
        // The map takes boolMap's size; true becomes floor and false becomes empty.
        map = new TileTypes[boolMap.GetLength(0), boolMap.GetLength(1)];
        for (int x = 0; x < map.GetLength(0); x++)
        {
            for (int y = 0; y < map.GetLength(1); y++)
            {
                map[x, y] = boolMap[x, y] ? TileTypes.floor : TileTypes.empty;
            }
        }
    }

    /// <summary>
    /// Keeps the current size and ignores positions outside it. Contains is a linear scan, so the
    /// cost is width × height × positions.
    /// </summary>
    public void SetPositionsArray(Vector2[] positions)
    {
        for (int x = 0; x < map.GetLength(0); x++)
        {
            for (int y = 0; y < map.GetLength(1); y++)
            {
                map[x, y] = positions.Contains(new Vector2(x, y)) ? TileTypes.floor : TileTypes.empty;
            }
        }
    }
    public void SetPositionsArray(string data)
    {
        List<Vector2Int> positions = new List<Vector2Int>();
        // Expected format is "x:y" pairs joined by ';', e.g. "3:4;5:6" marks (3,4) and (5,6) as
        // floor. Pieces without exactly one colon are skipped, and non-numeric parts make
        // int.Parse throw.
        string[] pairs = data.Split(';');
        foreach (string pair in pairs)
        {
            string[] coordinates = pair.Split(':');
            if (coordinates.Length == 2)
            {
                int x = int.Parse(coordinates[0]);
                int y = int.Parse(coordinates[1]);
                Vector2Int newPosition = new Vector2Int(x, y);
                positions.Add(newPosition);
            }
        }
        for (int x = 0; x < map.GetLength(0); x++)
        {
            for (int y = 0; y < map.GetLength(1); y++)
            {
                map[x, y] = positions.Contains(new Vector2Int(x, y)) ? TileTypes.floor : TileTypes.empty;
            }
        }
    }

    /// <summary>
    /// Get boolMap from map
    /// </summary>
    /// <returns></returns>
    public bool[,] GetBoolMap
    {
        get
        {
            // Only floor maps to true; walls and destr become false. A null map yields an
            // all-false 48x48 grid.
            if (map != null)
            {
                bool[,] boolMap = new bool[map.GetLength(0), map.GetLength(1)];
                for (int x = 0; x < map.GetLength(0); x++)
                {
                    for (int y = 0; y < map.GetLength(1); y++)
                    {
                        boolMap[x, y] = map[x, y] == TileTypes.floor;
                    }
                }
                return boolMap;
            }
            return new bool[48, 48];
        }
    }
}
