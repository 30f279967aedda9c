// Stand-in for the Unity engine: 2D bodies and colliders (gravity, velocity moves, edge ground, overlap bounds, trigger enter).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public Vector2 centerOfMass;
        /// <summary>Not pulled by gravity nor held by the ground; still moved by its velocity.</summary>
        public bool isKinematic;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();
        /// <summary>World box around the collider (position and scale of its object; rotation ignored).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, p = transform.position;
                Vector2 size = LocalSize(out Vector2 shift);
                p += Vector3.Scale(s, shift);
                return new Bounds(p, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
        internal abstract Vector2 LocalSize(out Vector2 center);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalSize(out Vector2 center) { center = Vector2.zero; return size; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 LocalSize(out Vector2 center) { center = Vector2.zero; return new Vector2(radius * 2, radius * 2); }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        internal override Vector2 LocalSize(out Vector2 center)
        {
            if (points == null || points.Length == 0) { center = Vector2.zero; return Vector2.zero; }
            Vector2 min = points[0], max = points[0];
            foreach (Vector2 p in points) { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            center = (min + max) / 2;
            return max - min;
        }
    }

    public static class Physics2D
    {
        const float Gravity = -9.81f;

        /// <summary>One fixed step: bodies fall (unless kinematic), move by velocity and rest on the ground; then colliders
        /// of a body that start to overlap another collider on the same layer send OnTriggerEnter2D to both objects.</summary>
        internal static void Step()
        {
            var owner = new Dictionary<Collider2D, Rigidbody2D>();   // each collider of a body, to its nearest body upwards
            var moving = new List<Rigidbody2D>();
            foreach (Rigidbody2D rb in EngineHost.bodies.ToArray())
                if (!rb.destroyed && EngineHost.Live(rb.gameObject) && rb.gameObject.activeInHierarchy)
                {
                    moving.Add(rb);
                    Own(rb.gameObject, rb, owner);
                }
            foreach (Rigidbody2D rb in moving)
            {
                if (!rb.isKinematic) rb.velocity.y += Gravity * Time.deltaTime;
                rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
                if (!rb.isKinematic) Ground(rb);
            }

            // The live body colliders by layer; then every collider on such a layer is tested against them.
            var boxes = new Dictionary<int, List<(Collider2D c, Bounds b, Rigidbody2D rb)>>();
            foreach (var (c, rb) in owner)
                if (!c.destroyed && c.enabled)
                {
                    if (!boxes.TryGetValue(c.gameObject.layer, out var list)) boxes[c.gameObject.layer] = list = new List<(Collider2D, Bounds, Rigidbody2D)>();
                    list.Add((c, c.bounds, rb));
                }
            var hits = new List<(Collider2D a, Collider2D b)>();
            if (boxes.Count > 0)
                foreach (Collider2D d in EngineHost.colliders)
                {
                    if (d.destroyed || !d.enabled || !boxes.TryGetValue(d.gameObject.layer, out var list)) continue;
                    Bounds b = d.bounds;
                    foreach (var (c, a, rb) in list)
                    {
                        if (a.min.x > b.max.x || a.max.x < b.min.x || a.min.y > b.max.y || a.max.y < b.min.y || ReferenceEquals(c, d)) continue;
                        if (owner.TryGetValue(d, out Rigidbody2D other) && ReferenceEquals(rb, other)) continue;
                        if (EngineHost.Live(d.gameObject) && d.gameObject.activeInHierarchy) hits.Add((c, d));
                    }
                }
            // In the order of the first collider, then the second (ids follow creation, as the list does).
            hits.Sort((x, y) => x.a.id != y.a.id ? x.a.id.CompareTo(y.a.id) : x.b.id.CompareTo(y.b.id));

            var now = new HashSet<(Collider2D, Collider2D)>();
            var enter = new List<(Collider2D, Collider2D)>();
            foreach (var (c, d) in hits)
            {
                var key = c.id < d.id ? (c, d) : (d, c);
                if (now.Add(key) && !EngineHost.Touching.Contains(key)) enter.Add(key);
            }
            EngineHost.Touching.Clear();
            EngineHost.Touching.UnionWith(now);
            foreach (var (x, y) in enter)
            {
                EngineHost.SendTo(x.gameObject, "OnTriggerEnter2D", y);
                EngineHost.SendTo(y.gameObject, "OnTriggerEnter2D", x);
            }
        }

        static void Own(GameObject g, Rigidbody2D rb, Dictionary<Collider2D, Rigidbody2D> owner)
        {
            foreach (Component c in g.comps) if (c is Collider2D col) owner[col] = rb;
            foreach (Transform k in g.tr.kids) if (k.go.GetComponent<Rigidbody2D>() == null) Own(k.go, rb, owner);
        }

        /// <summary>Lifts the body onto the highest non-trigger edge of its layer (not its own) under its collider's centre,
        /// stopping its fall. Edge points are taken as sorted by x.</summary>
        static void Ground(Rigidbody2D rb)
        {
            Collider2D body = rb.GetComponent<Collider2D>();
            if (body == null || !body.enabled) return;
            Bounds box = body.bounds;
            float ground = float.NegativeInfinity;
            foreach (EdgeCollider2D e in EngineHost.edges)
            {
                if (e.destroyed || e.isTrigger || !e.enabled || e.gameObject.layer != rb.gameObject.layer || e.points == null
                    || !EngineHost.Live(e.gameObject) || !e.gameObject.activeInHierarchy || e.GetComponentInParent<Rigidbody2D>() == rb) continue;
                Vector3 at = e.transform.position, s = e.transform.lossyScale;
                if (s.x == 0) continue;
                float x = (box.center.x - at.x) / s.x;
                Vector2[] p = e.points;
                int lo = 0, hi = p.Length;   // first point with p.x >= x
                while (lo < hi) { int m = (lo + hi) / 2; if (p[m].x < x) lo = m + 1; else hi = m; }
                if (lo == p.Length || (lo == 0 && p[0].x > x)) continue;
                Vector2 q = p[lo], r = lo == 0 ? q : p[lo - 1];
                float y = q.x == r.x ? q.y : r.y + (q.y - r.y) * (x - r.x) / (q.x - r.x);
                ground = Math.Max(ground, at.y + y * s.y);
            }
            if (box.min.y >= ground) return;
            rb.transform.position += new Vector3(0, ground - box.min.y);
            rb.velocity.y = Math.Max(0, rb.velocity.y);
        }
    }
}
