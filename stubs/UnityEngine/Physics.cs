// Stand-in for UnityEngine's physics (PhysicsModule, VehiclesModule): colliders, Rigidbody and
// the Physics queries. No physics engine: every enabled collider is its world box, queries test
// shapes against those boxes, rigidbodies move by their velocity each fixed step with no collision
// response, and contact messages are sent when boxes start or stop overlapping.
using System;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    /// <summary>
    /// Queries take each collider from Engine.Colliders and run it through Passes, which applies
    /// the layer mask and the trigger rule. They then test it against the collider's world box with
    /// a shape test built by Sphere, Capsule or Box. Fill adds no more once the results array is
    /// full. Step has to run each fixed step: it moves non-kinematic bodies, then compares this
    /// step's overlapping pairs with the last step's pairs, kept in touching, so that messages go
    /// out only on a change. Clear empties that set and the ignored pairs.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    /// <summary>A collider of no shape the stand-in knows, such as a mesh: a point.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        /// <summary>Half extents of the shape before the transform's scale and rotation.</summary>
        internal virtual Vector3 LocalHalfExtents => Vector3.zero;

        internal Vector3 Center => transform.TransformPoint(center);

        internal Vector3 HalfExtents
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 half = Vector3.Scale(LocalHalfExtents, new(MathF.Abs(scale.x), MathF.Abs(scale.y), MathF.Abs(scale.z)));
                return Physics.Rotated(transform.rotation, half);
            }
        }

        internal Vector3 Min => Center - HalfExtents;
        internal Vector3 Max => Center + HalfExtents;

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body)
                        return body;
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 LocalHalfExtents => Vector3.one * radius;
    }

    public class WheelCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 LocalHalfExtents => Vector3.one * radius;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalHalfExtents => size * 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        /// <summary>0, 1 and 2 are the local X, Y and Z axes.</summary>
        public int direction = 1;

        internal override Vector3 LocalHalfExtents
        {
            get
            {
                Vector3 half = Vector3.one * radius;
                half[direction] = MathF.Max(height / 2, radius);
                return half;
            }
        }
    }

    public class Rigidbody : Component
    {
        internal Vector3 acceleration;

        public Vector3 velocity { get; set; }
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;

        /// <summary>Impulse and VelocityChange change the velocity at once; forces act over the next step.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Force: acceleration += force / mass; break;
                default: acceleration += force; break;
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> ignored = new();
        static HashSet<(Collider, Collider)> touching = new();

        public static Vector3 gravity = new(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;

        internal static Vector3 Rotated(Quaternion rotation, Vector3 half)
        {
            Vector3 x = rotation * Vector3.right, y = rotation * Vector3.up, z = rotation * Vector3.forward;
            return new(
                MathF.Abs(x.x) * half.x + MathF.Abs(y.x) * half.y + MathF.Abs(z.x) * half.z,
                MathF.Abs(x.y) * half.x + MathF.Abs(y.y) * half.y + MathF.Abs(z.y) * half.z,
                MathF.Abs(x.z) * half.x + MathF.Abs(y.z) * half.y + MathF.Abs(z.z) * half.z);
        }

        static bool Overlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
            => minA.x < maxB.x && minB.x < maxA.x && minA.y < maxB.y && minB.y < maxA.y && minA.z < maxB.z && minB.z < maxA.z;

        static float SqrDistance(Vector3 point, Collider collider)
        {
            Vector3 min = collider.Min, max = collider.Max;
            Vector3 closest = new(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
            return (closest - point).sqrMagnitude;
        }

        /// <summary>The distance from a segment to a box is convex along it, so a ternary search finds its least.</summary>
        static float SqrDistance(Vector3 point0, Vector3 point1, Collider collider)
        {
            float low = 0, high = 1;
            for (var i = 0; i < 40; i++)
            {
                float a = low + (high - low) / 3, b = high - (high - low) / 3;
                if (SqrDistance(point0 + (point1 - point0) * a, collider) < SqrDistance(point0 + (point1 - point0) * b, collider))
                    high = b;
                else
                    low = a;
            }
            return SqrDistance(point0 + (point1 - point0) * low, collider);
        }

        static bool Passes(Collider collider, int layerMask, QueryTriggerInteraction query)
            => (layerMask & (1 << collider.gameObject.layer)) != 0
               && (!collider.isTrigger || query == QueryTriggerInteraction.Collide || query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);

        static int Fill(Collider[] results, Func<Collider, bool> hit, int layerMask, QueryTriggerInteraction query)
        {
            var count = 0;
            foreach (var collider in Engine.Colliders())
                if (count < results.Length && Passes(collider, layerMask, query) && hit(collider))
                    results[count++] = collider;
            return count;
        }

        static bool Any(Func<Collider, bool> hit, int layerMask, QueryTriggerInteraction query)
            => Fill(new Collider[1], hit, layerMask, query) > 0;

        static Func<Collider, bool> Sphere(Vector3 position, float radius)
            => c => SqrDistance(position, c) < radius * radius;

        static Func<Collider, bool> Capsule(Vector3 point0, Vector3 point1, float radius)
            => c => SqrDistance(point0, point1, c) < radius * radius;

        static Func<Collider, bool> Box(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            Vector3 half = Rotated(orientation, halfExtents);
            return c => Overlap(center - half, center + half, c.Min, c.Max);
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(results, Sphere(position, radius), layerMask, queryTriggerInteraction);

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(results, Capsule(point0, point1, radius), layerMask, queryTriggerInteraction);

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(results, Box(center, halfExtents, orientation), layerMask, queryTriggerInteraction);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Any(Sphere(position, radius), layerMask, queryTriggerInteraction);

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Any(Capsule(start, end, radius), layerMask, queryTriggerInteraction);

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Any(Box(center, halfExtents, orientation), layerMask, queryTriggerInteraction);

        /// <summary>Boxes the ray enters within maxDistance; one it starts inside is not hit.</summary>
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            direction = direction.normalized;
            var count = 0;
            foreach (var collider in Engine.Colliders())
            {
                if (count == results.Length || !Passes(collider, layerMask, queryTriggerInteraction))
                    continue;
                Vector3 min = collider.Min, max = collider.Max, normal = default;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (var axis = 0; axis < 3; axis++)
                {
                    if (MathF.Abs(direction[axis]) < 1e-8f)
                    {
                        if (origin[axis] < min[axis] || origin[axis] > max[axis])
                            exit = float.NegativeInfinity;
                        continue;
                    }
                    float t0 = (min[axis] - origin[axis]) / direction[axis], t1 = (max[axis] - origin[axis]) / direction[axis];
                    if (t0 > t1)
                        (t0, t1) = (t1, t0);
                    if (t0 > enter)
                    {
                        enter = t0;
                        normal = default;
                        normal[axis] = -MathF.Sign(direction[axis]);
                    }
                    exit = MathF.Min(exit, t1);
                }
                if (enter >= 0 && enter <= exit && enter <= maxDistance)
                    results[count++] = new RaycastHit { collider = collider, point = origin + direction * enter, normal = normal, distance = enter };
            }
            return count;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            var key = Key(collider1, collider2);
            if (ignore)
                ignored.Add(key);
            else
                ignored.Remove(key);
        }

        static (Collider, Collider) Key(Collider a, Collider b) => a.id < b.id ? (a, b) : (b, a);

        internal static void Clear()
        {
            ignored.Clear();
            touching.Clear();
        }

        /// <summary>
        /// Moves the rigidbodies, then sends OnCollisionEnter for new touches between solid colliders
        /// with a rigidbody on either side, and OnTriggerEnter/OnTriggerExit for triggers. Colliders
        /// of one object and its children never touch each other.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.isKinematic)
                    continue;
                body.velocity += ((body.useGravity ? gravity : Vector3.zero) + body.acceleration) * deltaTime;
                body.acceleration = Vector3.zero;
                body.transform.position += body.velocity * deltaTime;
            }

            // No OnCollisionStay, OnCollisionExit or OnTriggerStay is sent here, unlike Unity,
            // which sends all three.
            var colliders = Engine.Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Count; i++)
                for (var j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.transform.root == b.transform.root || !Overlap(a.Min, a.Max, b.Min, b.Max))
                        continue;
                    var key = Key(a, b);
                    now.Add(key);
                    if (touching.Contains(key))
                        continue;
                    // Trigger messages go out here even when neither collider has a rigidbody,
                    // unlike Unity, which sends them only when at least one side has one.
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.SendToObject(a.gameObject, "OnTriggerEnter", b);
                        Engine.SendToObject(b.gameObject, "OnTriggerEnter", a);
                    }
                    else if ((a.attachedRigidbody != null || b.attachedRigidbody != null) && !ignored.Contains(key))
                    {
                        Engine.SendToObject(a.gameObject, "OnCollisionEnter", Contact(a, b));
                        Engine.SendToObject(b.gameObject, "OnCollisionEnter", Contact(b, a));
                    }
                }
            foreach (var (a, b) in touching)
                if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger) && colliders.Contains(a) && colliders.Contains(b))
                {
                    Engine.SendToObject(a.gameObject, "OnTriggerExit", b);
                    Engine.SendToObject(b.gameObject, "OnTriggerExit", a);
                }
            touching = now;
        }

        /// <summary>The contact sits in the middle of the overlap; its normal points from other to self along the shallowest axis.</summary>
        static Collision Contact(Collider self, Collider other)
        {
            Vector3 min = Vector3.Max(self.Min, other.Min), max = Vector3.Min(self.Max, other.Max), depth = max - min;
            int axis = depth.x < depth.y ? (depth.x < depth.z ? 0 : 2) : (depth.y < depth.z ? 1 : 2);
            Vector3 normal = default;
            normal[axis] = self.Center[axis] >= other.Center[axis] ? 1 : -1;
            return new Collision
            {
                gameObject = other.gameObject,
                contacts = new[] { new ContactPoint { point = (min + max) / 2, normal = normal } }
            };
        }
    }
}
