// Stand-in for the Unity engine's Mesh: keeps vertex data, sub-mesh triangle lists and bounds so
// they can be read back; bounds can be recalculated. Nothing is uploaded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector4[] m_tangents = new Vector4[0];
        private Vector2[] m_uv = new Vector2[0];
        private Color[] m_colors = new Color[0];
        private List<int[]> m_subMeshes = new List<int[]> { new int[0] };
        private Bounds m_bounds;

        // Instance id of the component that made this mesh as its own copy, or 0.
        internal int m_instanceOwner;

        public Mesh() { }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name;
            m.m_vertices = Copy(m_vertices);
            m.m_tangents = Copy(m_tangents);
            m.m_uv = Copy(m_uv);
            m.m_colors = Copy(m_colors);
            m.m_subMeshes = new List<int[]>();
            foreach (int[] sub in m_subMeshes) m.m_subMeshes.Add(Copy(sub));
            m.m_bounds = m_bounds;
            return m;
        }

        /// <summary>
        /// This is always true here. In Unity, a mesh imported without read/write access reports
        /// false, and its vertex arrays can't be read.
        /// </summary>
        public bool isReadable { get { return true; } }

        public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = Copy(value); } }

        public Vector4[] tangents { get { return (Vector4[])m_tangents.Clone(); } set { m_tangents = Copy(value); } }

        public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }

        public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = Copy(value); } }

        // All sub-meshes' triangles, one after another.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in m_subMeshes) all.AddRange(sub);
                return all.ToArray();
            }
            set
            {
                // No index is checked against the vertex count here. Unity refuses triangles that
                // point past the last vertex and logs an error.
                m_subMeshes = new List<int[]> { Copy(value) };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return m_subMeshes.Count; }
            set
            {
                while (m_subMeshes.Count < value) m_subMeshes.Add(new int[0]);
                if (value >= 0 && m_subMeshes.Count > value) m_subMeshes.RemoveRange(value, m_subMeshes.Count - value);
            }
        }

        public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

        public void SetTriangles(int[] triangles, int submesh) { SetTriangles(triangles, submesh, true); }

        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
        {
            // In this stub, a sub-mesh index past the end grows subMeshCount to fit. Unity logs an
            // out-of-bounds error for it instead, and subMeshCount has to be raised first.
            if (submesh >= m_subMeshes.Count) subMeshCount = submesh + 1;
            m_subMeshes[submesh] = Copy(triangles);
            if (calculateBounds) RecalculateBounds();
        }

        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh, true); }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            m_vertices = new Vector3[0];
            m_tangents = new Vector4[0];
            m_uv = new Vector2[0];
            m_colors = new Color[0];
            m_subMeshes = new List<int[]> { new int[0] };
            m_bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                m_bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_vertices[0], Vector3.zero);
            for (int i = 1; i < m_vertices.Length; ++i) b.Encapsulate(m_vertices[i]);
            m_bounds = b;
        }

        private static T[] Copy<T>(T[] source) { return source == null ? new T[0] : (T[])source.Clone(); }
    }
}
