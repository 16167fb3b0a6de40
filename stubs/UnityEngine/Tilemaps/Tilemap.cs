// Stand-in for UnityEngine.Tilemaps (Unity engine): Grid, Tilemap (tiles kept by cell), TilemapRenderer and tile assets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        public Vector3 cellSize = new Vector3(1, 1, 0);

        public Vector3Int WorldToCell(Vector3 world)
        {
            // Only the position is subtracted, so rotation, scale and cell gap are ignored, unlike
            // Unity's GridLayout, which maps through the full transform.
            Vector3 p = world - transform.position;
            return new Vector3Int(Mathf.FloorToInt(p.x / cellSize.x), Mathf.FloorToInt(p.y / cellSize.y), 0);
        }

        public Vector3 CellToWorld(Vector3Int cell)
        {
            return transform.position + new Vector3(cell.x * cellSize.x, cell.y * cellSize.y, 0);
        }
    }

    public class Grid : GridLayout
    {
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject
    {
        internal virtual bool HasCollider { get { return true; } }
    }

    public class Tile : TileBase
    {
        public enum ColliderType { None, Sprite, Grid }

        public Sprite sprite;
        public Color color = Color.white;
        public ColliderType colliderType = ColliderType.Sprite;

        internal override bool HasCollider { get { return colliderType != ColliderType.None; } }
    }

    public class TilemapRenderer : Renderer
    {
    }

    public class Tilemap : GridLayout
    {
        // Cells and tiles kept in lists (copied by Instantiate, as Unity serializes them); the index is rebuilt when out of step.
        private List<Vector3Int> m_Cells = new List<Vector3Int>();
        private List<TileBase> m_Tiles = new List<TileBase>();
        private readonly Dictionary<Vector3Int, int> index = new Dictionary<Vector3Int, int>();

        private Dictionary<Vector3Int, int> Index
        {
            get
            {
                if (index.Count != m_Cells.Count)
                {
                    index.Clear();
                    for (int i = 0; i < m_Cells.Count; i++) index[m_Cells[i]] = i;
                }
                return index;
            }
        }
        public Color color = Color.white;
        public Vector3 tileAnchor = new Vector3(0.5f, 0.5f, 0f);

        // Cell size of the parent Grid (1 x 1 when there is none).
        internal Vector2 CellSize
        {
            get
            {
                Grid g = GetComponentInParent<Grid>();
                Vector3 cs = g != null ? g.cellSize : cellSize;
                return new Vector2(cs.x, cs.y);
            }
        }

        public GridLayout layoutGrid
        {
            get { Grid g = GetComponentInParent<Grid>(); return g != null ? (GridLayout)g : this; }
        }

        public new Vector3Int WorldToCell(Vector3 world)
        {
            Vector2 cs = CellSize;
            Vector3 p = world - transform.position;
            return new Vector3Int(Mathf.FloorToInt(p.x / cs.x), Mathf.FloorToInt(p.y / cs.y), 0);
        }

        public new Vector3 CellToWorld(Vector3Int cell)
        {
            Vector2 cs = CellSize;
            return transform.position + new Vector3(cell.x * cs.x, cell.y * cs.y, 0);
        }

        public Vector3 GetCellCenterWorld(Vector3Int cell)
        {
            Vector2 cs = CellSize;
            return CellToWorld(cell) + new Vector3(cs.x / 2f, cs.y / 2f, 0);
        }

        public void SetTile(Vector3Int cell, TileBase tile)
        {
            int i;
            bool has = Index.TryGetValue(cell, out i);
            if (tile != null)
            {
                if (has) m_Tiles[i] = tile;
                else { index[cell] = m_Cells.Count; m_Cells.Add(cell); m_Tiles.Add(tile); }
                return;
            }
            if (!has) return;
            int last = m_Cells.Count - 1;
            m_Cells[i] = m_Cells[last];
            m_Tiles[i] = m_Tiles[last];
            index[m_Cells[i]] = i;
            m_Cells.RemoveAt(last);
            m_Tiles.RemoveAt(last);
            index.Remove(cell);
        }

        public TileBase GetTile(Vector3Int cell)
        {
            int i;
            if (Index.TryGetValue(cell, out i) && m_Tiles[i] != null) return m_Tiles[i];
            return null;
        }

        public T GetTile<T>(Vector3Int cell) where T : TileBase
        {
            return GetTile(cell) as T;
        }

        public bool HasTile(Vector3Int cell)
        {
            return GetTile(cell) != null;
        }

        // Whether the cell holds a tile that makes collider shapes (used by TilemapCollider2D).
        internal bool HasColliderTile(Vector3Int cell)
        {
            TileBase t = GetTile(cell);
            return t != null && t.HasCollider;
        }

        public void ClearAllTiles()
        {
            m_Cells.Clear();
            m_Tiles.Clear();
            index.Clear();
        }

        /// <summary>
        /// Empty because cellBounds is recomputed from the filled cells on each read and so shrinks
        /// at once when tiles are removed; in Unity the bounds only shrink when this is called.
        /// </summary>
        public void CompressBounds()
        {
        }

        // The bounds of the cells that hold a tile.
        public BoundsInt cellBounds
        {
            get
            {
                if (m_Cells.Count == 0) return new BoundsInt(0, 0, 0, 0, 0, 1);
                int x0 = int.MaxValue, y0 = int.MaxValue, x1 = int.MinValue, y1 = int.MinValue;
                foreach (Vector3Int c in m_Cells)
                {
                    if (c.x < x0) x0 = c.x;
                    if (c.y < y0) y0 = c.y;
                    if (c.x > x1) x1 = c.x;
                    if (c.y > y1) y1 = c.y;
                }
                return new BoundsInt(x0, y0, 0, x1 - x0 + 1, y1 - y0 + 1, 1);
            }
        }

        public Vector3Int origin
        {
            get { return cellBounds.position; }
        }

        public Vector3Int size
        {
            get { return cellBounds.size; }
        }

        public TileBase[] GetTilesBlock(BoundsInt bounds)
        {
            List<TileBase> block = new List<TileBase>();
            foreach (Vector3Int c in bounds.allPositionsWithin) block.Add(GetTile(c));
            return block.ToArray();
        }

        public int GetUsedTilesCount()
        {
            return new HashSet<TileBase>(m_Tiles).Count;
        }
    }
}
