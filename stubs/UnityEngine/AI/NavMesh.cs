// Stand-in for UnityEngine.AI NavMesh, NavMeshAgent, NavMeshPath, NavMeshHit, NavMeshModifier: no navigation mesh, so every point is on it, every path is the straight line, and an agent walks straight to its destination at its speed each frame.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Any point is on the mesh: the hit is the point itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        // A straight two-corner path.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        // Unity's built-in areas; -1 for any other name.
        public static int GetAreaFromName(string areaName)
        {
            switch (areaName)
            {
                case "Walkable": return 0;
                case "Not Walkable": return 1;
                case "Jump": return 2;
                default: return -1;
            }
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        private Vector3 _destination;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public Vector3 velocity { get; set; }
        public bool hasPath { get; private set; }

        public Vector3 destination
        {
            get => hasPath ? _destination : transform.position;
            set => SetDestination(value);
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            hasPath = true;
            return true;
        }

        // Full speed toward the destination while there is a path, the agent is not stopped and it is farther than the stopping distance.
        public Vector3 desiredVelocity
        {
            get
            {
                if (!hasPath || isStopped) return Vector3.zero;
                Vector3 to = _destination - transform.position;
                if (to.magnitude <= Mathf.Max(stoppingDistance, 1e-4f)) return Vector3.zero;
                return to.normalized * speed;
            }
        }

        // One frame's walk: at full speed toward the destination, stopping within the stopping distance (on it when it is zero).
        internal void Step(float dt)
        {
            Vector3 to = _destination - transform.position;
            velocity = desiredVelocity;
            if (velocity == Vector3.zero) return;
            if (updatePosition) transform.position = to.magnitude <= speed * dt ? _destination : transform.position + velocity * dt;
            if (updateRotation && new Vector3(to.x, 0f, to.z).sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            velocity = Vector3.zero;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) =>
            NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);
    }

    public class NavMeshModifier : MonoBehaviour
    {
        public bool overrideArea { get; set; }
        public int area { get; set; }
    }
}
