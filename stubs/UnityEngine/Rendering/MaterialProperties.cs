// Part of the Unity engine stand-in: the store behind Material, MaterialPropertyBlock and the
// global shader values. Values are kept by property id (see Shader.PropertyToID).
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class MaterialProperties
    {
        internal Dictionary<int, Color> m_colors = new Dictionary<int, Color>();
        internal Dictionary<int, float> m_floats = new Dictionary<int, float>();
        internal Dictionary<int, Vector4> m_vectors = new Dictionary<int, Vector4>();
        internal Dictionary<int, Matrix4x4> m_matrices = new Dictionary<int, Matrix4x4>();
        internal Dictionary<int, Texture> m_textures = new Dictionary<int, Texture>();
        internal Dictionary<int, Vector2> m_offsets = new Dictionary<int, Vector2>();
        internal Dictionary<int, Vector2> m_scales = new Dictionary<int, Vector2>();

        public MaterialProperties() { }

        public MaterialProperties(MaterialProperties source)
        {
            CopyFrom(source);
        }

        public void CopyFrom(MaterialProperties source)
        {
            m_colors = new Dictionary<int, Color>(source.m_colors);
            m_floats = new Dictionary<int, float>(source.m_floats);
            m_vectors = new Dictionary<int, Vector4>(source.m_vectors);
            m_matrices = new Dictionary<int, Matrix4x4>(source.m_matrices);
            m_textures = new Dictionary<int, Texture>(source.m_textures);
            m_offsets = new Dictionary<int, Vector2>(source.m_offsets);
            m_scales = new Dictionary<int, Vector2>(source.m_scales);
        }

        public void Clear()
        {
            m_colors.Clear();
            m_floats.Clear();
            m_vectors.Clear();
            m_matrices.Clear();
            m_textures.Clear();
            m_offsets.Clear();
            m_scales.Clear();
        }

        public bool Has(int id)
        {
            return m_colors.ContainsKey(id) || m_floats.ContainsKey(id) || m_vectors.ContainsKey(id) || m_matrices.ContainsKey(id)
                || m_textures.ContainsKey(id) || m_offsets.ContainsKey(id) || m_scales.ContainsKey(id);
        }

        // Colours and vectors share their slot in Unity, so one can be read back as the other.
        public void SetColor(int id, Color value) { m_colors[id] = value; m_vectors.Remove(id); }

        public Color GetColor(int id)
        {
            Color c;
            if (m_colors.TryGetValue(id, out c)) return c;
            Vector4 v;
            if (m_vectors.TryGetValue(id, out v)) return new Color(v.x, v.y, v.z, v.w);
            return new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(int id, Vector4 value) { m_vectors[id] = value; m_colors.Remove(id); }

        public Vector4 GetVector(int id)
        {
            Vector4 v;
            if (m_vectors.TryGetValue(id, out v)) return v;
            Color c;
            if (m_colors.TryGetValue(id, out c)) return new Vector4(c.r, c.g, c.b, c.a);
            return new Vector4(0f, 0f, 0f, 0f);
        }

        public void SetFloat(int id, float value) { m_floats[id] = value; }

        public float GetFloat(int id)
        {
            float f;
            return m_floats.TryGetValue(id, out f) ? f : 0f;
        }

        public void SetMatrix(int id, Matrix4x4 value) { m_matrices[id] = value; }

        public Matrix4x4 GetMatrix(int id)
        {
            Matrix4x4 m;
            return m_matrices.TryGetValue(id, out m) ? m : Matrix4x4.identity;
        }

        public void SetTexture(int id, Texture value) { m_textures[id] = value; }

        public Texture GetTexture(int id)
        {
            Texture t;
            return m_textures.TryGetValue(id, out t) ? t : null;
        }

        public void SetTextureOffset(int id, Vector2 value) { m_offsets[id] = value; }

        public Vector2 GetTextureOffset(int id)
        {
            Vector2 v;
            return m_offsets.TryGetValue(id, out v) ? v : new Vector2(0f, 0f);
        }

        public void SetTextureScale(int id, Vector2 value) { m_scales[id] = value; }

        public Vector2 GetTextureScale(int id)
        {
            Vector2 v;
            return m_scales.TryGetValue(id, out v) ? v : new Vector2(1f, 1f);
        }
    }
}
