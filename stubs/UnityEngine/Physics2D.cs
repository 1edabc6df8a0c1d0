// Stands in for the engine's 2D physics, the least that lets a run play: every collider is an axis-aligned box
// (a circle as its box, rotation ignored), dynamic bodies fall and move by velocity and stop on solid colliders,
// casts sweep boxes, and OnTriggerEnter2D (the only contact message the game handles) follows the overlaps after each step.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1;
        // A kinematic body moves by its velocity only: no gravity, no forces, and solid colliders do not stop it.
        public bool isKinematic;
        Vector2 force;
        float torque;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) velocity += force;
            else this.force += force;
        }

        // Bodies have the engine's default mass, 1, and turn as a unit shape: force, torque and inertia are 1 to 1.
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) angularVelocity += torque / Mathf.Deg2Rad;
            else this.torque += torque;
        }

        /// <summary>Sweeps this body's solid colliders along direction and fills results with what they would hit, nearest first.</summary>
        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            var all = Physics2D.LiveColliders();
            var shapes = all.Where(c => c.attachedRigidbody == this && !c.isTrigger).Select(c => c.bounds).ToList();
            var hits = Physics2D.Sweep(shapes, direction, distance, all.Where(c => c.attachedRigidbody != this && contactFilter.Accepts(c)));
            int count = Mathf.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }

        internal void Step(float dt, List<Collider2D> all, List<Rigidbody2D> owners)
        {
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + force) * dt;
                angularVelocity += torque / Mathf.Deg2Rad * dt;
            }
            force = Vector2.zero;
            torque = 0;
            if (angularVelocity != 0) transform.Rotate(new Vector3(0, 0, angularVelocity * dt));
            if (isKinematic)
            {
                if (velocity != Vector2.zero) position += velocity * dt;
                return;
            }
            var own = all.Where((c, i) => owners[i] == this && !c.isTrigger).ToList();
            var solids = all.Where((c, i) => owners[i] != this && !c.isTrigger).ToList();
            float dx = Block(own, solids, 0, velocity.x * dt);
            if (dx != velocity.x * dt) velocity.x = 0;
            position += new Vector2(dx, 0);
            float dy = Block(own, solids, 1, velocity.y * dt);
            if (dy != velocity.y * dt)
            {
                // Resting on a solid collider: the engine's default friction (0.4) slows a slide.
                if (velocity.y < 0) velocity.x = Mathf.Sign(velocity.x) * Mathf.Max(0, Mathf.Abs(velocity.x) + 0.4f * Physics2D.gravity.y * gravityScale * dt);
                velocity.y = 0;
            }
            position += new Vector2(0, dy);
        }

        // How far the own colliders can move by d along an axis (0 = x, 1 = y) before touching a solid collider.
        // Colliders that already overlap (by more than the contact offset) do not block, so nothing gets stuck; one sunk
        // in by less (float rounding of a box resting on another) still holds it, and side by side boxes it rests on
        // (the seams of the ground) do not stop it.
        static float Block(List<Collider2D> own, List<Collider2D> solids, int axis, float d)
        {
            if (d == 0) return 0;
            const float skin = Physics2D.contactOffset;
            foreach (var a in own)
            {
                Bounds ab = a.bounds;
                foreach (var o in solids)
                {
                    if (Physics2D.Ignored(a, o)) continue;
                    Bounds ob = o.bounds;
                    if (!Physics2D.Overlap(ab, ob, 1 - axis, -skin) || Physics2D.Overlap(ab, ob, axis, -skin)) continue;
                    float gap = d > 0 ? Physics2D.Min(ob, axis) - Physics2D.Max(ab, axis) : Physics2D.Max(ob, axis) - Physics2D.Min(ab, axis);
                    if (d > 0 && gap >= -skin && gap < d) d = Mathf.Max(0, gap);
                    else if (d < 0 && gap <= skin && gap > d) d = Mathf.Min(0, gap);
                }
            }
            return d;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        protected abstract Vector2 size2D { get; }

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 center = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0);
                return new Bounds(center, new Vector3(size2D.x * Mathf.Abs(scale.x), size2D.y * Mathf.Abs(scale.y), 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        protected override Vector2 size2D { get { return size; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        protected override Vector2 size2D { get { return new Vector2(radius * 2, radius * 2); } }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask layerMask)
        {
            this.layerMask = layerMask;
            useLayerMask = true;
        }

        internal bool Accepts(Collider2D collider)
        {
            return (useTriggers || !collider.isTrigger) && (!useLayerMask || (layerMask.value & (1 << collider.gameObject.layer)) != 0);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Vector2 normal;

        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        internal const float contactOffset = 0.01f;
        static readonly bool[,] ignoredLayers = new bool[32, 32];
        static Dictionary<Pair, bool> contacts = new Dictionary<Pair, bool>();

        public static Vector2 gravity = new Vector2(0, -9.81f);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignoredLayers[layer1, layer2] = ignore;
            ignoredLayers[layer2, layer1] = ignore;
        }

        public static int GetLayerCollisionMask(int layer)
        {
            int mask = 0;
            for (int i = 0; i < 32; i++) if (!ignoredLayers[layer, i]) mask |= 1 << i;
            return mask;
        }

        /// <summary>True when the two colliders were in contact at the last physics step and still are enabled.</summary>
        public static bool IsTouching(Collider2D collider1, Collider2D collider2)
        {
            return Live(collider1) && Live(collider2) && contacts.ContainsKey(new Pair(collider1, collider2));
        }

        // Layer mask default: every layer but Ignore Raycast (2). Triggers are hit too.
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~(1 << 2))
        {
            var box = new Bounds(origin, size);
            return Sweep(new List<Bounds> { box }, direction, distance, LiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0)).ToArray();
        }

        public static bool Simulate(float step)
        {
            var all = LiveColliders();
            var owners = all.Select(c => c.attachedRigidbody).ToList();
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body.gameObject.activeInHierarchy) body.Step(step, all, owners);
            }
            UpdateContacts(all, owners);
            return true;
        }

        static void UpdateContacts(List<Collider2D> all, List<Rigidbody2D> bodies)
        {
            var boxes = all.Select(c => c.bounds).ToList();
            var now = new Dictionary<Pair, bool>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || Ignored(a, b)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Solid pairs touch only when one of them is dynamic (kinematic and static bodies do not collide).
                    if (!trigger && !IsDynamic(ra) && !IsDynamic(rb)) continue;
                    float margin = trigger ? 0 : contactOffset;
                    if (Overlap(boxes[i], boxes[j], 0, margin) && Overlap(boxes[i], boxes[j], 1, margin)) now[new Pair(a, b)] = trigger;
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var started in now.Where(p => p.Value && !before.ContainsKey(p.Key)).ToList())
            {
                Collider2D a = started.Key.a, b = started.Key.b;
                // A receiver may have switched a collider off or hidden an object meanwhile: that pair no longer touches.
                if (!Live(a) || !Live(b))
                {
                    contacts.Remove(started.Key);
                    continue;
                }
                Send(a, b);
                if (Live(a) && Live(b)) Send(b, a);
            }
        }

        // Sends to the collider's object and, if the body is on another object, to the body's object too.
        static void Send(Collider2D self, Collider2D other)
        {
            if (self == null || other == null) return;
            self.gameObject.SendMessage("OnTriggerEnter2D", other);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage("OnTriggerEnter2D", other);
        }

        internal static List<Collider2D> LiveColliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(Live).ToList();
        }

        static bool Live(Collider2D collider)
        {
            return collider != null && collider.enabled && collider.gameObject.activeInHierarchy;
        }

        static bool IsDynamic(Rigidbody2D body)
        {
            return body != null && !body.isKinematic;
        }

        internal static bool Ignored(Collider2D a, Collider2D b)
        {
            return ignoredLayers[a.gameObject.layer, b.gameObject.layer];
        }

        internal static float Min(Bounds b, int axis) { return axis == 0 ? b.min.x : b.min.y; }

        internal static float Max(Bounds b, int axis) { return axis == 0 ? b.max.x : b.max.y; }

        // The boxes' extents along an axis overlap by more than -margin (margin 0: strictly overlap, touching is not enough).
        internal static bool Overlap(Bounds a, Bounds b, int axis, float margin)
        {
            return Min(a, axis) < Max(b, axis) + margin && Max(a, axis) > Min(b, axis) - margin;
        }

        /// <summary>
        /// Sweeps boxes by direction * distance against the candidates: per collider the nearest hit of any box, nearest first.
        /// A collider that a box already overlaps is hit at distance 0 with the normal against the direction.
        /// </summary>
        internal static List<RaycastHit2D> Sweep(List<Bounds> boxes, Vector2 direction, float distance, IEnumerable<Collider2D> candidates)
        {
            Vector2 dir = direction.normalized;
            float length = Mathf.Min(distance, 100000f);
            Vector2 move = dir * length;
            var hits = new List<RaycastHit2D>();
            foreach (var collider in candidates)
            {
                Bounds target = collider.bounds;
                RaycastHit2D best = default(RaycastHit2D);
                foreach (var box in boxes)
                {
                    float enterX, exitX, enterY, exitY;
                    if (!Slab(box, target, 0, move.x, out enterX, out exitX) || !Slab(box, target, 1, move.y, out enterY, out exitY)) continue;
                    float enter = Mathf.Max(enterX, enterY), exit = Mathf.Min(exitX, exitY);
                    if (enter >= exit || enter > 1 || exit <= 0) continue;
                    Vector2 normal;
                    if (enter < 0)
                    {
                        enter = 0;
                        normal = -dir;
                    }
                    else normal = enterX > enterY ? new Vector2(-Mathf.Sign(move.x), 0) : new Vector2(0, -Mathf.Sign(move.y));
                    if (best && best.distance <= enter * length) continue;
                    best = new RaycastHit2D { collider = collider, distance = enter * length, normal = normal };
                }
                if (best) hits.Add(best);
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        // Fractions of the move at which the box enters and leaves the target along one axis; false if they never meet on it.
        static bool Slab(Bounds box, Bounds target, int axis, float d, out float enter, out float exit)
        {
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            if (d == 0) return Overlap(box, target, axis, 0);
            float toMin = (Min(target, axis) - Max(box, axis)) / d, toMax = (Max(target, axis) - Min(box, axis)) / d;
            enter = Mathf.Min(toMin, toMax);
            exit = Mathf.Max(toMin, toMax);
            return true;
        }

        struct Pair : System.IEquatable<Pair>
        {
            public readonly Collider2D a, b;

            public Pair(Collider2D a, Collider2D b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b)) || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
            }

            public override bool Equals(object obj) { return obj is Pair && Equals((Pair)obj); }

            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }
    }
}
