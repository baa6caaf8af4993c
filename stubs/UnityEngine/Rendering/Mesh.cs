// Stand-in for the Unity engine's Mesh: keeps vertex data, sub-mesh triangle lists and bounds so
// they can be read back; bounds and normals can be recalculated. Nothing is uploaded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector3[] m_normals = new Vector3[0];
        private Vector4[] m_tangents = new Vector4[0];
        private Vector2[] m_uv = new Vector2[0];
        private Vector2[] m_uv2 = new Vector2[0];
        private Vector2[] m_uv3 = new Vector2[0];
        private Vector2[] m_uv4 = new Vector2[0];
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
            m.m_normals = Copy(m_normals);
            m.m_tangents = Copy(m_tangents);
            m.m_uv = Copy(m_uv);
            m.m_uv2 = Copy(m_uv2);
            m.m_uv3 = Copy(m_uv3);
            m.m_uv4 = Copy(m_uv4);
            m.m_colors = Copy(m_colors);
            m.m_subMeshes = new List<int[]>();
            foreach (int[] sub in m_subMeshes) m.m_subMeshes.Add(Copy(sub));
            m.m_bounds = m_bounds;
            return m;
        }

        public bool isReadable { get { return true; } }

        public int vertexCount { get { return m_vertices.Length; } }

        public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = Copy(value); } }

        public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = Copy(value); } }

        public Vector4[] tangents { get { return (Vector4[])m_tangents.Clone(); } set { m_tangents = Copy(value); } }

        public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }

        public Vector2[] uv2 { get { return (Vector2[])m_uv2.Clone(); } set { m_uv2 = Copy(value); } }

        public Vector2[] uv3 { get { return (Vector2[])m_uv3.Clone(); } set { m_uv3 = Copy(value); } }

        public Vector2[] uv4 { get { return (Vector2[])m_uv4.Clone(); } set { m_uv4 = Copy(value); } }

        public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = Copy(value); } }

        public Color32[] colors32
        {
            get
            {
                Color32[] result = new Color32[m_colors.Length];
                for (int i = 0; i < m_colors.Length; ++i) result[i] = m_colors[i];
                return result;
            }
            set
            {
                Color32[] source = value ?? new Color32[0];
                m_colors = new Color[source.Length];
                for (int i = 0; i < source.Length; ++i) m_colors[i] = source[i];
            }
        }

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

        public int[] GetTriangles(int submesh) { return (int[])m_subMeshes[submesh].Clone(); }

        public int[] GetIndices(int submesh) { return GetTriangles(submesh); }

        public void SetTriangles(int[] triangles, int submesh) { SetTriangles(triangles, submesh, true); }

        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
        {
            if (submesh >= m_subMeshes.Count) subMeshCount = submesh + 1;
            m_subMeshes[submesh] = Copy(triangles);
            if (calculateBounds) RecalculateBounds();
        }

        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh, true); }

        public void SetVertices(List<Vector3> inVertices) { m_vertices = inVertices.ToArray(); }

        public void SetNormals(List<Vector3> inNormals) { m_normals = inNormals.ToArray(); }

        public void SetColors(List<Color> inColors) { m_colors = inColors.ToArray(); }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            Vector2[] a = uvs.ToArray();
            switch (channel)
            {
                case 0: m_uv = a; break;
                case 1: m_uv2 = a; break;
                case 2: m_uv3 = a; break;
                default: m_uv4 = a; break;
            }
        }

        public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_vertices); }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            m_vertices = new Vector3[0];
            m_normals = new Vector3[0];
            m_tangents = new Vector4[0];
            m_uv = new Vector2[0];
            m_uv2 = new Vector2[0];
            m_uv3 = new Vector2[0];
            m_uv4 = new Vector2[0];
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

        // Each vertex gets the normalised sum of the (area-weighted) normals of its triangles.
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[m_vertices.Length];
            foreach (int[] sub in m_subMeshes)
            {
                for (int i = 0; i + 2 < sub.Length; i += 3)
                {
                    int a = sub[i], b = sub[i + 1], c = sub[i + 2];
                    if (a >= sums.Length || b >= sums.Length || c >= sums.Length) continue;
                    Vector3 n = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                    sums[a] += n;
                    sums[b] += n;
                    sums[c] += n;
                }
            }
            for (int i = 0; i < sums.Length; ++i) sums[i] = sums[i].normalized;
            m_normals = sums;
        }

        public void RecalculateTangents() { }

        public void MarkDynamic() { }

        public void UploadMeshData(bool markNoLongerReadable) { }

        public void Optimize() { }

        private static T[] Copy<T>(T[] source) { return source == null ? new T[0] : (T[])source.Clone(); }
    }
}
