// Stand-in for Pathfinding.AIBase / AIPath (A* Pathfinding Project): walks its transform straight to the destination at maxSpeed, no graph search.
using UnityEngine;

namespace Pathfinding
{
    public enum CloseToDestinationMode
    {
        Stop,
        ContinueToExactDestination
    }

    public class Path
    {
    }

    public class AIBase : MonoBehaviour
    {
        public bool canMove = true;
        public bool enableRotation = true;
        public float rotationSpeed = 360f;
        public float maxSpeed = 1f;
        public float radius = 0.5f;
        public bool constrainInsideGraph;
        public Vector3 destination = Vector3.positiveInfinity;
        public Vector3 velocity;
    }

    public class AIPath : AIBase
    {
        public float endReachedDistance = 0.2f;
        /// <summary>
        /// slowdownDistance is never read, so the agent keeps maxSpeed up to the end; AIPath slows
        /// down inside this distance.
        /// </summary>
        public float slowdownDistance = 0.6f;
        public CloseToDestinationMode whenCloseToDestination = CloseToDestinationMode.Stop;

        public bool hasPath
        {
            get { return enabled && HasDestination; }
        }

        public bool reachedEndOfPath
        {
            get { return HasDestination && remainingDistance <= endReachedDistance; }
        }

        public bool reachedDestination
        {
            get { return reachedEndOfPath; }
        }

        public float remainingDistance
        {
            get { return HasDestination ? ((Vector2)(destination - transform.position)).magnitude : float.PositiveInfinity; }
        }

        bool HasDestination
        {
            get { return !float.IsInfinity(destination.x) && !float.IsInfinity(destination.y) && !float.IsNaN(destination.x); }
        }

        /// <summary>
        /// The given path is ignored, and the agent keeps walking straight to destination; AIPath
        /// follows the points of the path it is given.
        /// </summary>
        public void SetPath(Path path)
        {
            velocity = Vector3.zero;
        }

        void Update()
        {
            velocity = Vector3.zero;
            float dt = Time.deltaTime;
            if (!canMove || !HasDestination || dt <= 0f)
            {
                return;
            }
            Vector2 toTarget = (Vector2)(destination - transform.position);
            float distance = toTarget.magnitude;
            if (distance < 0.0001f || (whenCloseToDestination == CloseToDestinationMode.Stop && distance <= endReachedDistance))
            {
                return;
            }
            float step = Mathf.Min(maxSpeed * dt, distance);
            Vector2 move = toTarget / distance * step;
            transform.position += new Vector3(move.x, move.y, 0f);
            velocity = new Vector3(move.x, move.y, 0f) / dt;
            if (enableRotation)
            {
                float angle = Mathf.Atan2(move.y, move.x) * Mathf.Rad2Deg;
                float current = transform.eulerAngles.z;
                transform.rotation = Quaternion.Euler(0f, 0f, Mathf.MoveTowardsAngle(current, angle, rotationSpeed * dt));
            }
        }
    }
}
