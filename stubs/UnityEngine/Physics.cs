// Stand-in for Unity's physics, axis-aligned boxes only (rotation ignored): colliders, the character
// controller, raycasts, box casts and trigger events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collision { }

    public class ControllerColliderHit
    {
        public Vector3 normal;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale, s = Vector3.Scale(size, scale);
                return new Bounds(transform.position + Vector3.Scale(center, scale), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class CharacterController : Collider
    {
        public float height = 2f, radius = 0.5f;
        public Vector3 center;
        public bool isGrounded;
        public Vector3 velocity;
        const float skin = 1e-4f;

        public override Bounds bounds
        {
            get { return new Bounds(transform.position + center, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f)); }
        }

        /// <summary>Moves axis by axis (y, x, z), stopping at solid boxes, and tells the behaviours of each hit.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            var flags = CollisionFlags.None;
            // Only BoxColliders block the move, so other CharacterControllers pass through each
            // other, unlike Unity, where a controller is stopped by any non-trigger collider.
            var solids = Physics.Colliders(~0).Where(c => !c.isTrigger && c is BoxCollider && c.gameObject != gameObject).ToList();
            foreach (int axis in new[] { 1, 0, 2 })
            {
                float d = motion[axis];
                if (d == 0f) continue;
                Bounds b = bounds;
                Collider hit = null;
                foreach (var col in solids)
                {
                    Bounds box = col.bounds;
                    if (!Physics.Overlap(b, box, (axis + 1) % 3) || !Physics.Overlap(b, box, (axis + 2) % 3)) continue;
                    if (d > 0f && b.max[axis] <= box.min[axis] + skin && b.max[axis] + d > box.min[axis])
                    {
                        d = Math.Max(0f, box.min[axis] - b.max[axis]);
                        hit = col;
                    }
                    else if (d < 0f && b.min[axis] >= box.max[axis] - skin && b.min[axis] + d < box.max[axis])
                    {
                        d = Math.Min(0f, box.max[axis] - b.min[axis]);
                        hit = col;
                    }
                }
                transform.position += Physics.Axis(axis) * d;
                if (hit == null) continue;
                flags |= axis != 1 ? CollisionFlags.Sides : motion.y < 0f ? CollisionFlags.Below : CollisionFlags.Above;
                var info = new ControllerColliderHit { normal = Physics.Axis(axis) * -Math.Sign(motion[axis]) };
                foreach (var mb in GetComponents<MonoBehaviour>()) Engine.Call(mb, "OnControllerColliderHit", info);
            }
            // As in Unity: grounded when this move touched the ground (a move with no fall leaves it false).
            isGrounded = (flags & CollisionFlags.Below) != 0;
            velocity = (transform.position - start) / Time.deltaTime;
            return flags;
        }
    }

    public static class Physics
    {
        static HashSet<(Collider trigger, Collider other)> touching = new HashSet<(Collider, Collider)>();

        internal static Vector3 Axis(int i) { return i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward; }
        internal static bool Overlap(Bounds a, Bounds b, int axis) { return a.min[axis] < b.max[axis] - 1e-4f && a.max[axis] > b.min[axis] + 1e-4f; }

        internal static List<Collider> Colliders(int layerMask)
        {
            return Engine.objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
        }

        /// <summary>Where a ray from origin first enters the box (false when it starts inside or misses).</summary>
        static bool Enter(Vector3 origin, Vector3 dir, Bounds box, out float distance, out Vector3 normal)
        {
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < box.min[i] || origin[i] > box.max[i]) return false;
                    continue;
                }
                float t1 = (box.min[i] - origin[i]) / dir[i], t2 = (box.max[i] - origin[i]) / dir[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    normal = Axis(i) * -Math.Sign(dir[i]);
                }
                tExit = Math.Min(tExit, t2);
            }
            distance = tEnter;
            return tEnter <= tExit && tEnter > 0f;
        }

        static IEnumerable<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 halfExtents, float maxDistance, int layerMask)
        {
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) yield break;
            // Trigger colliders are never hit, unlike Unity, where raycasts and box casts hit
            // triggers by default (Physics.queriesHitTriggers is true).
            foreach (var col in Colliders(layerMask).Where(c => !c.isTrigger))
            {
                Bounds b = col.bounds;
                b.size += halfExtents * 2f;
                if (Enter(origin, dir, b, out float t, out Vector3 n) && t <= maxDistance)
                    yield return new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = col };
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = Cast(origin, direction, Vector3.zero, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask);
        }

        /// <summary>
        /// The orientation argument is ignored, so the box always stays axis-aligned, unlike Unity,
        /// which rotates the cast box by it.
        /// </summary>
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
        {
            return Cast(center, direction, halfExtents, maxDistance, layerMask).ToArray();
        }

        /// <summary>Calls OnTriggerEnter/Exit where a trigger box starts or stops overlapping a character controller.</summary>
        internal static void UpdateTriggers()
        {
            var all = Colliders(~0);
            var now = new HashSet<(Collider, Collider)>();
            // Only trigger-against-CharacterController pairs are checked, and there is no
            // OnTriggerStay. Unity also reports other collider pairs when one of them has a
            // Rigidbody, and it sends OnTriggerStay for every frame of an overlap.
            foreach (var trigger in all.Where(c => c.isTrigger))
                foreach (var cc in all.OfType<CharacterController>())
                    if (trigger.gameObject != cc.gameObject && trigger.bounds.Intersects(cc.bounds)) now.Add((trigger, cc));
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Send(pair, "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit");
            touching = now;
        }

        static void Send((Collider trigger, Collider other) pair, string message)
        {
            if (pair.trigger.gameObject) foreach (var mb in pair.trigger.GetComponents<MonoBehaviour>()) Engine.Call(mb, message, pair.other);
            if (pair.other.gameObject) foreach (var mb in pair.other.GetComponents<MonoBehaviour>()) Engine.Call(mb, message, pair.trigger);
        }

        internal static void Reset() { touching.Clear(); }
    }
}
