// Stand-in for the Unity engine's SphereCollider: a sphere (center, radius) in the object's local space,
// scaled by the largest axis of the object's scale.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        private float WorldRadius { get { return Mathf.Abs(radius) * MaxAbs(transform.lossyScale); } }

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, Vector3.one * (2f * Mathf.Abs(radius)));
        }

        internal override bool CastRay(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            return RaySphere(origin, direction, transform.TransformPoint(center), WorldRadius + inflate, out distance, out normal);
        }

        internal override bool OverlapsSphere(Vector3 position, float r)
        {
            float reach = WorldRadius + r;
            return (transform.TransformPoint(center) - position).sqrMagnitude <= reach * reach;
        }
    }
}
