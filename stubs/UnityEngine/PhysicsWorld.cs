// Part of the Unity engine stand-in: the physics step, handed on to the Jitter2 rigid body engine (zero gravity, spheres, restitution).
using System;
using System.Collections.Generic;
using Jitter2;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;

namespace UnityEngine
{
    /// <summary>
    /// Every Rigidbody of an active object is a Jitter2 body; a SphereCollider on the same object gives it its
    /// sphere shape (radius times the largest scale). Colliders without a Rigidbody only serve raycasts.
    /// Per fixed step of 0.02 s: transform position and velocity go in (Unity's drag: v *= 1 - dt * drag), Jitter2
    /// steps (restitution from the PhysicMaterial's bounciness, frozen axes from the constraints), position and
    /// velocity come back, and OnCollisionEnter goes to both objects of each new contact that changed a velocity.
    /// Jitter2's own CCD (speculative contacts) loses the restitution, so continuous detection is done by
    /// sub-stepping instead: no body moves more than a quarter of the smallest radius in one sub-step.
    /// </summary>
    internal static class PhysicsWorld
    {
        internal const float FixedStep = 0.02f;
        static World world;
        static float accumulator;
        static readonly List<Rigidbody> live = new List<Rigidbody>();
        static readonly List<(Rigidbody a, Rigidbody b)> begun = new List<(Rigidbody, Rigidbody)>();

        internal sealed class Body
        {
            public RigidBody jb;
            public SphereShape shape;
            public float radius, mass = -1;
            public Vector3 before;
        }

        internal static void Reset()
        {
            world?.Dispose();
            world = null;
            accumulator = 0;
            live.Clear();
            begun.Clear();
        }

        internal static void Simulate(float dt)
        {
            accumulator += dt;
            int steps = 0;
            while (accumulator >= FixedStep - 1e-6f && steps < 500)
            {
                accumulator -= FixedStep;
                steps++;
                FixedUpdate();
            }
        }

        static JVector J(Vector3 v) => new JVector(v.x, v.y, v.z);
        static Vector3 U(JVector v) => new Vector3(v.X, v.Y, v.Z);

        static void FixedUpdate()
        {
            if (Engine.rigidbodies.Count == 0 && live.Count == 0) return;
            if (world == null)
            {
                world = new World();
                world.Gravity = JVector.Zero;
                world.AllowDeactivation = false;
            }
            // Bodies of rigidbodies gone or inactive leave the world.
            for (int i = live.Count - 1; i >= 0; i--)
            {
                Rigidbody rb = live[i];
                if (rb.destroyed || !rb.gameObject.activeInHierarchy || rb.gameObject.destroyed)
                {
                    world.Remove(rb.body.jb);
                    rb.body = null;
                    live.RemoveAt(i);
                }
            }
            foreach (Rigidbody rb in Engine.rigidbodies)
            {
                if (rb.destroyed || rb.gameObject.isTemplate || !rb.gameObject.activeInHierarchy) continue;
                if (rb.body == null) { CreateBody(rb); live.Add(rb); }
                SyncIn(rb);
            }
            begun.Clear();
            float maxSpeed = 0, minRadius = float.MaxValue;
            foreach (Rigidbody rb in live)
            {
                maxSpeed = Math.Max(maxSpeed, rb.velocity.magnitude);
                if (rb.body.radius > 0) minRadius = Math.Min(minRadius, rb.body.radius);
            }
            int n = minRadius == float.MaxValue ? 2 : (int)Math.Ceiling(maxSpeed * FixedStep / (0.25f * minRadius));
            n = Math.Max(2, Math.Min(n, 64));
            for (int i = 0; i < n; i++) world.Step(FixedStep / n, false);
            foreach (Rigidbody rb in live) SyncOut(rb);
            DispatchCollisions();
        }

