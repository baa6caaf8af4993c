// Stand-in for the Unity engine's AnimationCurve: sorted keyframes evaluated by cubic Hermite interpolation, clamped at the ends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        private List<Keyframe> m_keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return m_keys.ToArray(); }
            set
            {
                m_keys = value == null ? new List<Keyframe>() : new List<Keyframe>(value);
                m_keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return m_keys.Count; } }

        public Keyframe this[int index] { get { return m_keys[index]; } }

        // Returns the new key's index, or -1 if a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_keys.Count && m_keys[index].time < key.time) index++;
            if (index < m_keys.Count && m_keys[index].time == key.time) return -1;
            m_keys.Insert(index, key);
            return index;
        }

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        /// <summary>
        /// Outside the key range this stub always holds the first or last key's value, and it
        /// blends each span from the in and out tangents alone. Unity behaves the same under its
        /// default wrap modes, but it can also loop or ping-pong when preWrapMode or postWrapMode
        /// is set, and it honours weighted tangents; this stub supports neither.
        /// </summary>
        public float Evaluate(float time)
        {
            int count = m_keys.Count;
            if (count == 0) return 0f;
            Keyframe first = m_keys[0];
            if (count == 1 || time <= first.time) return first.value;
            Keyframe last = m_keys[count - 1];
            if (time >= last.time) return last.value;

            int i = 0;
            while (i < count - 2 && time >= m_keys[i + 1].time) i++;
            Keyframe k0 = m_keys[i];
            Keyframe k1 = m_keys[i + 1];

            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, slope),
                new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_keys.Count != other.m_keys.Count) return false;
            for (int i = 0; i < m_keys.Count; i++)
            {
                Keyframe a = m_keys[i];
                Keyframe b = other.m_keys[i];
                if (a.time != b.time || a.value != b.value || a.inTangent != b.inTangent || a.outTangent != b.outTangent) return false;
            }
            return true;
        }

        public override bool Equals(object o) { return Equals(o as AnimationCurve); }

        public override int GetHashCode() { return m_keys.Count; }
    }
}
