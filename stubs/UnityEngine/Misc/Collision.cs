// Stand-in for the Unity engine's Collision and ContactPoint: what OnCollisionEnter receives.
// Nothing here simulates contacts; a host or test may build one and call the handler itself.
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; set; }

        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

        public Vector3 relativeVelocity { get; set; }

        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }

        public Transform transform { get { return collider == null ? null : collider.transform; } }

        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }
    }
}
