// Stand-in for the Unity engine's SkinnedMeshRenderer: keeps its mesh, bones and blend-shape
// weights; nothing is skinned.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        private Dictionary<int, float> m_blendShapeWeights = new Dictionary<int, float>();
        private Bounds? m_localBounds;

        public Mesh sharedMesh { get; set; }

        public Transform[] bones { get; set; } = new Transform[0];

        public Transform rootBone { get; set; }

        public bool updateWhenOffscreen { get; set; }

        public SkinQuality quality { get; set; } = SkinQuality.Auto;

        public Bounds localBounds
        {
            get { return m_localBounds ?? (sharedMesh != null ? sharedMesh.bounds : new Bounds()); }
            set { m_localBounds = value; }
        }

        public float GetBlendShapeWeight(int index)
        {
            float w;
            return m_blendShapeWeights.TryGetValue(index, out w) ? w : 0f;
        }

        public void SetBlendShapeWeight(int index, float value) { m_blendShapeWeights[index] = value; }

        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null || sharedMesh == null) return;
            mesh.Clear();
            mesh.vertices = sharedMesh.vertices;
            mesh.normals = sharedMesh.normals;
            mesh.uv = sharedMesh.uv;
            mesh.colors = sharedMesh.colors;
            mesh.triangles = sharedMesh.triangles;
        }

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            if (m_localBounds.HasValue || sharedMesh != null)
            {
                local = localBounds;
                return true;
            }
            local = new Bounds();
            return false;
        }
    }

    public enum SkinQuality
    {
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4
    }
}
