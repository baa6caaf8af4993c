// Stand-in for the Unity engine's RaycastHit: where a physics query met a collider.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider { get; set; }

        public Vector2 textureCoord { get; set; }

        public Transform transform { get { return collider == null ? null : collider.transform; } }

        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }
}
