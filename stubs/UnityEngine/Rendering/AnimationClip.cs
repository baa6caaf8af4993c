// Stand-in for the Unity engine's AnimationClip: an animation asset. It keeps the curves given to
// SetCurve only to know its length (the time of the last key); sampling poses nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        private Dictionary<string, AnimationCurve> m_curves = new Dictionary<string, AnimationCurve>();
        private float m_length;

        public float length { get { return m_length; } }

        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        public bool legacy { get; set; }

        public bool empty { get { return m_curves.Count == 0; } }

        public Bounds localBounds { get; set; }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string key = relativePath + "|" + (type == null ? "" : type.FullName) + "|" + propertyName;
            if (curve == null) m_curves.Remove(key);
            else m_curves[key] = curve;
            m_length = 0f;
            foreach (AnimationCurve c in m_curves.Values)
            {
                Keyframe[] keys = c.keys;
                if (keys.Length > 0) m_length = Math.Max(m_length, keys[keys.Length - 1].time);
            }
        }

        public void SampleAnimation(GameObject go, float time) { }
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }
}
