// Stand-in for the game engine: plain 2D physics. Every collider is a box; bodies fall with gravity,
// land on colliders below them, and triggers report the colliders that start to overlap them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1, mass = 1;
        internal Vector2 force;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 f) { force += f; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);

        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body) return body;
                return null;
            }
        }

        internal float MinX(float x) => x + offset.x - size.x / 2;
        internal float MaxX(float x) => x + offset.x + size.x / 2;
        internal float MinY(float y) => y + offset.y - size.y / 2;
        internal float MaxY(float y) => y + offset.y + size.y / 2;

        internal bool Overlaps(Collider2D other)
        {
            Vector2 a = transform.position, b = other.transform.position;
            return MinX(a.x) < other.MaxX(b.x) && MaxX(a.x) > other.MinX(b.x) &&
                   MinY(a.y) < other.MaxY(b.y) && MaxY(a.y) > other.MinY(b.y);
        }
    }

    public class BoxCollider2D : Collider2D { }

    public class CapsuleCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Gravity is fixed at -9.81 on y here; the engine reads it from Physics2D.gravity, which
        /// can be changed.
        /// </summary>
        private const float Gravity = -9.81f;
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        private static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            foreach (var c in Host.Active<Collider2D>())
                if ((layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (var c in Colliders(layerMask))
            {
                Vector2 p = c.transform.position;
                var dx = point.x - Math.Clamp(point.x, c.MinX(p.x), c.MaxX(p.x));
                var dy = point.y - Math.Clamp(point.y, c.MinY(p.y), c.MaxY(p.y));
                if (dx * dx + dy * dy <= radius * radius) return c;
            }
            return null;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction / direction.magnitude;
            var hit = new RaycastHit2D();
            var nearest = distance;
            foreach (var c in Colliders(layerMask))
            {
                Vector2 p = c.transform.position;
                float enter = 0, exit = nearest;
                if (!Slab(origin.x, dir.x, c.MinX(p.x), c.MaxX(p.x), ref enter, ref exit) ||
                    !Slab(origin.y, dir.y, c.MinY(p.y), c.MaxY(p.y), ref enter, ref exit)) continue;
                nearest = enter;
                hit.collider = c;
            }
            return hit;
        }

        private static bool Slab(float start, float dir, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(dir) < 1e-6f) return start >= min && start <= max;
            float t1 = (min - start) / dir, t2 = (max - start) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        // One physics step: forces and gravity change the velocities, bodies move, a falling body lands
        // on the top of a solid collider it reaches, and triggers report new overlaps.
        internal static void Simulate(float dt)
        {
            var solids = new List<Collider2D>();
            foreach (var c in Host.Active<Collider2D>())
                if (!c.isTrigger) solids.Add(c);

            foreach (var body in Host.Active<Rigidbody2D>())
            {
                body.velocity += body.force * (dt / body.mass);
                body.force = Vector2.zero;
                body.velocity.y += Gravity * body.gravityScale * dt;
                Vector2 from = body.position;
                var to = from + body.velocity * dt;
                var own = body.GetComponent<Collider2D>();
                // Only a falling body is stopped, and only by the top of a solid; the engine's
                // physics would also block sideways and upward moves.
                if (body.velocity.y < 0 && own != null && own.enabled && !own.isTrigger)
                {
                    float bottom = own.MinY(from.y), next = own.MinY(to.y), top = float.MinValue;
                    foreach (var c in solids)
                    {
                        Vector2 p = c.transform.position;
                        var cTop = c.MaxY(p.y);
                        if (c.attachedRigidbody != body && cTop <= bottom + 1e-4f && cTop >= next &&
                            own.MinX(to.x) < c.MaxX(p.x) && own.MaxX(to.x) > c.MinX(p.x))
                            top = Math.Max(top, cTop);
                    }
                    if (top > float.MinValue)
                    {
                        to.y += top - next;
                        body.velocity.y = 0;
                    }
                }
                body.position = to;
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var trigger in Host.Active<Collider2D>())
            {
                if (!trigger.isTrigger) continue;
                // Triggers are checked only against solids, so two triggers never report each
                // other, though the engine reports trigger pairs when a body is attached.
                foreach (var other in solids)
                {
                    var a = trigger.attachedRigidbody;
                    var b = other.attachedRigidbody;
                    if (a == b || !trigger.Overlaps(other)) continue;
                    now.Add((trigger, other));
                    if (touching.Contains((trigger, other))) continue;
                    Host.Send(trigger.gameObject, "OnTriggerEnter2D", other);
                    Host.Send(other.gameObject, "OnTriggerEnter2D", trigger);
                }
            }
            // Pairs that stop overlapping are just dropped: no OnTriggerExit2D or OnTriggerStay2D
            // is ever sent, unlike in the engine.
            touching = now;
        }
    }
}
