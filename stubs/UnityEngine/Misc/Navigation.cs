// Stand-in for Unity's navigation (engine host, not rebuilt): an agent walks straight toward its destination at its speed, on
// a navmesh that is the active terrain's extent.
namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position, normal;
        public int mask;
        public bool hit;
    }

    public class NavMeshPath
    {
        public NavMeshPathStatus status = NavMeshPathStatus.PathComplete;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            Vector3 p = Nearest(sourcePosition);
            hit = new NavMeshHit { position = p, normal = Vector3.up, mask = areaMask, hit = Vector3.Distance(p, sourcePosition) <= maxDistance };
            return hit.hit;
        }

        // The nearest point on the navmesh: x and z clamped to the active terrain's bounds (anywhere without a terrain).
        internal static Vector3 Nearest(Vector3 p)
        {
            Terrain t = Terrain.activeTerrain;
            if (t == null) return p;
            Vector3 min = t.transform.position, max = min + t.terrainData.size;
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), p.y, Mathf.Clamp(p.z, min.z, max.z));
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 dest;
        bool pathSet;
        public float speed = 3.5f, stoppingDistance, radius = 0.5f;
        public bool updateRotation = true, isStopped;
        public int areaMask = -1, avoidancePriority = 50;
        public Vector3 velocity { get; set; }
        public bool pathPending => false;
        public bool hasPath => pathSet;
        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public NavMeshPath path => new NavMeshPath();
        public Vector3 destination { get => pathSet ? dest : transform.position; set => SetDestination(value); }
        public float remainingDistance => pathSet ? Vector3.Distance(transform.position, dest) : 0f;

        public bool SetDestination(Vector3 target) { dest = NavMesh.Nearest(target); pathSet = true; return true; }
        public void ResetPath() { pathSet = false; velocity = Vector3.zero; }
        public void Stop() { isStopped = true; velocity = Vector3.zero; }
        public void Resume() { isStopped = false; }
        public void Move(Vector3 offset) { transform.position += offset; }

        void Update()
        {
            if (!pathSet || isStopped) { velocity = Vector3.zero; return; }
            Vector3 pos = transform.position, to = dest - pos;
            float dist = to.magnitude;
            // Arrived: the agent stops but keeps its path (hasPath stays true, as in Unity) until ResetPath or a new destination.
            if (dist <= stoppingDistance || dist < 0.0001f) { velocity = Vector3.zero; return; }
            float step = Mathf.Min(speed * Time.deltaTime, dist);
            Vector3 dir = to / dist;
            velocity = dir * speed;
            transform.position = pos + dir * step;
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
        public Vector3 size = Vector3.one;
    }
}
