// Stand-in for the engine (UnityEngine): gravity on a ground plane and trigger boxes, plain, written from how the game calls it.
using System.Collections.Generic;
using UnityEngine.PlayerLoop;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;

        public Quaternion rotation
        {
            get => transform.rotation;
            // An inactive body is out of the simulation: it takes its pose from the Transform when it comes back.
            set
            {
                if (gameObject.activeInHierarchy) transform.rotation = value;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // A body of unit mass: an impulse or velocity change applies at once, a force over this frame.
            velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force : force * Time.deltaTime;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>
        /// Step never reads isTrigger, so any two overlapping boxes send OnTriggerEnter, unlike
        /// Unity, where at least one must be a trigger.
        /// </summary>
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(int, int)> _touching = new HashSet<(int, int)>();

        internal static void Reset() => _touching.Clear();

        // Moves the free bodies, then sends OnTriggerEnter for every pair of boxes that starts to overlap.
        internal static void Step(List<Component> components)
        {
            float dt = Time.deltaTime;
            var boxes = new List<(BoxCollider box, Rigidbody body, Vector3 min, Vector3 max)>();
            foreach (var c in components)
            {
                if (c._destroyed || !c.gameObject.activeInHierarchy) continue;
                if (c is Rigidbody rb && !rb.isKinematic)
                {
                    rb.velocity += gravity * dt;
                    var p = rb.transform.position + rb.velocity * dt;
                    if (p.y < 0f)
                    {
                        p.y = 0f;
                        if (rb.velocity.y < 0f) rb.velocity.y = 0f;
                    }
                    rb.transform.position = p;
                }
            }
            foreach (var c in components)
            {
                if (!(c is BoxCollider box) || c._destroyed || !box.enabled || !c.gameObject.activeInHierarchy) continue;
                var centre = box.transform.position + box.center;
                var half = box.size * 0.5f;
                // These boxes are axis-aligned and ignore the Transform's rotation and scale,
                // unlike Unity's BoxCollider, which follows both.
                boxes.Add((box, box.attachedRigidbody, centre - half, centre + half));
            }
            var now = new HashSet<(int, int)>();
            var entered = new List<(BoxCollider, BoxCollider)>();
            foreach (var a in boxes)
            {
                if (a.body == null) continue;
                foreach (var b in boxes)
                {
                    if (ReferenceEquals(a.box, b.box) || ReferenceEquals(a.body, b.body)) continue;
                    if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y || a.max.z < b.min.z || b.max.z < a.min.z) continue;
                    var key = a.box._id < b.box._id ? (a.box._id, b.box._id) : (b.box._id, a.box._id);
                    if (now.Add(key) && !_touching.Contains(key)) entered.Add((a.box, b.box));
                }
            }
            _touching = now;
            foreach (var (a, b) in entered)
            {
                SendEnter(a, b);
                SendEnter(b, a);
            }
        }

        static void SendEnter(Collider self, Collider other)
        {
            if (!self.gameObject.activeInHierarchy) return;
            foreach (var c in self.gameObject._components.ToArray())
                if (c is MonoBehaviour mb && mb._awake && !mb._destroyed) EngineLoop.Send(mb, "OnTriggerEnter", other);
        }
    }
}
