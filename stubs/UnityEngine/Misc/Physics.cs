// Stand-in for Unity's physics (engine host, not rebuilt): colliders and bodies keep values; rays hit the flat terrain and
// box colliders;
// sphere triggers report what enters them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        internal Transform hitTransform;
        public Transform transform => collider != null ? collider.transform : hitTransform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        // The world is the flat ground of the active terrain (at its transform height, y = 0 without one), which only downward
        // rays reach, and the enabled box colliders (not triggers) on active objects; the nearest hit in the layer mask wins.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            Terrain t = Terrain.activeTerrain;
            float ground = t != null ? t.transform.position.y : 0f;
            float dist = direction.y < 0f ? (ground - origin.y) / direction.y : -1f;
            if (dist >= 0f && dist <= maxDistance && (t == null || (layerMask & (1 << t.gameObject.layer)) != 0))
            {
                hitInfo.point = origin + direction * dist;
                hitInfo.normal = Vector3.up;
                hitInfo.distance = dist;
                if (t != null) { hitInfo.collider = t.GetComponent<Collider>(); hitInfo.hitTransform = t.transform; }
            }
            else dist = float.PositiveInfinity;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || box.isTrigger || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                // The ray in the box's own space, where a world unit along it is still one step of d.
                Vector3 o = box.transform.InverseTransformPoint(origin), d = box.transform.InverseTransformPoint(origin + direction) - o;
                Vector3 min = box.center - box.size * 0.5f, max = box.center + box.size * 0.5f;
                float near = 0f, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Mathf.Abs(d[i]) < 1e-6f) { if (o[i] < min[i] || o[i] > max[i]) near = far + 1f; continue; }
                    float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                    near = Mathf.Max(near, Mathf.Min(a, b));
                    far = Mathf.Min(far, Mathf.Max(a, b));
                }
                if (near > far || near >= dist) continue;
                dist = near;
                hitInfo = new RaycastHit { point = origin + direction * near, normal = -direction, distance = near, collider = box };
            }
            return !float.IsPositiveInfinity(dist);
        }

        // Triggers, checked once a frame after the physics steps: another collider whose object's position comes inside an
        // enabled sphere trigger (both on active objects) enters it, and the trigger's object gets OnTriggerEnter(collider).
        static HashSet<(Collider, Collider)> inside = new HashSet<(Collider, Collider)>();
        internal static void Triggers()
        {
            var all = Object.FindObjectsOfType<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var t in all.OfType<SphereCollider>().Where(c => c.isTrigger && c.enabled))
                foreach (var o in all)
                    if (o.enabled && o.gameObject != t.gameObject
                        && Vector3.Distance(t.transform.TransformPoint(t.center), o.transform.position) <= t.radius * t.transform.lossyScale.x
                        && now.Add((t, o)) && !inside.Contains((t, o)))
                        t.gameObject.SendMessage("OnTriggerEnter", o, SendMessageOptions.DontRequireReceiver);
            inside = now;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;
    }

    public class CharacterController : Collider
    {
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic;
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (dt / mass); break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += torque * (Time.fixedDeltaTime / mass); }
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 connectedAnchor;
    }
    public class FixedJoint : Joint { }
    public class HingeJoint : Joint { }
    public class CharacterJoint : Joint { }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public Collider collider;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }
}
