// A plain stand-in for the Unity engine's 2D physics, written for this project from its callers;
// not the engine. Axis-aligned boxes only: each fixed step moves the bodies by their velocity, a
// dynamic body stops at solid colliders that have no rigidbody, and trigger and collision messages
// are sent when two colliders start to touch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum CollisionDetectionMode2D { Discrete, Continuous }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int bits) => new LayerMask { value = bits };
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool freezeRotation;
        public CollisionDetectionMode2D collisionDetectionMode;
        public RigidbodyType2D bodyType;
        public RigidbodyInterpolation2D interpolation;
        [NonSerialized] internal Vector2? moveTarget;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>Moves the body there in the next fixed step, in place of its velocity.</summary>
        public void MovePosition(Vector2 target) => moveTarget = target;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal abstract Vector2 Size { get; }

        /// <summary>
        /// Boxes never turn in this stub: the bounds use only position, offset and scale, unlike
        /// Unity, which rotates a BoxCollider2D with its transform.
        /// </summary>
        internal (Vector2 min, Vector2 max) Bounds()
        {
            Vector2 center = (Vector2)transform.position + offset;
            var scale = transform.lossyScale;
            var half = new Vector2(Size.x * Math.Abs(scale.x), Size.y * Math.Abs(scale.y)) / 2;
            return (center - half, center + half);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Size => size;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders() =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();

        static IEnumerable<Collider2D> OnLayers(int layerMask) => Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0);

        static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        /// <summary>The nearest collider on the ray; a ray that starts inside one hits it at once.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var nearest = new RaycastHit2D();
            foreach (var c in OnLayers(layerMask))
            {
                var (min, max) = c.Bounds();
                float enter = 0, exit = nearest.collider == null ? distance : nearest.distance;
                for (int axis = 0; axis < 2 && enter <= exit; axis++)
                {
                    if (Math.Abs(direction[axis]) < 1e-6f)
                    {
                        if (origin[axis] < min[axis] || origin[axis] > max[axis]) exit = -1;
                        continue;
                    }
                    float a = (min[axis] - origin[axis]) / direction[axis], b = (max[axis] - origin[axis]) / direction[axis];
                    enter = Math.Max(enter, Math.Min(a, b));
                    exit = Math.Min(exit, Math.Max(a, b));
                }
                if (enter <= exit)
                    nearest = new RaycastHit2D { collider = c, distance = enter, point = origin + direction * enter };
            }
            return nearest;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            OnLayers(layerMask).Where(c =>
            {
                var (min, max) = c.Bounds();
                var closest = new Vector2(Math.Clamp(point.x, min.x, max.x), Math.Clamp(point.y, min.y, max.y));
                return (closest - point).sqrMagnitude <= radius * radius;
            }).ToArray();

        static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b) => a.id < b.id ? (a, b) : (b, a);

        internal static void Step()
        {
            var colliders = Colliders();
            var solids = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body.bodyType == RigidbodyType2D.Static) continue;
                // Gravity is a fixed 9.81 downward in this stub, with no Physics2D.gravity to
                // change it, unlike Unity, where that is only the default.
                if (body.bodyType == RigidbodyType2D.Dynamic) body.velocity += new Vector2(0, -9.81f * body.gravityScale * Time.fixedDeltaTime);
                Vector2 move = body.moveTarget.HasValue ? body.moveTarget.Value - body.position : body.velocity * Time.fixedDeltaTime;
                body.moveTarget = null;
                var box = body.GetComponents<Collider2D>().FirstOrDefault(c => c.enabled && !c.isTrigger);
                if (body.bodyType != RigidbodyType2D.Dynamic || box == null)
                {
                    body.position += move;
                    continue;
                }
                PushOut(body, box, solids, now);
                body.position += new Vector2(Sweep(box, solids, move.x, 0, now), 0);
                body.position += new Vector2(0, Sweep(box, solids, move.y, 1, now));
            }
            foreach (var a in colliders.Where(c => c.attachedRigidbody != null))
                foreach (var b in colliders)
                    if (a.attachedRigidbody != b.attachedRigidbody && Overlap(a.Bounds(), b.Bounds())) now.Add(Pair(a, b));
            // Only enter messages are sent in this stub: pairs that stay in contact or come apart
            // send nothing, unlike Unity, which also sends the Stay and Exit messages.
            foreach (var (a, b) in now.Except(touching).ToList())
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    // The Collision2D in this stub carries only the other collider, unlike Unity,
                    // which also fills in contacts and relative velocity.
                    Engine.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                    Engine.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            }
            touching = now;
        }

        /// <summary>A body that was set inside a solid collider is pushed out the shortest way.</summary>
        static void PushOut(Rigidbody2D body, Collider2D box, List<Collider2D> solids, HashSet<(Collider2D, Collider2D)> now)
        {
            foreach (var solid in solids)
            {
                var (min, max) = box.Bounds();
                var (solidMin, solidMax) = solid.Bounds();
                float dx = Math.Min(max.x - solidMin.x, solidMax.x - min.x), dy = Math.Min(max.y - solidMin.y, solidMax.y - min.y);
                if (dx <= 0 || dy <= 0) continue;
                now.Add(Pair(box, solid));
                var away = (min + max) - (solidMin + solidMax);
                body.position += dx < dy ? new Vector2(away.x >= 0 ? dx : -dx, 0) : new Vector2(0, away.y >= 0 ? dy : -dy);
            }
        }

        /// <summary>How far the box can go along one axis before it meets a solid collider.</summary>
        static float Sweep(Collider2D box, List<Collider2D> solids, float distance, int axis, HashSet<(Collider2D, Collider2D)> now)
        {
            const float touch = 1e-4f;
            if (distance == 0) return 0;
            var (min, max) = box.Bounds();
            int across = 1 - axis;
            foreach (var solid in solids)
            {
                var (solidMin, solidMax) = solid.Bounds();
                if (min[across] >= solidMax[across] - touch || solidMin[across] >= max[across] - touch) continue;
                float gap = distance > 0 ? solidMin[axis] - max[axis] : solidMax[axis] - min[axis];
                if (distance > 0 ? gap < -touch || gap > distance : gap > touch || gap < distance) continue;
                distance = distance > 0 ? Math.Max(gap, 0) : Math.Min(gap, 0);
                now.Add(Pair(box, solid));
            }
            return distance;
        }
    }
}
