// Stand-in for the Unity engine's TextAsset: a text file's contents as a string or UTF-8 bytes.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_text = text ?? "";
        }

        public string text { get { return m_text; } }

        public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_text); } }

        public override string ToString() { return m_text; }
    }
}
