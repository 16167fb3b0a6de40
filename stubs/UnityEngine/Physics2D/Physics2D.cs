// Stand-in for UnityEngine.Physics2D (Unity engine): shape queries and the fixed step (motion, push-out, contact messages).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers = true;
        public static bool queriesStartInColliders = true;
        private const float Skin = 0.005f;
        private static readonly HashSet<long> ignored = new HashSet<long>();
        private static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

        private class Contact
        {
            public Collider2D A;
            public Collider2D B;
            public Vector2 Normal;
            public Rigidbody2D BodyA;
            public Rigidbody2D BodyB;
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            long x = a.GetHashCode(), y = b.GetHashCode();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
        }

        // Forgets the contacts of the last step (host reset).
        public static void ResetState()
        {
            contacts.Clear();
            ignored.Clear();
        }

        private static bool Live(Collider2D c)
        {
            if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) return false;
            Rigidbody2D rb = c.attachedRigidbody;
            return rb == null || rb.simulated;
        }

        private static List<Collider2D> Colliders(int layerMask, bool forQuery)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!Live(c) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (forQuery && c.isTrigger && !queriesHitTriggers) continue;
                list.Add(c);
            }
            return list;
        }

        // ---- shape maths ----

        private static Rect Grow(Rect r, float d)
        {
            return new Rect(r.x - d, r.y - d, r.width + 2 * d, r.height + 2 * d);
        }

        // Penetration of b into a along the normal pushing b out of a; false when apart by more than tolerance.
        private static bool Overlap(Shape2D a, Shape2D b, float tolerance, out Vector2 normal, out float depth)
        {
            normal = Vector2.zero;
            depth = 0f;
            if (a.Circle && b.Circle)
            {
                Vector2 d = b.Center - a.Center;
                float dist = d.magnitude;
                depth = a.Radius + b.Radius - dist;
                normal = dist > 1e-6f ? d / dist : Vector2.up;
                return depth >= -tolerance;
            }
            if (!a.Circle && !b.Circle)
            {
                Vector2 d = b.Center - a.Center;
                float ox = a.Half.x + b.Half.x - Mathf.Abs(d.x);
                float oy = a.Half.y + b.Half.y - Mathf.Abs(d.y);
                if (ox < -tolerance || oy < -tolerance) return false;
                if (ox < oy) { depth = ox; normal = new Vector2(d.x >= 0 ? 1 : -1, 0); }
                else { depth = oy; normal = new Vector2(0, d.y >= 0 ? 1 : -1); }
                return true;
            }
            bool flip = a.Circle;
            Shape2D box = flip ? b : a, circle = flip ? a : b;
            Vector2 local = circle.Center - box.Center;
            Vector2 closest = new Vector2(Mathf.Clamp(local.x, -box.Half.x, box.Half.x), Mathf.Clamp(local.y, -box.Half.y, box.Half.y));
            Vector2 diff = local - closest;
            float len = diff.magnitude;
            if (len > 1e-6f)
            {
                depth = circle.Radius - len;
                normal = diff / len;
            }
            else
            {
                float ex = box.Half.x - Mathf.Abs(local.x), ey = box.Half.y - Mathf.Abs(local.y);
                if (ex < ey) { depth = ex + circle.Radius; normal = new Vector2(local.x >= 0 ? 1 : -1, 0); }
                else { depth = ey + circle.Radius; normal = new Vector2(0, local.y >= 0 ? 1 : -1); }
            }
            if (flip) normal = -normal;
            return depth >= -tolerance;
        }

        private static List<Shape2D> ShapesOf(Collider2D c, Rect area)
        {
            List<Shape2D> list = new List<Shape2D>();
            c.AddShapes(list, area);
            return list;
        }

        internal static bool Touches(Collider2D c, Shape2D probe, float tolerance)
        {
            Vector2 n;
            float d;
            foreach (Shape2D s in ShapesOf(c, Grow(probe.Aabb, tolerance + 0.01f)))
                if (Overlap(s, probe, tolerance, out n, out d)) return true;
            return false;
        }

        internal static bool Touching(Collider2D a, Collider2D b)
        {
            Vector2 n;
            return Live(a) && Live(b) && Penetration(a, b, Grow(a.WorldAabb, Skin + 0.01f), Grow(b.WorldAabb, Skin + 0.01f), Skin, out n) >= -Skin;
        }

        // Deepest penetration between two colliders (normal points from a to b); -inf when apart.
        private static float Penetration(Collider2D a, Collider2D b, Rect ra, Rect rb, float tolerance, out Vector2 normal)
        {
            normal = Vector2.zero;
            float best = float.NegativeInfinity;
            if (!ra.Overlaps(rb)) return best;
            List<Shape2D> sb = ShapesOf(b, ra);
            if (sb.Count == 0) return best;
            foreach (Shape2D x in ShapesOf(a, rb))
                foreach (Shape2D y in sb)
                {
                    Vector2 n;
                    float d;
                    if (Overlap(x, y, tolerance, out n, out d) && d > best) { best = d; normal = n; }
                }
            return best;
        }

        // Entry distance of a ray into a shape; 0 when it starts inside.
        private static bool RayShape(Vector2 o, Vector2 dir, float max, Shape2D s, out float t, out Vector2 normal)
        {
            t = 0f;
            normal = -dir;
            if (s.Circle)
            {
                Vector2 m = o - s.Center;
                float c = Vector2.Dot(m, m) - s.Radius * s.Radius;
                if (c <= 0f) return queriesStartInColliders;
                float b = Vector2.Dot(m, dir);
                float disc = b * b - c;
                if (b > 0f || disc < 0f) return false;
                t = -b - Mathf.Sqrt(disc);
                normal = (o + dir * t - s.Center).normalized;
                return t <= max;
            }
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector2 nmin = Vector2.zero;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? dir.x : dir.y;
                float lo = (i == 0 ? s.Center.x : s.Center.y) - (i == 0 ? s.Half.x : s.Half.y);
                float hi = (i == 0 ? s.Center.x : s.Center.y) + (i == 0 ? s.Half.x : s.Half.y);
                if (Mathf.Abs(di) < 1e-9f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tmin) { tmin = t1; nmin = i == 0 ? new Vector2(sign, 0) : new Vector2(0, sign); }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmax < 0f) return false;
            if (tmin <= 0f) return queriesStartInColliders;
            t = tmin;
            normal = nmin;
            return t <= max;
        }

        // ---- queries ----

        private static Collider2D[] Overlapping(Shape2D probe, int layerMask)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Collider2D c in Colliders(layerMask, true))
                if (Touches(c, probe, 0f)) hits.Add(c);
            return hits.ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Overlapping(new Shape2D { Circle = true, Center = point, Radius = Mathf.Max(radius, 0f) }, layerMask);
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] all = OverlapBoxAll(point, size, angle, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            // The angle argument is ignored and the box stays axis-aligned, unlike Unity, which
            // rotates the query box by angle degrees.
            return Overlapping(new Shape2D { Center = point, Half = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f }, layerMask);
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] all = OverlapPointAll(point, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Overlapping(new Shape2D { Center = point }, layerMask);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return hits.ToArray();
            // An infinite distance is capped at 1e5 units, so colliders beyond that are not hit,
            // and fraction is measured against that cap; Unity applies no such cap.
            float reach = float.IsInfinity(distance) ? 1e5f : Mathf.Max(distance, 0f);
            Vector2 end = origin + dir * reach;
            Rect area = new Rect(Mathf.Min(origin.x, end.x), Mathf.Min(origin.y, end.y), Mathf.Abs(end.x - origin.x), Mathf.Abs(end.y - origin.y));
            foreach (Collider2D c in Colliders(layerMask, true))
            {
                float best = float.PositiveInfinity;
                Vector2 bestNormal = Vector2.zero;
                foreach (Shape2D s in ShapesOf(c, Grow(area, 0.01f)))
                {
                    float t;
                    Vector2 n;
                    if (RayShape(origin, dir, reach, s, out t, out n) && t < best) { best = t; bestNormal = n; }
                }
                if (float.IsPositiveInfinity(best)) continue;
                hits.Add(new RaycastHit2D { collider = c, point = origin + dir * best, normal = bestNormal, distance = best, fraction = reach > 0 ? best / reach : 0f });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // ---- the fixed step ----

        // Called by the core frame loop after FixedUpdate each fixed step.
        public static void Simulate(float step)
        {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>()) rb.Step(step);

            List<Collider2D> all = Colliders(AllLayers, false);
            List<Rect> boxes = new List<Rect>();
            foreach (Collider2D c in all) boxes.Add(Grow(c.WorldAabb, Skin + 0.01f));
            Dictionary<long, Contact> now = new Dictionary<long, Contact>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    if (!boxes[i].Overlaps(boxes[j])) continue;
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null) continue;
                    if (ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynA = ra != null && ra.bodyType == RigidbodyType2D.Dynamic, dynB = rb != null && rb.bodyType == RigidbodyType2D.Dynamic;
                    if (!trigger && !dynA && !dynB) continue;
                    if (ignored.Count > 0 && ignored.Contains(Key(a, b))) continue;
                    Vector2 normal;
                    float depth = Penetration(a, b, boxes[i], boxes[j], Skin, out normal);
                    if (float.IsNegativeInfinity(depth)) continue;
                    // Push-out moves positions directly and cancels only the approaching part of
                    // each velocity, with no bounce or friction; two dynamic bodies split the
                    // depth evenly whatever their masses, whereas Unity's solver weighs mass and
                    // physics materials.
                    if (!trigger && depth > 0f) PushOut(ra, rb, dynA, dynB, normal, depth);
                    Contact contact = new Contact { A = a, B = b, Normal = normal, BodyA = ra, BodyB = rb };
                    long key = Key(a, b);
                    Contact was;
                    // a collider whose body was removed or changed leaves the contact; it enters again at the next step
                    if (contacts.TryGetValue(key, out was) && !SameBodies(was, contact)) continue;
                    now[key] = contact;
                }
            }

            List<System.Action> sends = new List<System.Action>();
            foreach (KeyValuePair<long, Contact> kv in now)
                Queue(sends, kv.Value, contacts.ContainsKey(kv.Key) ? "Stay2D" : "Enter2D");
            foreach (KeyValuePair<long, Contact> kv in contacts)
                if (!now.ContainsKey(kv.Key) && kv.Value.A != null && kv.Value.B != null) Queue(sends, kv.Value, "Exit2D");
            contacts = now;
            foreach (System.Action send in sends) send();
        }

        // the same two colliders on the same two bodies, whichever collider came first
        private static bool SameBodies(Contact x, Contact y)
        {
            bool swapped = !ReferenceEquals(x.A, y.A);
            return ReferenceEquals(x.BodyA, swapped ? y.BodyB : y.BodyA) && ReferenceEquals(x.BodyB, swapped ? y.BodyA : y.BodyB);
        }

        private static void PushOut(Rigidbody2D ra, Rigidbody2D rb, bool dynA, bool dynB, Vector2 normal, float depth)
        {
            // A body counts as fixed only when both position axes are frozen; with one axis
            // frozen, push-out can still move it along that axis, which Unity's solver does not.
            if (dynA && Frozen(ra)) dynA = false;
            if (dynB && Frozen(rb)) dynB = false;
            if (!dynA && !dynB) return;
            float share = dynA && dynB ? 0.5f : 1f;
            if (dynB)
            {
                rb.position += normal * depth * share;
                if (Vector2.Dot(rb.velocity, normal) < 0f) rb.velocity -= normal * Vector2.Dot(rb.velocity, normal);
            }
            if (dynA)
            {
                ra.position -= normal * depth * share;
                if (Vector2.Dot(ra.velocity, normal) > 0f) ra.velocity -= normal * Vector2.Dot(ra.velocity, normal);
            }
        }

        private static bool Frozen(Rigidbody2D r)
        {
            return (r.constraints & RigidbodyConstraints2D.FreezePosition) == RigidbodyConstraints2D.FreezePosition;
        }

        private static void Queue(List<System.Action> sends, Contact c, string phase)
        {
            Collider2D a = c.A, b = c.B;
            if (a.isTrigger || b.isTrigger)
            {
                sends.Add(() => Deliver(a, "OnTrigger" + phase, b));
                sends.Add(() => Deliver(b, "OnTrigger" + phase, a));
                return;
            }
            // The contact point is a fixed guess, half a unit from a's transform along the normal,
            // rather than where the shapes actually meet as in Unity.
            Vector2 point = (Vector2)a.transform.position + c.Normal * 0.5f;
            sends.Add(() => Deliver(a, "OnCollision" + phase, MakeCollision(a, b, c.Normal, point)));
            sends.Add(() => Deliver(b, "OnCollision" + phase, MakeCollision(b, a, -c.Normal, point)));
        }

        private static Collision2D MakeCollision(Collider2D self, Collider2D other, Vector2 normal, Vector2 point)
        {
            Rigidbody2D rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            Vector2 vs = rs != null ? rs.velocity : Vector2.zero, vo = ro != null ? ro.velocity : Vector2.zero;
            return new Collision2D
            {
                collider = other, otherCollider = self, rigidbody = ro, otherRigidbody = rs, relativeVelocity = vo - vs,
                contacts = new[] { new ContactPoint2D { point = point, normal = -normal, collider = other, otherCollider = self } }
            };
        }

        // To the collider's object, and to its rigidbody's object when that is a parent.
        private static void Deliver(Collider2D self, string message, object arg)
        {
            if (self == null || !self.gameObject.activeInHierarchy) return;
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