        static void CreateBody(Rigidbody rb)
        {
            RigidBody jb = world.CreateRigidBody();
            jb.Tag = rb;
            jb.AffectedByGravity = false;
            jb.Damping = (0f, 0f);
            jb.BeginCollide += arb =>
            {
                if (arb.Body1.Tag is Rigidbody a && arb.Body2.Tag is Rigidbody b) begun.Add((a, b));
            };
            rb.body = new Body { jb = jb };
        }

        static void SyncIn(Rigidbody rb)
        {
            Body b = rb.body;
            RigidBody jb = b.jb;
            SphereCollider sc = rb.GetComponent<SphereCollider>();
            float r = sc != null && sc.enabled && !sc.destroyed ? Math.Max(sc.WorldRadius, 1e-4f) : 0f;
            if (Math.Abs(r - b.radius) > 1e-5f || (r > 0) != (b.shape != null))
            {
                if (b.shape != null) jb.RemoveShape(b.shape, MassInertiaUpdateMode.Preserve);
                b.shape = null;
                if (r > 0)
                {
                    b.shape = new SphereShape(r);
                    jb.AddShape(b.shape, MassInertiaUpdateMode.Preserve);
                }
                b.radius = r;
            }
            if (b.mass != rb.mass) { jb.SetMassInertia(rb.mass); b.mass = rb.mass; }
            PhysicMaterial pm = sc != null ? sc.material : null;
            jb.Restitution = Mathf.Clamp01(pm != null ? pm.bounciness : 0f);
            jb.Friction = Math.Max(0f, pm != null ? pm.dynamicFriction : 0.6f);
            MotionAxes axes = MotionAxes.None;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionX) == 0) axes |= MotionAxes.LinearX;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionY) == 0) axes |= MotionAxes.LinearY;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) == 0) axes |= MotionAxes.LinearZ;
            if ((rb.constraints & RigidbodyConstraints.FreezeRotationX) == 0) axes |= MotionAxes.AngularX;
            if ((rb.constraints & RigidbodyConstraints.FreezeRotationY) == 0) axes |= MotionAxes.AngularY;
            if ((rb.constraints & RigidbodyConstraints.FreezeRotationZ) == 0) axes |= MotionAxes.AngularZ;
            if (jb.AllowedMotion != axes) jb.AllowedMotion = axes;

            Vector3 v = Frozen(rb, rb.velocity) * Math.Max(0f, 1f - FixedStep * rb.drag);
            rb.velocity = v;
            b.before = v;
            jb.Position = J(rb.transform.position);
            jb.Velocity = J(v);
            jb.AngularVelocity = JVector.Zero;
        }

        static void SyncOut(Rigidbody rb)
        {
            RigidBody jb = rb.body.jb;
            Vector3 p = U(jb.Position), old = rb.transform.position;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) p.x = old.x;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) p.y = old.y;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) p.z = old.z;
            rb.velocity = Frozen(rb, U(jb.Velocity));
            if (p != old) rb.transform.position = p;
        }

        static Vector3 Frozen(Rigidbody rb, Vector3 v)
        {
            if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            return v;
        }

        /// <summary>A contact that began counts when it changed a velocity (a predicted contact that missed does not).</summary>
        static void DispatchCollisions()
        {
            var seen = new HashSet<(Rigidbody, Rigidbody)>();
            foreach (var (a, b) in begun.ToArray())
            {
                if (!seen.Add((a, b)) || a.body == null || b.body == null) continue;
                bool changed = (a.velocity - a.body.before).sqrMagnitude > 1e-8f || (b.velocity - b.body.before).sqrMagnitude > 1e-8f;
                if (!changed) continue;
                Vector3 rel = a.body.before - b.body.before;
                Send(a, b, rel);
                Send(b, a, -rel);
            }
        }

        static void Send(Rigidbody self, Rigidbody other, Vector3 rel)
        {
            if (self.destroyed || other.destroyed) return;
            var c = new Collision { rigidbody = other, collider = other.GetComponent<Collider>(), relativeVelocity = rel };
            Engine.SendMessage(self.gameObject, "OnCollisionEnter", c);
        }
    }
}
