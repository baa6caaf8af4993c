// Stand-in for the Unity engine's MeshFilter: holds the mesh a MeshRenderer would draw. `mesh`
// hands out this filter's own copy of the shared mesh, made on first use.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh m_mesh;

        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }

        public Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                {
                    m_mesh = new Mesh();
                    m_mesh.m_instanceOwner = GetInstanceID();
                }
                else if (m_mesh.m_instanceOwner != GetInstanceID())
                {
                    Mesh copy = m_mesh.Copy();
                    copy.name = m_mesh.name + " Instance";
                    copy.m_instanceOwner = GetInstanceID();
                    m_mesh = copy;
                }
                return m_mesh;
            }
            set { m_mesh = value; }
        }
    }
}
