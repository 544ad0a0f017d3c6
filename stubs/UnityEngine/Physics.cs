// Stand-in for Unity: a plain 2D physics step. Bodies move by their forces, drag and velocity;
// colliders are circles that only overlap (no contact response); triggers get enter/stay/exit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float drag;
        public float angularDrag = 0.05f;
        public float mass = 1f;
        public bool isKinematic;
        public Vector2 centerOfMass;

        Vector2 m_force;
        float m_torque;

        public void AddForce(Vector2 force)
        {
            m_force += force;
        }

        public void AddRelativeForce(Vector2 force)
        {
            m_force += (Vector2)(transform.rotation * force);
        }

        public void AddTorque(float torque)
        {
            m_torque += torque;
        }

        internal void Step(float dt)
        {
            // A kinematic body does not move at all here, whereas Unity still moves a kinematic
            // Rigidbody2D by its velocity and only ignores forces.
            if (!isKinematic)
            {
                velocity += m_force / mass * dt;
                velocity *= 1f / (1f + drag * dt);
                // Torque is divided by mass here, whereas Unity divides it by the body's
                // rotational inertia.
                angularVelocity += m_torque / mass * Mathf.Rad2Deg * dt;
                angularVelocity *= 1f / (1f + angularDrag * dt);
                // No gravity is added, unlike Unity, where Physics2D.gravity pulls each dynamic
                // body whose gravityScale is not zero.
                transform.position += (Vector3)(velocity * dt);
                var euler = transform.eulerAngles;
                euler.z += angularVelocity * dt;
                transform.eulerAngles = euler;
            }
            m_force = Vector2.zero;
            m_torque = 0;
        }
    }

    public class Collider2D : Behaviour
    {
        static long s_next;
        internal readonly long m_id = ++s_next;

        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        internal virtual float WorldRadius
        {
            get { return 0f; }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float WorldRadius
        {
            // Only the x scale counts here, whereas Unity scales the radius by the larger of the x
            // and y scales.
            get { return radius * Math.Abs(transform.lossyScale.x); }
        }
    }

    public class PointEffector2D : Behaviour
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> s_touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => ((LayerMask)layerMask).Contains(c.gameObject)).ToList();
        }

        static float segmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            float len2 = ab.x * ab.x + ab.y * ab.y;
            float t = len2 <= 0 ? 0 : Math.Max(0, Math.Min(1, ((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / len2));
            return (p - (a + ab * t)).magnitude;
        }

        /// <summary>The colliders that the circle touches on its way; with distance 0, those it overlaps.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            // Hits come unsorted and hold only the collider, whereas Unity sorts them by distance
            // and fills in point, normal and distance.
            var end = origin + direction.normalized * distance;
            return colliders(layerMask)
                .Where(c => segmentDistance(c.transform.position, origin, end) <= radius + c.WorldRadius)
                .Select(c => new RaycastHit2D { collider = c }).ToArray();
        }

        /// <summary>The first collider that the line from start to end crosses.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            Collider2D best = null;
            float bestT = float.MaxValue;
            var d = end - start;
            foreach (var c in colliders(layerMask))
            {
                Vector2 f = start - (Vector2)c.transform.position;
                float r = c.WorldRadius;
                float a = d.x * d.x + d.y * d.y, b = 2 * (f.x * d.x + f.y * d.y), k = f.x * f.x + f.y * f.y - r * r;
                float t;
                if (k <= 0)
                    t = 0;
                else
                {
                    float disc = b * b - 4 * a * k;
                    if (a <= 0 || disc < 0)
                        continue;
                    t = (-b - (float)Math.Sqrt(disc)) / (2 * a);
                    if (t < 0 || t > 1)
                        continue;
                }
                if (t < bestT)
                {
                    bestT = t;
                    best = c;
                }
            }
            return new RaycastHit2D { collider = best };
        }

        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
                body.Step(dt);

            var all = colliders(~0);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    var a = all[i];
                    var b = all[j];
                    // Pairs of solid colliders are skipped, so this step sends no OnCollision
                    // messages, unlike Unity.
                    if (!a.isTrigger && !b.isTrigger)
                        continue;
                    var body = a.attachedRigidbody;
                    if (body != null && body == b.attachedRigidbody)
                        continue;
                    if ((a.transform.position - b.transform.position).magnitude <= a.WorldRadius + b.WorldRadius)
                        now.Add(a.m_id < b.m_id ? (a, b) : (b, a));
                }
            }
            var before = s_touching;
            s_touching = now;
            foreach (var pair in now)
                send(pair, before.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in before.Where(p => !now.Contains(p) && p.Item1 && p.Item2))
                send(pair, "OnTriggerExit2D");
        }

        static void send((Collider2D, Collider2D) pair, string message)
        {
            sendTo(pair.Item1, pair.Item2, message);
            sendTo(pair.Item2, pair.Item1, message);
        }

        // The message goes to the collider's object and to its body's object, as in Unity.
        static void sendTo(Collider2D self, Collider2D other, string message)
        {
            if (!self || !other)
                return;
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
                targets.Add(body.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    mb.CallMessage(message, other);
        }
    }
}
