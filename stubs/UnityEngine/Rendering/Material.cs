// Stand-in for the Unity engine's Material: keeps the colours, numbers, vectors and textures set on
// it by property name or id (Shader.PropertyToID), so they can be read back. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int s_colorId = Shader.PropertyToID("_Color");
        private static readonly int s_mainTexId = Shader.PropertyToID("_MainTex");

        private MaterialProperties m_properties = new MaterialProperties();
        private List<string> m_keywords = new List<string>();
        private Shader m_shader;

        // Instance id of the renderer that made this material as its own copy, or 0.
        internal int m_instanceOwner;

        private Material() { }

        public Material(Shader shader)
        {
            m_shader = shader;
            if (shader != null) name = shader.name;
        }

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            m_shader = source.m_shader;
            m_properties = new MaterialProperties(source.m_properties);
            m_keywords = new List<string>(source.m_keywords);
            enableInstancing = source.enableInstancing;
        }

        public Shader shader { get { return m_shader; } set { m_shader = value; } }

        public bool enableInstancing { get; set; }

        public Color color { get { return GetColor(s_colorId); } set { SetColor(s_colorId, value); } }

        public Texture mainTexture { get { return GetTexture(s_mainTexId); } set { SetTexture(s_mainTexId, value); } }

        public Vector2 mainTextureScale { get { return GetTextureScale(s_mainTexId); } set { SetTextureScale(s_mainTexId, value); } }

        // Without a compiled shader the known properties are the ones that were set.
        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return m_properties.Has(nameID); }

        public void SetColor(string name, Color value) { m_properties.SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_properties.SetColor(nameID, value); }
        public Color GetColor(string name) { return m_properties.GetColor(Shader.PropertyToID(name)); }
        /// <summary>
        /// A colour that was never set reads as (0,0,0,0) here, or as the vector stored under that
        /// id. Unity returns the shader's default value for a property the shader declares.
        /// </summary>
        public Color GetColor(int nameID) { return m_properties.GetColor(nameID); }

        public void SetFloat(string name, float value) { m_properties.SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_properties.SetFloat(nameID, value); }
        public float GetFloat(string name) { return m_properties.GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return m_properties.GetFloat(nameID); }

        // Integers are stored as floats, as in Unity.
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

        public void SetTextureOffset(string name, Vector2 value) { m_properties.SetTextureOffset(Shader.PropertyToID(name), value); }
        public void SetTextureOffset(int nameID, Vector2 value) { m_properties.SetTextureOffset(nameID, value); }
        public Vector2 GetTextureOffset(string name) { return m_properties.GetTextureOffset(Shader.PropertyToID(name)); }
        public Vector2 GetTextureOffset(int nameID) { return m_properties.GetTextureOffset(nameID); }

        public void SetTextureScale(string name, Vector2 value) { m_properties.SetTextureScale(Shader.PropertyToID(name), value); }
        public void SetTextureScale(int nameID, Vector2 value) { m_properties.SetTextureScale(nameID, value); }
        public Vector2 GetTextureScale(string name) { return m_properties.GetTextureScale(Shader.PropertyToID(name)); }
        public Vector2 GetTextureScale(int nameID) { return m_properties.GetTextureScale(nameID); }

        public void EnableKeyword(string keyword) { if (!m_keywords.Contains(keyword)) m_keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_keywords.Contains(keyword); }
    }
}
