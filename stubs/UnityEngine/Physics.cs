// Stand-in for the engine's physics (UnityEngine.Physics, Collider, BoxCollider, CharacterController,
// Rigidbody, WheelCollider, ConfigurableJoint and their structs). Plain: colliders are world boxes with
// rotation ignored, the step moves bodies by their velocities and sends trigger and collision
// messages; no gravity, no contacts, no solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each query and each Step rebuilds its collider list from World's components. Step moves
    /// bodies first, then compares this step's set of overlapping pairs with the last step's set to
    /// send enter and exit messages.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum ConfigurableJointMotion { Locked, Limited, Free }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
                return null;
            }
        }

        internal bool Usable => enabled && !destroyed && gameObject.activeInHierarchy;
        internal virtual bool GetBounds(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool GetBounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center), h = Abs(Vector3.Scale(size, transform.lossyScale)) / 2;
            min = c - h; max = c + h;
            return true;
        }
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        public Vector3 center;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }

        internal override bool GetBounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.position + center, h = new Vector3(radius, Math.Max(height / 2, radius), radius);
            min = c - h; max = c + h;
            return true;
        }

        /// <summary>Moves by motion and stops on the top of a solid collider below its centre.</summary>
        public void Move(Vector3 motion)
        {
            if (!Usable) return;
            Vector3 start = transform.position, end = start + motion;
            GetBounds(out var min, out var max);
            float newBottom = min.y + motion.y, landOn = float.NegativeInfinity;
            isGrounded = false;
            if (motion.y <= 0)
                foreach (var other in Physics.Solid())
                {
                    if (other == this || other.transform.root == transform.root || Physics.GetIgnoreLayerCollision(other.gameObject.layer, gameObject.layer)) continue;
                    other.GetBounds(out var omin, out var omax);
                    bool over = min.x + motion.x < omax.x && max.x + motion.x > omin.x && min.z + motion.z < omax.z && max.z + motion.z > omin.z;
                    if (over && (min.y + max.y) / 2 >= omax.y && newBottom <= omax.y) landOn = Math.Max(landOn, omax.y);
                }
            if (!float.IsNegativeInfinity(landOn)) { end.y += landOn - newBottom; isGrounded = true; }
            transform.position = end;
            if (Time.deltaTime > 0) velocity = (end - start) / Time.deltaTime;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1;
        public bool isKinematic;
        public bool freezeRotation;
        public float angularDrag = 0.05f;
        public Vector3 centerOfMass;
        public RigidbodyInterpolation interpolation;
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            velocity += mode switch
            {
                ForceMode.Force => force * dt / mass,
                ForceMode.Acceleration => force * dt,
                ForceMode.Impulse => force / mass,
                _ => force,
            };
        }
        /// <summary>
        /// The position is ignored, so no torque results, unlike Unity, where an off-centre force
        /// also spins the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
        /// <summary>
        /// Pushes from the body's transform position with linear falloff and ForceMode.Force. Unity
        /// applies it at a point on the body, which can also add spin.
        /// </summary>
        public void AddExplosionForce(float force, Vector3 position, float radius)
        {
            Vector3 d = transform.position - position;
            float dist = d.magnitude;
            if (dist > radius) return;
            AddForce((dist > 0 ? d / dist : Vector3.up) * force * (1 - dist / radius));
        }
        /// <summary>
        /// The mode is ignored and torque is always scaled as a force over mass, with no inertia
        /// tensor. Unity honours the mode.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) angularVelocity += torque * Time.fixedDeltaTime / mass;
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        // The body's transform when the collider belongs to a Rigidbody, as in the engine.
        public Transform transform => rigidbody != null ? rigidbody.transform : collider?.transform;
    }

    public class Collision
    {
        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
        public GameObject gameObject => collider.gameObject;
        internal Collision(Collider other, Vector3 relative) { collider = other; relativeVelocity = relative; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored[layer1, layer2];

        internal static IEnumerable<Collider> Solid() => Queryable(AllLayers).Where(c => !c.isTrigger);
        static List<Collider> Queryable(int mask) => World.components.OfType<Collider>()
            .Where(c => c.Usable && (mask & (1 << c.gameObject.layer)) != 0 && c.GetBounds(out _, out _)).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Queryable(layerMask))
            {
                c.GetBounds(out var min, out var max);
                if (RayBox(origin, d, min, max, out float t, out Vector3 n) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
                }
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) =>
            Queryable(layerMask).Where(c =>
            {
                c.GetBounds(out var min, out var max);
                Vector3 p = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return (p - position).sqrMagnitude <= radius * radius;
            }).ToArray();

        // Slab test; an origin inside the box is not a hit, as in the engine.
        static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 normal)
        {
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            normal = Vector3.zero;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > enter)
                {
                    enter = near;
                    float[] n = new float[3];
                    n[i] = ds[i] > 0 ? -1 : 1;
                    normal = new Vector3(n[0], n[1], n[2]);
                }
                exit = Math.Min(exit, far);
            }
            if (enter > exit || enter < 0) return false;
            t = enter;
            return true;
        }

        static bool Overlap(Collider a, Collider b)
        {
            a.GetBounds(out var amin, out var amax);
            b.GetBounds(out var bmin, out var bmax);
            return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
        }

        internal static void Step(float dt)
        {
            foreach (var rb in World.components.OfType<Rigidbody>().ToList())
            {
                if (rb.destroyed || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                rb.transform.position += rb.velocity * dt;
                if (!rb.freezeRotation && rb.angularVelocity.sqrMagnitude > 0)
                    rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
            }

            var cols = Queryable(AllLayers);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool eligible = trigger
                        ? ra != null || rb != null || a is CharacterController || b is CharacterController
                        : (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
                    if (eligible && (ra == null || ra != rb) && !ignored[a.gameObject.layer, b.gameObject.layer] && Overlap(a, b))
                        now.Add((a, b));
                }

            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                if (a.isTrigger || b.isTrigger)
                {
                    World.SendMessage(a.gameObject, "OnTriggerEnter", b);
                    World.SendMessage(b.gameObject, "OnTriggerEnter", a);
                }
                else
                {
                    Vector3 rel = (a.attachedRigidbody?.velocity ?? Vector3.zero) - (b.attachedRigidbody?.velocity ?? Vector3.zero);
                    World.SendMessage(a.gameObject, "OnCollisionEnter", new Collision(b, rel));
                    World.SendMessage(b.gameObject, "OnCollisionEnter", new Collision(a, -rel));
                }
            }
            // Only trigger pairs get an exit message, and no Stay messages are sent. Unity also
            // sends OnCollisionExit, OnCollisionStay and OnTriggerStay.
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
                if ((a.isTrigger || b.isTrigger) && !a.destroyed && !b.destroyed)
                {
                    World.SendMessage(a.gameObject, "OnTriggerExit", b);
                    World.SendMessage(b.gameObject, "OnTriggerExit", a);
                }
            touching = now;
        }

        internal static void Clear()
        {
            Array.Clear(ignored, 0, ignored.Length);
            touching.Clear();
        }
    }

    public struct WheelFrictionCurve
    {
        public float stiffness;
    }

    public struct WheelHit
    {
        public float forwardSlip;
        public float sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public float radius = 0.5f;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };
        // Set by the host (World.SetWheel): the engine's wheel simulation is not rebuilt.
        public float rpm { get; internal set; }
        public bool isGrounded { get; internal set; }
        internal WheelHit groundHit;

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = groundHit;
            return isGrounded;
        }

        /// <summary>
        /// Turns the transform's pose by steerAngle only, unlike Unity, which also applies
        /// suspension travel and wheel spin.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0);
        }
    }

    public struct JointDrive
    {
        public float positionSpring;
        public float positionDamper;
        public float maximumForce;
    }

    /// <summary>
    /// The fields are only stored, unlike Unity, where they constrain and drive the joint.
    /// </summary>
    public class ConfigurableJoint : Component
    {
        public Vector3 axis = Vector3.right;
        public Vector3 secondaryAxis = Vector3.up;
        public JointDrive angularXDrive;
        public JointDrive angularYZDrive;
        public ConfigurableJointMotion angularXMotion;
        public ConfigurableJointMotion angularYMotion;
        public ConfigurableJointMotion angularZMotion;
        public Quaternion targetRotation = Quaternion.identity;
    }
}
