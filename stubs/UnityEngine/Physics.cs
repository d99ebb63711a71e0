// Stand-in for the Unity engine: physics queries (Raycast, Linecast) against the box colliders
// that exist, and a small Rigidbody simulation: gravity, forces, sweeps that stop a body at the
// first collider in its way, and the collision and trigger messages.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int NameToLayer(string layerName) => layerName != null && Engine.Layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    public struct RaycastHit
    {
        Vector3 hitPoint, hitNormal;
        float hitDistance;
        Collider hitCollider;

        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
        {
            hitPoint = point; hitNormal = normal; hitDistance = distance; hitCollider = collider;
        }

        public Vector3 point { get => hitPoint; set => hitPoint = value; }
        public Vector3 normal { get => hitNormal; set => hitNormal = value; }
        public float distance { get => hitDistance; set => hitDistance = value; }
        public Collider collider => hitCollider;
        public Transform transform => hitCollider != null ? hitCollider.transform : null;
    }

    public struct ContactPoint
    {
        Vector3 contactPoint, contactNormal;

        internal ContactPoint(Vector3 point, Vector3 normal) { contactPoint = point; contactNormal = normal; }

        public Vector3 point => contactPoint;
        public Vector3 normal => contactNormal;
    }

    public class Collision
    {
        internal ContactPoint[] contactPoints;
        internal Collider other;
        internal Transform otherTransform;

        public ContactPoint[] contacts => contactPoints;
        public Transform transform => otherTransform;
        public Collider collider => other;
    }

    // A box in world space: centre, unit axes and half-lengths along them.
    internal struct WorldBox
    {
        internal Vector3 center, half;
        internal Vector3 ax, ay, az;

        internal Vector3 Axis(int i) => i == 0 ? ax : i == 1 ? ay : az;

        // Half the box's thickness measured along a unit direction.
        internal float Extent(Vector3 d)
        {
            float e = 0;
            for (int i = 0; i < 3; i++) e += half[i] * Math.Abs(Vector3.Dot(Axis(i), d));
            return e;
        }

        // Slab test of a ray (unit direction) against the box; a ray that starts inside misses, as in Unity.
        internal bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            distance = 0; normal = Vector3.zero;
            Vector3 toCenter = center - origin;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Axis(i);
                float e = Vector3.Dot(axis, toCenter), f = Vector3.Dot(axis, dir);
                if (Math.Abs(f) < 1e-9f)
                {
                    if (Math.Abs(e) > half[i]) return false;
                    continue;
                }
                float t1 = (e - half[i]) / f, t2 = (e + half[i]) / f;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > enter) { enter = t1; normal = f > 0 ? -axis : axis; }
                if (t2 < exit) exit = t2;
                if (enter > exit) return false;
            }
            if (enter < 0 || enter > maxDistance) return false;
            distance = enter;
            return true;
        }

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 ext = new Vector3(Extent(Vector3.right), Extent(Vector3.up), Extent(Vector3.forward));
            min = center - ext; max = center + ext;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // Takes part in queries and the simulation: enabled on a live, active object.
        internal bool Active => enabled && Running;

        /// <summary>
        /// Only BoxCollider overrides this, so any other collider has no shape in this stub and is
        /// passed by in raycasts, sweeps and trigger tests. Unity tests sphere, capsule and mesh
        /// colliders by their own shapes.
        /// </summary>
        internal virtual bool Box(out WorldBox box) { box = default; return false; }

        // The Rigidbody that moves this collider: on its object or on a parent.
        internal Rigidbody Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentRef)
                    foreach (Component c in t.gameObject.components)
                        if (c is Rigidbody rb && !rb.destroyed) return rb;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Box(out WorldBox box)
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            box = new WorldBox
            {
                center = t.TransformPoint(center),
                half = new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z)) * 0.5f,
                ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward,
            };
            return true;
        }
    }

    public class Rigidbody : Component
    {
        Vector3 linearVelocity;
        float bodyMass = 1;

        public Vector3 velocity { get => linearVelocity; set => linearVelocity = value; }
        public float mass { get => bodyMass; set => bodyMass = Math.Max(value, 1e-7f); }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        /// <summary>
        /// This is only stored. Bodies never rotate in this stub, so freezeRotation and the
        /// FreezeRotation constraints change nothing, while Unity simulates angular motion.
        /// </summary>
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        // ForceMode.Force: the force acts over one fixed step.
        public void AddForce(Vector3 force)
        {
            // The velocity changes at once, so reading velocity right after AddForce already shows
            // the change. Unity instead gathers forces and applies them during the next physics
            // step.
            if (!isKinematic) linearVelocity += force / bodyMass * Time.fixedDeltaTime;
        }

        // The box used for sweeps: the first enabled BoxCollider on the body's own object.
        internal BoxCollider OwnBox()
        {
            foreach (Component c in owner.components)
                if (c is BoxCollider b && !b.destroyed && b.enabled) return b;
            return null;
        }

        internal bool Frozen(int axis) => ((int)constraints & (2 << axis)) != 0;
    }

    public static class Physics
    {
        // Dynamic friction of Unity's default material; it lets sliding bodies come to rest.
        const float Friction = 0.6f;
        const float PointSkin = 0.01f;

        static readonly HashSet<(Rigidbody, Collider)> touching = new HashSet<(Rigidbody, Collider)>();
        static readonly HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static Physics() => Engine.Resetting += () =>
        {
            touching.Clear(); overlapping.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        };

        // ---- queries ----

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            float length = direction.magnitude;
            if (length < 1e-12f) return false;
            // UseGlobal is treated as Collide: triggers are hit unless Ignore is passed. This
            // matches Unity only while Physics.queriesHitTriggers keeps its default of true.
            return Cast(Engine.colliders, origin, direction / length, maxDistance, layerMask, queryTriggerInteraction != QueryTriggerInteraction.Ignore, null, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Linecast(start, end, out _, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);

        // Nearest hit along a unit direction among the active colliders in the mask; colliders
        // moved by the body `skip` are left out.
        static bool Cast(List<Collider> colliders, Vector3 origin, Vector3 dir, float maxDistance, int layerMask, bool triggers, Rigidbody skip, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool found = false;
            float nearest = maxDistance;
            foreach (Collider col in colliders)
            {
                if (!col.Active || (layerMask & (1 << col.gameObject.layer)) == 0 || (col.isTrigger && !triggers)) continue;
                if (skip != null && col.Body == skip) continue;
                if (!col.Box(out WorldBox box) || !box.Raycast(origin, dir, nearest, out float d, out Vector3 n)) continue;
                nearest = d;
                hitInfo = new RaycastHit(origin + dir * d, n, d, col);
                found = true;
            }
            return found;
        }

        // ---- simulation ----

        // One fixed step: moves the bodies, then sends the collision and trigger messages.
        internal static void Step(float dt)
        {
            List<Collider> colliders = Engine.colliders;
            var messages = new List<(GameObject target, string message, object arg)>();
            var nowTouching = new HashSet<(Rigidbody, Collider)>();
            foreach (GameObject go in Engine.LiveObjects())
                foreach (Component c in go.components)
                    if (c is Rigidbody rb && !rb.isKinematic && rb.Running) Move(rb, dt, colliders, nowTouching, messages);
            touching.Clear();
            touching.UnionWith(nowTouching);
            Triggers(colliders, messages);
            foreach (var (target, message, arg) in messages) Send(target, message, arg);
        }

        static void Move(Rigidbody rb, float dt, List<Collider> colliders, HashSet<(Rigidbody, Collider)> nowTouching, List<(GameObject, string, object)> messages)
        {
            Vector3 v = rb.velocity;
            if (rb.useGravity) v += gravity * dt;
            for (int i = 0; i < 3; i++) if (rb.Frozen(i)) v[i] = 0;
            Vector3 motion = v * dt;
            if (motion.sqrMagnitude == 0)
            {
                // A body at rest keeps its contacts.
                foreach (var pair in touching)
                    if (pair.Item1 == rb && pair.Item2 && pair.Item2.Active) nowTouching.Add(pair);
                rb.velocity = v;
                return;
            }
            BoxCollider own = rb.OwnBox();
            Transform t = rb.transform;
            if (own != null && own.isTrigger)
            {
                // A trigger body passes through everything.
                t.position += motion;
                rb.velocity = v;
                return;
            }
            // The motion is swept one world axis at a time, the vertical first, so that a body
            // resting or sliding on a surface stays on it.
            foreach (int axis in new[] { 1, 0, 2 })
            {
                float step = motion[axis];
                if (step == 0) continue;
                Vector3 dir = Vector3.zero;
                dir[axis] = Math.Sign(step);
                WorldBox box = default;
                bool hasBox = own != null && own.Box(out box);
                Vector3 from = hasBox ? box.center : t.position;
                float reach = hasBox ? box.Extent(dir) : PointSkin;
                Vector3 move = dir * Math.Abs(step);
                // The sweep passes -1 as the mask, so a body is stopped by colliders on every
                // layer; Unity's layer collision matrix is not applied in this stub.
                if (Cast(colliders, from, dir, Math.Abs(step) + reach, -1, false, rb, out RaycastHit hit))
                {
                    move = dir * (hit.distance - reach);
                    Vector3 n = hit.normal;
                    float into = Vector3.Dot(v, n);
                    if (into < 0)
                    {
                        v -= n * into;
                        Vector3 along = v - n * Vector3.Dot(v, n);
                        float speed = along.magnitude, slowed = Math.Max(0, speed + Friction * into);
                        if (speed > 0) v -= along * (1 - slowed / speed);
                    }
                    Contact(rb, own, hit, nowTouching, messages);
                }
                for (int i = 0; i < 3; i++) if (rb.Frozen(i)) move[i] = 0;
                t.position += move;
            }
            rb.velocity = v;
        }

        static void Contact(Rigidbody rb, Collider own, RaycastHit hit, HashSet<(Rigidbody, Collider)> nowTouching, List<(GameObject, string, object)> messages)
        {
            var pair = (rb, hit.collider);
            if (!nowTouching.Add(pair) || touching.Contains(pair)) return;
            var contact = new[] { new ContactPoint(hit.point, hit.normal) };
            // Only OnCollisionEnter is sent, to both objects. This stub has no OnCollisionStay or
            // OnCollisionExit, which Unity sends while contact lasts and when it ends.
            messages.Add((rb.gameObject, "OnCollisionEnter", new Collision { contactPoints = contact, other = hit.collider, otherTransform = hit.transform }));
            var back = new[] { new ContactPoint(hit.point, -hit.normal) };
            messages.Add((hit.collider.gameObject, "OnCollisionEnter", new Collision { contactPoints = back, other = own, otherTransform = rb.transform }));
        }

        // Trigger colliders against the other colliders; a pair counts only when one of the two
        // has a Rigidbody, as in Unity. Overlap is tested on world axis-aligned bounds.
        static void Triggers(List<Collider> all, List<(GameObject, string, object)> messages)
        {
            if (overlapping.Count == 0 && !all.Exists(c => c.isTrigger)) return;
            var colliders = new List<(Collider col, Vector3 min, Vector3 max, Rigidbody body)>();
            foreach (Collider col in all)
                if (col.Active && col.Box(out WorldBox box))
                {
                    box.Bounds(out Vector3 min, out Vector3 max);
                    colliders.Add((col, min, max, col.Body));
                }
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in colliders)
            {
                if (!a.col.isTrigger) continue;
                foreach (var b in colliders)
                {
                    if (a.col.gameObject == b.col.gameObject || (a.body == null && b.body == null) || a.body == b.body) continue;
                    if (b.col.isTrigger && Order(b.col, a.col)) continue;
                    if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y || a.max.z < b.min.z || b.max.z < a.min.z) continue;
                    var pair = (a.col, b.col);
                    now.Add(pair);
                    if (overlapping.Contains(pair)) continue;
                    // OnTriggerEnter and OnTriggerExit are the only trigger messages here; Unity
                    // also sends OnTriggerStay on every physics step while the overlap lasts.
                    messages.Add((a.col.gameObject, "OnTriggerEnter", b.col));
                    messages.Add((b.col.gameObject, "OnTriggerEnter", a.col));
                }
            }
            // An overlap that ended sends OnTriggerExit, unless one of the two has gone away.
            foreach (var (a, b) in overlapping)
                if (!now.Contains((a, b)) && a && b && a.Active && b.Active)
                {
                    messages.Add((a.gameObject, "OnTriggerExit", b));
                    messages.Add((b.gameObject, "OnTriggerExit", a));
                }
            overlapping.Clear();
            overlapping.UnionWith(now);
        }

        // A fixed order between two trigger colliders, so that each pair is tested once.
        static bool Order(Collider x, Collider y) => x.GetHashCode() < y.GetHashCode();

        // Collision and trigger messages reach the scripts of the object, disabled ones too, as in Unity.
        static void Send(GameObject target, string message, object arg)
        {
            if (!target || !target.activeInHierarchy) return;
            foreach (Component c in target.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) mb.Send(message, arg);
        }
    }
}
