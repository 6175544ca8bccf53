// Stand-in for Unity, not the engine: 2D physics on axis-aligned boxes, with triggers and contacts.
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public struct LayerMask
    {
        public int value;
    }

    public struct ContactFilter2D
    {
        public LayerMask layerMask;
        public bool useLayerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1;
        public bool simulated = true;
        private float _angularVelocity;

        public float linearVelocityX
        {
            get => linearVelocity.x;
            set => linearVelocity.x = value;
        }

        public float linearVelocityY => linearVelocity.y;

        /// <summary>
        /// Ignores mass in both modes, as if every body had Unity's default mass of 1. Force adds
        /// one fixed step's worth of velocity.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) => linearVelocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
        /// <summary>
        /// Adds the torque straight to angular velocity in degrees per second, with no inertia or
        /// time step, whereas Unity divides by inertia over a physics step.
        /// </summary>
        public void AddTorque(float torque) => _angularVelocity += torque;

        internal void Step(Collider2D[] colliders, HashSet<(Collider2D, Collider2D)> contacts)
        {
            // Gravity is fixed at 9.81 downward times gravityScale, where Unity reads
            // Physics2D.gravity.
            linearVelocity.y -= 9.81f * gravityScale * Time.fixedDeltaTime;
            transform.eulerAngles += new Vector3(0, 0, _angularVelocity * Time.fixedDeltaTime);
            Collider2D[] own = colliders.Where(c => c.body == this && !c.isTrigger).ToArray();
            Collider2D[] solids = colliders.Where(c => c.body != this && !c.isTrigger).ToArray();
            linearVelocity.x = Move(0, linearVelocity.x, own, solids, contacts);
            linearVelocity.y = Move(1, linearVelocity.y, own, solids, contacts);
        }

        private float Move(int axis, float velocity, Collider2D[] own, Collider2D[] solids, HashSet<(Collider2D, Collider2D)> contacts)
        {
            float move = velocity * Time.fixedDeltaTime;
            bool hit = false;

            foreach (Collider2D mine in own)
            {
                mine.GetBounds(out Vector2 min, out Vector2 max);

                foreach (Collider2D other in solids)
                {
                    other.GetBounds(out Vector2 otherMin, out Vector2 otherMax);

                    if (min[1 - axis] >= otherMax[1 - axis] - 1e-4f || max[1 - axis] <= otherMin[1 - axis] + 1e-4f)
                    {
                        continue;
                    }

                    bool ahead = min[axis] + max[axis] < otherMin[axis] + otherMax[axis];
                    float limit = ahead ? otherMin[axis] - max[axis] : otherMax[axis] - min[axis];

                    if (ahead ? move >= limit : move <= limit)
                    {
                        move = limit;
                        hit = true;
                        contacts.Add((mine, other));
                    }
                }
            }

            transform.position += axis == 0 ? new Vector3(move, 0) : new Vector3(0, move);
            // A blocked axis loses all its velocity, with no bounce or friction, and
            // sharedMaterial is never read, unlike Unity's physics materials.
            return hit ? 0 : velocity;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;

        internal Rigidbody2D body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.TryGetComponent(out Rigidbody2D rigidbody))
                    {
                        return rigidbody;
                    }
                }

                return null;
            }
        }

        internal abstract void GetBounds(out Vector2 min, out Vector2 max);

        internal bool Overlaps(Collider2D other)
        {
            GetBounds(out Vector2 min, out Vector2 max);
            other.GetBounds(out Vector2 otherMin, out Vector2 otherMax);
            return min.x < otherMax.x && max.x > otherMin.x && min.y < otherMax.y && max.y > otherMin.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal override void GetBounds(out Vector2 min, out Vector2 max)
        {
            Vector3 scale = transform.lossyScale;
            // Ignores rotation, so the box stays axis-aligned however the transform turns, unlike
            // Unity's BoxCollider2D, which rotates with it.
            Vector2 half = new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y)) / 2;
            Vector2 center = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y);
            min = center - half;
            max = center + half;
        }
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();
        private static HashSet<(Collider2D, Collider2D)> _triggers = new HashSet<(Collider2D, Collider2D)>();

        public static NativeArray<Collider2D> OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Allocator allocator) =>
            new NativeArray<Collider2D>(Active().Where(c => c != collider && c.Overlaps(collider) && (!contactFilter.useLayerMask || (contactFilter.layerMask.value & 1 << c.gameObject.layer) != 0)).ToArray());

        private static Collider2D[] Active() =>
            Engine.Objects.Where(go => go.activeInHierarchy && !go._destroyPending).SelectMany(go => go._components.OfType<Collider2D>())
                .Where(c => c.enabled && (c.body == null || c.body.simulated)).ToArray();

        internal static void Step()
        {
            Collider2D[] colliders = Active();
            HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
            HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>();

            foreach (Rigidbody2D rigidbody in Engine.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go._components.OfType<Rigidbody2D>()).Where(r => r.simulated).ToArray())
            {
                rigidbody.Step(colliders, contacts);
            }

            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];

                    if ((a.isTrigger || b.isTrigger) && (a.body != null || b.body != null) && a.body != b.body && a.Overlaps(b))
                    {
                        triggers.Add((a, b));
                    }
                }
            }

            Report(contacts, ref _contacts, "OnCollision");
            Report(triggers, ref _triggers, "OnTrigger");
        }

        private static void Report(HashSet<(Collider2D, Collider2D)> now, ref HashSet<(Collider2D, Collider2D)> before, string message)
        {
            foreach ((Collider2D, Collider2D) pair in now)
            {
                Send(pair, message + (before.Contains(pair) ? "Stay2D" : "Enter2D"));
            }

            foreach ((Collider2D, Collider2D) pair in before.Where(p => !now.Contains(p)))
            {
                Send(pair, message + "Exit2D");
            }

            before = now;
        }

        private static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            bool collision = message.StartsWith("OnCollision");
            Engine.SendMessage(pair.a.gameObject, message, collision ? new Collision2D { collider = pair.b } : pair.b);
            Engine.SendMessage(pair.b.gameObject, message, collision ? new Collision2D { collider = pair.a } : pair.a);
        }
    }
}

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp
    }

    public struct NativeArray<T>
    {
        private readonly T[] _items;

        internal NativeArray(T[] items) => _items = items;

        public T[] ToArray() => _items;
    }
}
