// Stand-in for the Unity engine's Gradient: colour and alpha keys blended (or stepped) over time 0..1.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] m_colorKeys;
        private GradientAlphaKey[] m_alphaKeys;

        public Gradient()
        {
            m_colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
            m_alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        }

        public GradientMode mode { get; set; }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_colorKeys.Clone(); }
            set { m_colorKeys = SortColors(value); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_alphaKeys.Clone(); }
            set { m_alphaKeys = SortAlphas(value); }
        }

        private static GradientColorKey[] SortColors(GradientColorKey[] keys)
        {
            GradientColorKey[] copy = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
            Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
            return copy;
        }

        private static GradientAlphaKey[] SortAlphas(GradientAlphaKey[] keys)
        {
            GradientAlphaKey[] copy = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
            Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
            return copy;
        }

        public Color Evaluate(float time)
        {
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        private Color EvaluateColor(float time)
        {
            GradientColorKey[] keys = m_colorKeys;
            if (keys.Length == 0) return Color.white;
            if (time <= keys[0].time) return keys[0].color;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    if (mode == GradientMode.Fixed) return keys[i].color;
                    float span = keys[i].time - keys[i - 1].time;
                    float t = span > 0f ? (time - keys[i - 1].time) / span : 1f;
                    return Color.LerpUnclamped(keys[i - 1].color, keys[i].color, t);
                }
            }
            return keys[keys.Length - 1].color;
        }

        private float EvaluateAlpha(float time)
        {
            GradientAlphaKey[] keys = m_alphaKeys;
            if (keys.Length == 0) return 1f;
            if (time <= keys[0].time) return keys[0].alpha;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    if (mode == GradientMode.Fixed) return keys[i].alpha;
                    float span = keys[i].time - keys[i - 1].time;
                    float t = span > 0f ? (time - keys[i - 1].time) / span : 1f;
                    return keys[i - 1].alpha + (keys[i].alpha - keys[i - 1].alpha) * t;
                }
            }
            return keys[keys.Length - 1].alpha;
        }

        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (mode != other.mode || m_colorKeys.Length != other.m_colorKeys.Length || m_alphaKeys.Length != other.m_alphaKeys.Length) return false;
            for (int i = 0; i < m_colorKeys.Length; i++)
            {
                if (!m_colorKeys[i].color.Equals(other.m_colorKeys[i].color) || m_colorKeys[i].time != other.m_colorKeys[i].time) return false;
            }
            for (int i = 0; i < m_alphaKeys.Length; i++)
            {
                if (m_alphaKeys[i].alpha != other.m_alphaKeys[i].alpha || m_alphaKeys[i].time != other.m_alphaKeys[i].time) return false;
            }
            return true;
        }

        public override bool Equals(object o) { return Equals(o as Gradient); }

        public override int GetHashCode() { return m_colorKeys.Length * 31 + m_alphaKeys.Length; }
    }
}
