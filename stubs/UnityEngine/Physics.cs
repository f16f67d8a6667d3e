// Part of the Unity engine stand-in: Rigidbody, Collider, SphereCollider, BoxCollider, PhysicMaterial, Physics.Raycast, Collision.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }
    public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }

    /// <summary>Read from a .physmat placeholder; the dynamics use bounciness (as restitution) and dynamicFriction.</summary>
    public class PhysicMaterial : Object
    {
        public float bounciness;
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
        public PhysicMaterialCombine bounceCombine = PhysicMaterialCombine.Average;
        public PhysicMaterialCombine frictionCombine = PhysicMaterialCombine.Average;
        internal PhysicMaterial(string name) { this.name = name; }
    }

    /// <summary>Moved by the physics step (see PhysicsWorld): velocity, drag, mass, collisions with other rigidbodies.
    /// There is no gravity.</summary>
    public class Rigidbody : Component
    {
        [SerializeField] float massValue = 1f;
        public float drag;
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
        /// <summary>Kept; every body is stepped finely enough not to pass through another (see PhysicsWorld).</summary>
        public CollisionDetectionMode collisionDetectionMode;
        internal PhysicsWorld.Body body;

        public float mass { get => massValue; set => massValue = Math.Max(value, 1e-7f); }
    }

    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    /// <summary>What OnCollisionEnter gets: the other body.</summary>
    public class Collision
    {
        public Rigidbody rigidbody { get; internal set; }
        public Collider collider { get; internal set; }
        /// <summary>This body's velocity minus the other's, just before the impact.</summary>
        public Vector3 relativeVelocity { get; internal set; }
        public GameObject gameObject => collider != null ? collider.gameObject : rigidbody?.gameObject;
        public Transform transform => gameObject?.transform;
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool enabledFlag = true;
        [SerializeField] PhysicMaterial physicMaterial;

        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public PhysicMaterial material { get => physicMaterial; set => physicMaterial = value; }

        /// <summary>This collider alone, whatever its layer.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = default;
            if (!Live || !Intersect(ray, out float t) || t > distance) return false;
            hitInfo = new RaycastHit { distance = t, collider = this };
            return true;
        }

        internal abstract bool Intersect(Ray ray, out float t);

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy && !gameObject.isTemplate;
    }

    /// <summary>World radius: radius times the largest scale.</summary>
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        internal override bool Intersect(Ray ray, out float t)
        {
            t = 0;
            Vector3 oc = ray.origin - WorldCenter;
            float r = WorldRadius;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            if (q > 0 && b > 0) return false;
            float disc = b * b - q;
            if (disc < 0) return false;
            t = Math.Max(0f, -b - (float)Math.Sqrt(disc));
            return true;
        }
    }

    /// <summary>A box of size around center in the object's local space (so it turns and scales with it).</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>Slab test in local space (the ray parameter stays a world distance); a ray from inside misses.</summary>
        internal override bool Intersect(Ray ray, out float t)
        {
            t = 0;
            Vector3 s = transform.lossyScale;
            if (Math.Abs(s.x) < 1e-8f || Math.Abs(s.y) < 1e-8f) return false;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            if (tmin < 0) return false;
            t = tmin;
            return true;
        }
    }

    public static class Physics
    {
        /// <summary>The nearest hit among the enabled colliders of active objects.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in Engine.colliders.ToArray())
                if (c.Raycast(ray, out RaycastHit h, distance) && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            return found;
        }
    }
}
