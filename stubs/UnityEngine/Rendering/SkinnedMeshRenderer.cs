// Stand-in for the Unity engine's SkinnedMeshRenderer: keeps its mesh and bones; nothing is
// skinned.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        private Bounds? m_localBounds;

        public Mesh sharedMesh { get; set; }

        public Transform[] bones { get; set; } = new Transform[0];

        public Transform rootBone { get; set; }

        public SkinQuality quality { get; set; } = SkinQuality.Auto;

        public Bounds localBounds
        {
            get { return m_localBounds ?? (sharedMesh != null ? sharedMesh.bounds : new Bounds()); }
            set { m_localBounds = value; }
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
