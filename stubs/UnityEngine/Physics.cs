// Stand-in for the Unity engine (UnityEngine): box colliders, the character controller, queries and triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct Bounds
    {
        public Vector3 min, max;
        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal override bool IsEnabled => enabled;
        internal bool Live => enabled && !Destroyed && gameObject.activeInHierarchy;

        /// <summary>Axis-aligned world bounds (rotation is not taken into account).</summary>
        public abstract Bounds bounds { get; }

        protected Bounds Box(Vector3 center, Vector3 size)
        {
            var c = transform.TransformPoint(center);
            var half = Vector3.Scale(transform.lossyScale, size) / 2;
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            return new Bounds { min = c - half, max = c + half };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Box(center, size);
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; } = new Vector3(0, 1, 0);
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public override Bounds bounds => Box(center, new Vector3(radius * 2, height, radius * 2));

        /// <summary>Moves by motion and stops on the top of a non-trigger collider below it.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            var start = transform.position;
            float bottomBefore = bounds.min.y;
            transform.position = start + motion;
            var b = bounds;
            isGrounded = false;
            foreach (var other in Physics.Colliders().Where(c => c != this && !c.isTrigger))
            {
                var ob = other.bounds;
                bool above = b.min.x <= ob.max.x && b.max.x >= ob.min.x && b.min.z <= ob.max.z && b.max.z >= ob.min.z;
                // The controller only lands on the top faces of other colliders, with no side or
                // ceiling contact, whereas Unity sweeps its capsule against every face.
                if (above && motion.y <= 0 && bottomBefore >= ob.max.y - 0.01f && b.min.y < ob.max.y)
                {
                    transform.position += new Vector3(0, ob.max.y - b.min.y, 0);
                    b = bounds;
                    isGrounded = true;
                }
            }
            velocity = (transform.position - start) / Time.deltaTime;
            // Sides and Above are never returned here, whereas Unity reports them when the capsule
            // hits a wall or a ceiling.
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<Collider> Colliders() =>
            Host.Objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Collider>()).Where(c => c.Live);

        static bool InMask(Collider c, int layerMask) => (layerMask & 1 << c.gameObject.layer) != 0;

        /// <summary>
        /// The default mask of -1 includes every layer, whereas Unity's default leaves out the
        /// Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Colliders().Where(c => InMask(c, layerMask)))
            {
                var b = c.bounds;
                // Because tMin starts at 0, a ray whose origin lies inside a box hits that box at
                // distance 0, whereas Unity does not detect a collider that contains the ray's
                // origin.
                float tMin = 0, tMax = best;
                bool hit = true;
                for (int i = 0; i < 3 && hit; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i];
                    if (Math.Abs(d) < 1e-8f)
                    {
                        hit = o >= b.min[i] && o <= b.max[i];
                        continue;
                    }
                    float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                    hit = tMin <= tMax;
                }
                if (hit && tMin <= best)
                {
                    best = tMin;
                    hitInfo = new RaycastHit { collider = c, distance = tMin, point = ray.origin + ray.direction * tMin };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Colliders().Any(c => InMask(c, layerMask) && !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                && (Vector3.Max(c.bounds.min, Vector3.Min(position, c.bounds.max)) - position).sqrMagnitude <= radius * radius);
        }

        /// <summary>Trigger enter and exit between character controllers and trigger colliders.</summary>
        internal static void Step()
        {
            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            // Only character controllers are treated as movers, and no OnTriggerStay message is
            // ever sent, whereas in Unity rigidbodies also raise trigger events and OnTriggerStay
            // is sent on each physics step.
            foreach (var mover in colliders.OfType<CharacterController>())
                foreach (var trigger in colliders.Where(c => c.isTrigger && c.gameObject != mover.gameObject))
                    if (mover.bounds.Intersects(trigger.bounds))
                        now.Add((mover, trigger));
            var before = _touching;
            _touching = now;
            foreach (var (mover, trigger) in now.Where(p => !before.Contains(p)))
                Notify("OnTriggerEnter", mover, trigger);
            foreach (var (mover, trigger) in before.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live))
                Notify("OnTriggerExit", mover, trigger);
        }

        static void Notify(string message, Collider mover, Collider trigger)
        {
            // Only active and enabled behaviours receive the message here, whereas Unity also
            // sends trigger messages to disabled behaviours.
            foreach (var c in mover.gameObject.Components.OfType<Behaviour>().Where(b => b.isActiveAndEnabled).ToList())
                Host.Send(c, message, trigger);
            foreach (var c in trigger.gameObject.Components.OfType<Behaviour>().Where(b => b.isActiveAndEnabled).ToList())
                Host.Send(c, message, mover);
        }

        internal static void Reset() => _touching = new HashSet<(Collider, Collider)>();
    }
}
