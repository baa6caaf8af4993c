// Stand-in for the Unity engine's Renderer: the base of everything that would draw. Keeps its
// materials and settings; `material` hands out this renderer's own copy of the shared material,
// made on first use, while `sharedMaterial` is the asset itself. Nothing is drawn.

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_materials = new Material[0];

        public bool enabled { get; set; } = true;

        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public bool receiveShadows { get; set; } = true;

        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;

        public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }

        public Matrix4x4 worldToLocalMatrix { get { return transform.worldToLocalMatrix; } }

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set
            {
                if (m_materials.Length == 0) m_materials = new Material[1];
                m_materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                if (m_materials.Length == 0) return null;
                m_materials[0] = OwnCopy(m_materials[0]);
                return m_materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; ++i) m_materials[i] = OwnCopy(m_materials[i]);
                return (Material[])m_materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        // Copies a material the first time this renderer hands it out; a copy it made is kept.
        private Material OwnCopy(Material m)
        {
            if (m == null) return null;
            if (m.m_instanceOwner == GetInstanceID()) return m;
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            copy.m_instanceOwner = GetInstanceID();
            return copy;
        }

        // The block is not kept: nothing reads it back.
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }

        // World-space box around what the renderer covers; a renderer with no shape is a point at
        // its position.
        public Bounds bounds { get { return ComputeBounds(); } }

        internal virtual Bounds ComputeBounds()
        {
            Bounds local;
            if (!TryGetLocalBounds(out local)) return new Bounds(transform.position, Vector3.zero);
            return TransformBounds(local, transform.localToWorldMatrix);
        }

        internal virtual bool TryGetLocalBounds(out Bounds local)
        {
            local = new Bounds();
            return false;
        }

        internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 min = local.min, max = local.max;
            Bounds result = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; ++i)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                result.Encapsulate(m.MultiplyPoint3x4(corner));
            }
            return result;
        }
    }

    public enum MotionVectorGenerationMode
    {
        Camera = 0,
        Object = 1,
        ForceNoMotion = 2
    }
}
