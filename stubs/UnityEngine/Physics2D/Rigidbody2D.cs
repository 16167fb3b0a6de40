// Stand-in for UnityEngine.Rigidbody2D and its enums (Unity engine): moved by velocity in Physics2D.Simulate.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public RigidbodyType2D bodyType;
        public RigidbodyConstraints2D constraints;
        public bool simulated = true;
        public float mass = 1f;
        public bool useAutoMass;
        public float drag;
        public float angularDrag = 0.05f;
        public float gravityScale = 1f;
        internal Vector2 force;
        internal bool hasMoveTarget;
        internal Vector2 moveTarget;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        }

        public Vector2 position
        {
            get { return (Vector2)transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void MovePosition(Vector2 target)
        {
            hasMoveTarget = true;
            moveTarget = target;
        }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / Mathf.Max(mass, 0.0001f);
            else force += f;
        }

        // One fixed step of motion (called by Physics2D.Simulate).
        internal void Step(float step)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static || !gameObject.activeInHierarchy) return;
            // No gravity is applied and gravityScale and angularDrag are never read, so a dynamic
            // body falls only through forces added to it and spins at a constant rate; Unity pulls
            // it by Physics2D.gravity times gravityScale and slows its spin by angularDrag.
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += force / Mathf.Max(mass, 0.0001f) * step;
                velocity *= 1f / (1f + drag * step);
            }
            force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity.y = 0f;
            Vector2 p = position;
            Vector2 next = hasMoveTarget ? moveTarget : p + velocity * step;
            hasMoveTarget = false;
            if (next != p) position = next;
            if (angularVelocity != 0f && !freezeRotation) transform.Rotate(0f, 0f, angularVelocity * step);
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
        public Collider2D collider;
        public Collider2D otherCollider;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Collider2D otherCollider;
        public Rigidbody2D rigidbody;
        public Rigidbody2D otherRigidbody;
        public Vector2 relativeVelocity;
        public ContactPoint2D[] contacts = new ContactPoint2D[0];

        public GameObject gameObject
        {
            get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public ContactPoint2D GetContact(int index)
        {
            return contacts[index];
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }

        public Rigidbody2D rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }
}
