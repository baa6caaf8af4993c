// Stand-in for the Unity engine's Collider: the base of the shapes that the simple physics queries in
// Physics test against. Every collider made is remembered so Physics can find it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private static readonly List<Collider> s_all = new List<Collider>();

        private bool m_enabled = true;

        public Collider()
        {
            s_all.Add(this);
        }

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody>(); }
        }

        // World-space box around the collider.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                Vector3 e = local.extents;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        // Local-space box used for bounds; shapes override it.
        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        // Ray against the shape grown by inflate (for sphere casts). direction is unit length.
        // A ray that starts inside the shape does not hit it, as in Unity.
        internal virtual bool CastRay(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        internal virtual bool OverlapsSphere(Vector3 position, float radius)
        {
            return false;
        }

        // Live, enabled colliders on active scene objects (not prefab assets) whose layer is in layerMask.
        internal static List<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
        {
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide
                || (triggers == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers);
            s_all.RemoveAll(c => c == null);
            List<Collider> result = new List<Collider>();
            foreach (Collider c in s_all)
            {
                if (!c.m_enabled || c.gameObject == null || c.gameObject.IsPrefabAsset || !c.gameObject.activeInHierarchy) continue;
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.isTrigger && !hitTriggers) continue;
                result.Add(c);
            }
            return result;
        }

        internal static float MaxAbs(Vector3 v)
        {
            return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
        }

        internal static bool RaySphere(Vector3 origin, Vector3 direction, Vector3 centre, float radius, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 m = origin - centre;
            float c = Vector3.Dot(m, m) - radius * radius;
            if (c <= 0f) return false;
            float b = Vector3.Dot(m, direction);
            if (b > 0f) return false;
            float disc = b * b - c;
            if (disc < 0f) return false;
            distance = -b - Mathf.Sqrt(disc);
            normal = (origin + direction * distance - centre).normalized;
            return true;
        }

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 <= 0f) return a;
            float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
            return a + ab * t;
        }
    }
}
