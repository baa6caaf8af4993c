// Stand-in for the Unity engine's Shader: a named asset, plus the table that turns property names
// into stable integer ids and the global shader values. Nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        private static readonly MaterialProperties s_globals = new MaterialProperties();

        internal Shader() { }

        // Ids start at 1 and are handed out in first-use order; the same name always gives the same id.
        public static int PropertyToID(string name)
        {
            if (name == null) name = "";
            int id;
            if (!s_ids.TryGetValue(name, out id))
            {
                // Here an id depends only on the order names are first asked for, whereas Unity's
                // id for a name can differ between runs.
                id = s_ids.Count + 1;
                s_ids[name] = id;
            }
            return id;
        }

        // Any name is "found": the same Shader object is returned for the same name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader shader;
            // Unity's Shader.Find returns null for a name that matches no shader in the build, but
            // this stub makes a new Shader for any name and also replaces one that has been
            // destroyed.
            if (!s_shaders.TryGetValue(name, out shader) || !shader)
            {
                shader = new Shader();
                shader.name = name;
                s_shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalColor(string name, Color value) { s_globals.SetColor(PropertyToID(name), value); }
        public static void SetGlobalColor(int nameID, Color value) { s_globals.SetColor(nameID, value); }
        public static Color GetGlobalColor(string name) { return s_globals.GetColor(PropertyToID(name)); }
        public static Color GetGlobalColor(int nameID) { return s_globals.GetColor(nameID); }

        public static void SetGlobalFloat(string name, float value) { s_globals.SetFloat(PropertyToID(name), value); }
        public static void SetGlobalFloat(int nameID, float value) { s_globals.SetFloat(nameID, value); }
        public static float GetGlobalFloat(string name) { return s_globals.GetFloat(PropertyToID(name)); }
        public static float GetGlobalFloat(int nameID) { return s_globals.GetFloat(nameID); }

        public static void SetGlobalInt(string name, int value) { s_globals.SetFloat(PropertyToID(name), value); }
        public static void SetGlobalInt(int nameID, int value) { s_globals.SetFloat(nameID, value); }
        public static int GetGlobalInt(string name) { return (int)s_globals.GetFloat(PropertyToID(name)); }
        public static int GetGlobalInt(int nameID) { return (int)s_globals.GetFloat(nameID); }

        public static void SetGlobalVector(string name, Vector4 value) { s_globals.SetVector(PropertyToID(name), value); }
        public static void SetGlobalVector(int nameID, Vector4 value) { s_globals.SetVector(nameID, value); }
        public static Vector4 GetGlobalVector(string name) { return s_globals.GetVector(PropertyToID(name)); }
        public static Vector4 GetGlobalVector(int nameID) { return s_globals.GetVector(nameID); }

        public static void SetGlobalMatrix(string name, Matrix4x4 value) { s_globals.SetMatrix(PropertyToID(name), value); }
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) { s_globals.SetMatrix(nameID, value); }
        public static Matrix4x4 GetGlobalMatrix(string name) { return s_globals.GetMatrix(PropertyToID(name)); }
        public static Matrix4x4 GetGlobalMatrix(int nameID) { return s_globals.GetMatrix(nameID); }

        public static void SetGlobalTexture(string name, Texture value) { s_globals.SetTexture(PropertyToID(name), value); }
        public static void SetGlobalTexture(int nameID, Texture value) { s_globals.SetTexture(nameID, value); }
        public static Texture GetGlobalTexture(string name) { return s_globals.GetTexture(PropertyToID(name)); }
        public static Texture GetGlobalTexture(int nameID) { return s_globals.GetTexture(nameID); }

        private static readonly HashSet<string> s_keywords = new HashSet<string>();

        public static void EnableKeyword(string keyword) { s_keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return s_keywords.Contains(keyword); }
    }
}
