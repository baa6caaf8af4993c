// Stand-in for the Unity engine's CapsuleCollider: a capsule (center, radius, height, direction 0=X 1=Y 2=Z)
// in the object's local space.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        public int direction { get; set; } = 1;

        internal override Bounds LocalBounds()
        {
            Vector3 size = Vector3.one * (2f * Mathf.Abs(radius));
            size[direction] = Mathf.Max(Mathf.Abs(height), 2f * Mathf.Abs(radius));
            return new Bounds(center, size);
        }

        // The capsule's core segment and radius in world space.
        private void WorldShape(out Vector3 a, out Vector3 b, out float worldRadius)
        {
            Vector3 scale = transform.lossyScale;
            float side = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (i != direction) side = Mathf.Max(side, Mathf.Abs(scale[i]));
            }
            worldRadius = Mathf.Abs(radius) * side;
            float worldHeight = Mathf.Max(Mathf.Abs(height) * Mathf.Abs(scale[direction]), 2f * worldRadius);
            Vector3 localAxis = Vector3.zero;
            localAxis[direction] = 1f;
            Vector3 axis = (transform.rotation * localAxis).normalized;
            Vector3 mid = transform.TransformPoint(center);
            float half = worldHeight * 0.5f - worldRadius;
            a = mid - axis * half;
            b = mid + axis * half;
        }

        internal override bool CastRay(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 a, b;
            float r;
            WorldShape(out a, out b, out r);
            r += inflate;
            if ((ClosestOnSegment(origin, a, b) - origin).sqrMagnitude <= r * r) return false;

            bool hit = false;
            float best = float.PositiveInfinity;
            float t;
            Vector3 n;
            if (RaySphere(origin, dir, a, r, out t, out n) && t < best) { best = t; normal = n; hit = true; }
            if (RaySphere(origin, dir, b, r, out t, out n) && t < best) { best = t; normal = n; hit = true; }

            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 0f)
            {
                Vector3 axis = ab / len;
                Vector3 m = origin - a;
                Vector3 dp = dir - axis * Vector3.Dot(dir, axis);
                Vector3 mp = m - axis * Vector3.Dot(m, axis);
                float qa = Vector3.Dot(dp, dp);
                float qb = 2f * Vector3.Dot(mp, dp);
                float qc = Vector3.Dot(mp, mp) - r * r;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    t = (-qb - Mathf.Sqrt(disc)) / (2f * qa);
                    if (t >= 0f && t < best)
                    {
                        Vector3 p = origin + dir * t;
                        float s = Vector3.Dot(p - a, axis);
                        if (s >= 0f && s <= len)
                        {
                            best = t;
                            normal = (p - (a + axis * s)).normalized;
                            hit = true;
                        }
                    }
                }
            }
            if (hit) distance = best;
            return hit;
        }

        internal override bool OverlapsSphere(Vector3 position, float r)
        {
            Vector3 a, b;
            float worldRadius;
            WorldShape(out a, out b, out worldRadius);
            float reach = worldRadius + r;
            return (ClosestOnSegment(position, a, b) - position).sqrMagnitude <= reach * reach;
        }
    }
}
