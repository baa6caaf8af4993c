// Stand-in for the Unity engine's MaterialPropertyBlock: per-renderer property overrides, kept by
// property id so they can be read back.
namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal MaterialProperties m_properties = new MaterialProperties();

        public void Clear() { m_properties.Clear(); }

        public void SetColor(string name, Color value) { m_properties.SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_properties.SetColor(nameID, value); }
        public Color GetColor(string name) { return m_properties.GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return m_properties.GetColor(nameID); }

        public void SetFloat(string name, float value) { m_properties.SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_properties.SetFloat(nameID, value); }
        public float GetFloat(string name) { return m_properties.GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return m_properties.GetFloat(nameID); }

        public void SetInt(string name, int value) { m_properties.SetFloat(Shader.PropertyToID(name), value); }
        public void SetInt(int nameID, int value) { m_properties.SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)m_properties.GetFloat(Shader.PropertyToID(name)); }
        public int GetInt(int nameID) { return (int)m_properties.GetFloat(nameID); }

        public void SetVector(string name, Vector4 value) { m_properties.SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { m_properties.SetVector(nameID, value); }
        public Vector4 GetVector(string name) { return m_properties.GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return m_properties.GetVector(nameID); }

        public void SetMatrix(string name, Matrix4x4 value) { m_properties.SetMatrix(Shader.PropertyToID(name), value); }
        public void SetMatrix(int nameID, Matrix4x4 value) { m_properties.SetMatrix(nameID, value); }
        public Matrix4x4 GetMatrix(string name) { return m_properties.GetMatrix(Shader.PropertyToID(name)); }
        public Matrix4x4 GetMatrix(int nameID) { return m_properties.GetMatrix(nameID); }

        public void SetTexture(string name, Texture value) { m_properties.SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { m_properties.SetTexture(nameID, value); }
        public Texture GetTexture(string name) { return m_properties.GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return m_properties.GetTexture(nameID); }
    }
}
