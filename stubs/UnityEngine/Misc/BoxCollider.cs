// Stand-in for the Unity engine's BoxCollider: a box (center, size) in the object's local space.
namespace UnityEngine
{
    /// <summary>
    /// CastRay tests a ray in the object's local space, one axis slab at a time. It widens each
    /// half-size by inflate divided by that axis's scale. A ray starting inside the box, with tMin
    /// below zero, reports no hit. OverlapsSphere measures from the box's nearest point to the
    /// sphere centre.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, size);
        }

        internal override bool CastRay(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(origin);
            Vector3 d = toLocal.MultiplyVector(direction);
            Vector3 scale = transform.lossyScale;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            int axis = -1;
            float axisSign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float s = Mathf.Abs(scale[i]);
                float half = Mathf.Abs(size[i]) * 0.5f + (s > 0f ? inflate / s : 0f);
                float lo = center[i] - half;
                float hi = center[i] + half;
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo || o[i] > hi) return false;
                    continue;
                }
                float t1 = (lo - o[i]) / d[i];
                float t2 = (hi - o[i]) / d[i];
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                    axisSign = sign;
                }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0f) return false;
            Vector3 localNormal = Vector3.zero;
            localNormal[axis] = axisSign;
            distance = tMin;
            normal = (transform.rotation * localNormal).normalized;
            return true;
        }

        internal override bool OverlapsSphere(Vector3 position, float radius)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            Vector3 half = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)) * 0.5f;
            Vector3 lo = center - half;
            Vector3 hi = center + half;
            Vector3 closest = new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
            return (transform.TransformPoint(closest) - position).sqrMagnitude <= radius * radius;
        }
    }
}
