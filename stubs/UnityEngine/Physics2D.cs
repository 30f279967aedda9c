// Stand-in for the Unity engine: 2D bodies and colliders (velocity moves, overlap bounds, trigger enter).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public Vector2 centerOfMass;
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
        /// <summary>One fixed step: bodies move by velocity, then colliders of a body that start to
        /// overlap another collider on the same layer send OnTriggerEnter2D to both objects.</summary>
        internal static void Step()
        {
            foreach (Rigidbody2D rb in EngineHost.bodies.ToArray())
                if (!rb.destroyed && EngineHost.Live(rb.gameObject) && rb.gameObject.activeInHierarchy)
                    rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);

            var live = new List<(Collider2D c, Bounds b, Rigidbody2D rb)>();
            foreach (Collider2D c in EngineHost.colliders)
                if (!c.destroyed && c.enabled && EngineHost.Live(c.gameObject) && c.gameObject.activeInHierarchy)
                    live.Add((c, c.bounds, c.attachedRigidbody));
            var now = new HashSet<(Collider2D, Collider2D)>();
            var enter = new List<(Collider2D, Collider2D)>();
            foreach (var a in live)
            {
                if (a.rb == null) continue;
                foreach (var b in live)
                {
                    if (ReferenceEquals(a.c, b.c) || ReferenceEquals(a.rb, b.rb) || a.c.gameObject.layer != b.c.gameObject.layer) continue;
                    if (a.b.min.x > b.b.max.x || a.b.max.x < b.b.min.x || a.b.min.y > b.b.max.y || a.b.max.y < b.b.min.y) continue;
                    var key = a.c.GetInstanceID() < b.c.GetInstanceID() ? (a.c, b.c) : (b.c, a.c);
                    if (now.Add(key) && !EngineHost.Touching.Contains(key)) enter.Add(key);
                }
            }
            EngineHost.Touching.Clear();
            EngineHost.Touching.UnionWith(now);
            foreach (var (x, y) in enter)
            {
                EngineHost.SendTo(x.gameObject, "OnTriggerEnter2D", y);
                EngineHost.SendTo(y.gameObject, "OnTriggerEnter2D", x);
            }
        }
    }
}
