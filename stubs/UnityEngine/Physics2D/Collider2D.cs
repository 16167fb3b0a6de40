// Stand-in for UnityEngine 2D colliders (Unity engine): circles and axis-aligned boxes at the transform, headless.
using System.Collections.Generic;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    // One simple world-space shape: a circle (Radius) or an axis-aligned box (Half extents).
    internal struct Shape2D
    {
        public bool Circle;
        public Vector2 Center;
        public Vector2 Half;
        public float Radius;

        public Rect Aabb
        {
            get
            {
                Vector2 h = Circle ? new Vector2(Radius, Radius) : Half;
                return new Rect(Center - h, h * 2f);
            }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        /// <summary>
        /// Stored only: a collider marked usedByComposite still collides with its own shapes,
        /// whereas Unity hands those shapes to the CompositeCollider2D instead.
        /// </summary>
        public bool usedByComposite;

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        // Adds this collider's world shapes that may touch area (the tilemap collider uses area to pick cells).
        internal abstract void AddShapes(List<Shape2D> into, Rect area);

        internal Vector2 WorldCenter
        {
            get { return (Vector2)transform.TransformPoint(offset); }
        }

        internal Vector2 WorldScale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        internal virtual Rect WorldAabb
        {
            get
            {
                List<Shape2D> list = new List<Shape2D>();
                AddShapes(list, new Rect(-1e7f, -1e7f, 2e7f, 2e7f));
                if (list.Count == 0) return new Rect(WorldCenter, Vector2.zero);
                Rect r = list[0].Aabb;
                for (int i = 1; i < list.Count; i++)
                {
                    Rect o = list[i].Aabb;
                    float x0 = Mathf.Min(r.xMin, o.xMin), y0 = Mathf.Min(r.yMin, o.yMin);
                    r = new Rect(x0, y0, Mathf.Max(r.xMax, o.xMax) - x0, Mathf.Max(r.yMax, o.yMax) - y0);
                }
                return r;
            }
        }

        public Bounds bounds
        {
            get
            {
                Rect r = WorldAabb;
                return new Bounds(new Vector3(r.center.x, r.center.y, transform.position.z), new Vector3(r.width, r.height, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return Physics2D.Touches(this, new Shape2D { Center = point }, 0f);
        }

        public bool IsTouching(Collider2D other)
        {
            return Physics2D.Touching(this, other);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override void AddShapes(List<Shape2D> into, Rect area)
        {
            Vector2 s = WorldScale;
            into.Add(new Shape2D { Circle = true, Center = WorldCenter, Radius = radius * Mathf.Max(s.x, s.y) });
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override void AddShapes(List<Shape2D> into, Rect area)
        {
            // The box stays axis-aligned whatever the transform's rotation, unlike Unity, where a
            // BoxCollider2D turns with its transform.
            into.Add(new Shape2D { Center = WorldCenter, Half = Vector2.Scale(size, WorldScale) * 0.5f });
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// A capsule counts as its full bounding box, with square corners, unlike Unity's rounded
        /// ends.
        /// </summary>
        internal override void AddShapes(List<Shape2D> into, Rect area)
        {
            into.Add(new Shape2D { Center = WorldCenter, Half = Vector2.Scale(size, WorldScale) * 0.5f });
        }
    }

    // Polygon and edge colliders count as the bounding box of their points.
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override void AddShapes(List<Shape2D> into, Rect area)
        {
            if (points == null || points.Length == 0) return;
            Vector2 mn = points[0], mx = points[0];
            foreach (Vector2 p in points) { mn = Vector2.Min(mn, p); mx = Vector2.Max(mx, p); }
            Vector2 s = WorldScale;
            into.Add(new Shape2D { Center = (Vector2)transform.TransformPoint(offset + (mn + mx) * 0.5f), Half = Vector2.Scale(mx - mn, s) * 0.5f });
        }
    }

    /// <summary>
    /// Unity's EdgeCollider2D derives from Collider2D and is an open line with no inside; here it
    /// inherits the filled bounding box of its points.
    /// </summary>
    public class EdgeCollider2D : PolygonCollider2D
    {
    }

    // Cells of the Tilemap on this object that hold a tile, each a box of one cell.
    public class TilemapCollider2D : Collider2D
    {
        internal override Rect WorldAabb
        {
            get
            {
                Tilemap map = GetComponent<Tilemap>();
                if (map == null) return new Rect(WorldCenter, Vector2.zero);
                BoundsInt cb = map.cellBounds;
                Vector2 a = (Vector2)map.CellToWorld(cb.min) + offset, b = (Vector2)map.CellToWorld(cb.max) + offset;
                return new Rect(Vector2.Min(a, b), new Vector2(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y)));
            }
        }

        internal override void AddShapes(List<Shape2D> into, Rect area)
        {
            Tilemap map = GetComponent<Tilemap>();
            if (map == null) return;
            BoundsInt cb = map.cellBounds;
            Vector3Int a = map.WorldToCell(new Vector3(area.xMin, area.yMin, 0));
            Vector3Int b = map.WorldToCell(new Vector3(area.xMax, area.yMax, 0));
            // Only cells inside both the queried area and cellBounds are visited; cellBounds max
            // is exclusive, hence the minus one.
            int x0 = Mathf.Max(Mathf.Min(a.x, b.x), cb.xMin), x1 = Mathf.Min(Mathf.Max(a.x, b.x), cb.xMax - 1);
            int y0 = Mathf.Max(Mathf.Min(a.y, b.y), cb.yMin), y1 = Mathf.Min(Mathf.Max(a.y, b.y), cb.yMax - 1);
            Vector2 half = map.CellSize * 0.5f;
            for (int x = x0; x <= x1; x++)
                for (int y = y0; y <= y1; y++)
                {
                    Vector3Int cell = new Vector3Int(x, y, 0);
                    if (map.HasColliderTile(cell)) into.Add(new Shape2D { Center = (Vector2)map.GetCellCenterWorld(cell) + offset, Half = half });
                }
        }
    }

    // Merges the tilemap collider on its object: its paths are one square per filled cell; it adds no shapes itself.
    public class CompositeCollider2D : Collider2D
    {
        private List<Vector2[]> Paths()
        {
            List<Vector2[]> paths = new List<Vector2[]>();
            TilemapCollider2D tc = GetComponent<TilemapCollider2D>();
            if (tc == null) return paths;
            List<Shape2D> cells = new List<Shape2D>();
            tc.AddShapes(cells, new Rect(-1e7f, -1e7f, 2e7f, 2e7f));
            foreach (Shape2D s in cells)
            {
                Vector2 c = (Vector2)transform.InverseTransformPoint(s.Center), h = s.Half;
                paths.Add(new[] { c + new Vector2(-h.x, -h.y), c + new Vector2(h.x, -h.y), c + new Vector2(h.x, h.y), c + new Vector2(-h.x, h.y) });
            }
            return paths;
        }

        public int pathCount
        {
            get { return Paths().Count; }
        }

        public int GetPathPointCount(int index)
        {
            return Paths()[index].Length;
        }

        public int GetPath(int index, Vector2[] points)
        {
            Vector2[] p = Paths()[index];
            System.Array.Copy(p, points, Mathf.Min(p.Length, points.Length));
            return p.Length;
        }

        internal override void AddShapes(List<Shape2D> into, Rect area)
        {
        }
    }
}
