// Stand-in for Unity's 2D physics and navigation, written for this project's build: circle and box
// colliders, overlap queries with layer masks, trigger enter messages, and agents that walk straight.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Layer masks, 2D colliders with overlap queries and trigger enter messages, and a
    /// straight-walking agent, driven by Engine's component list, where Simulate keeps the set of
    /// overlapping pairs between calls.
    /// </summary>
    public struct LayerMask
    {
        /// <summary>The layer names of the project settings; the start program names the game's layers.</summary>
        public static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 Center => transform.TransformPoint(offset);
        internal Vector2 Scale => new Vector2(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
        internal abstract bool Overlaps(Physics2D.Shape shape);
        internal abstract Physics2D.Shape Shape { get; }
        internal bool Live => enabled && !destroyed && gameObject.Live && gameObject.activeInHierarchy;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Physics2D.Shape Shape => new Physics2D.Shape(Center, radius * Mathf.Max(Scale.x, Scale.y));
        internal override bool Overlaps(Physics2D.Shape shape) => Shape.Overlaps(shape);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Physics2D.Shape Shape => new Physics2D.Shape(Center, new Vector2(size.x * Scale.x, size.y * Scale.y), transform.eulerAngles.z);
        internal override bool Overlaps(Physics2D.Shape shape) => Shape.Overlaps(shape);
    }

    public static class Physics2D
    {
        /// <summary>A circle (radius set) or a box turned by angle degrees.</summary>
        internal readonly struct Shape
        {
            private readonly Vector2 center, half, axisX, axisY;
            private readonly float radius;
            private readonly bool isCircle;

            public Shape(Vector2 center, float radius) : this() { this.center = center; this.radius = radius; isCircle = true; }

            public Shape(Vector2 center, Vector2 size, float angle) : this()
            {
                this.center = center;
                half = size * 0.5f;
                float rad = angle * Mathf.Deg2Rad;
                axisX = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
                axisY = new Vector2(-axisX.y, axisX.x);
            }

            public bool Overlaps(Shape other)
            {
                if (isCircle && other.isCircle) return (center - other.center).magnitude <= radius + other.radius;
                if (isCircle) return other.Overlaps(this);
                if (other.isCircle)
                {
                    Vector2 d = other.center - center;
                    var local = new Vector2(Mathf.Clamp(Dot(d, axisX), -half.x, half.x), Mathf.Clamp(Dot(d, axisY), -half.y, half.y));
                    return (d - (axisX * local.x + axisY * local.y)).magnitude <= other.radius;
                }
                foreach (Vector2 axis in new[] { axisX, axisY, other.axisX, other.axisY })
                    if (Mathf.Abs(Dot(other.center - center, axis)) > Extent(axis) + other.Extent(axis)) return false;
                return true;
            }

            private float Extent(Vector2 axis) => half.x * Mathf.Abs(Dot(axisX, axis)) + half.y * Mathf.Abs(Dot(axisY, axis));
            private static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        }

        private static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        private static IEnumerable<Collider2D> Query(Shape shape, int layerMask) =>
            Engine.components.OfType<Collider2D>().Where(c => c.Live && (layerMask & 1 << c.gameObject.layer) != 0 && c.Overlaps(shape)).ToList();

        /// <summary>
        /// Defaults to a mask of -1, which takes in every layer, unlike Unity, whose default leaves
        /// out the Ignore Raycast layer.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1) => Query(new Shape(point, radius), layerMask).FirstOrDefault();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) => Query(new Shape(point, radius), layerMask).ToArray();
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = -1) => Query(new Shape(point, size, angle), layerMask).ToArray();

        /// <summary>Sends OnTriggerEnter2D to both sides when a trigger starts to overlap a collider.</summary>
        internal static void Simulate()
        {
            // Sends only enter messages, never stay or exit, and needs no Rigidbody2D on either
            // side, unlike Unity, which sends all three and only when one collider has a
            // rigidbody.
            var live = Engine.components.OfType<Collider2D>().Where(c => c.Live).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                    if ((live[i].isTrigger || live[j].isTrigger) && live[i].gameObject != live[j].gameObject && live[i].Overlaps(live[j].Shape))
                        now.Add((live[i], live[j]));
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                if (a.Live && b.Live) Notify(a, b);
                if (a.Live && b.Live) Notify(b, a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Notify(Collider2D self, Collider2D other)
        {
            foreach (MonoBehaviour mb in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (mb.awake && mb.enabled) Engine.Send(mb, "OnTriggerEnter2D", other);
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8f;
        public bool updateRotation = true;
        public bool updateUpAxis = true;
        public bool isStopped;
        public Vector3 velocity;
        private Vector3? destination;

        public bool isOnNavMesh => enabled && !destroyed && gameObject.Live && gameObject.activeInHierarchy;

        /// <summary>
        /// Always returns true and plans no path, unlike Unity, which returns false when no path
        /// can be requested, for example off the NavMesh.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        /// <summary>Walks straight toward the destination at speed, keeping the object's z.</summary>
        internal void Tick(float deltaTime)
        {
            // Ignores acceleration, rotation and obstacles and moves at full speed from the first
            // tick, unlike Unity's agent.
            if (isStopped || destination == null) return;
            Vector3 pos = transform.position;
            Vector2 toTarget = (Vector2)destination.Value - (Vector2)pos;
            float step = speed * deltaTime;
            Vector2 move = toTarget.magnitude <= step ? toTarget : toTarget.normalized * step;
            velocity = deltaTime > 0 ? (Vector3)(move / deltaTime) : Vector3.zero;
            transform.position = new Vector3(pos.x + move.x, pos.y + move.y, pos.z);
        }
    }
}
