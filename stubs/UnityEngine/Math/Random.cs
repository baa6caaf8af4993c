// Stand-in for the Unity engine's Random: a seedable xorshift128 generator with Unity's range and shape helpers.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        private static readonly object s_lock = new object();
        private static State s_state = Seeded(Environment.TickCount ^ (int)DateTime.Now.Ticks);

        private static State Seeded(int seed)
        {
            State st = new State();
            st.s0 = (uint)seed;
            st.s1 = st.s0 * 1812433253u + 1u;
            st.s2 = st.s1 * 1812433253u + 1u;
            st.s3 = st.s2 * 1812433253u + 1u;
            return st;
        }

        public static void InitState(int seed)
        {
            lock (s_lock)
            {
                s_state = Seeded(seed);
            }
        }

        public static State state
        {
            get { lock (s_lock) { return s_state; } }
            set { lock (s_lock) { s_state = value; } }
        }

        private static uint NextUInt()
        {
            lock (s_lock)
            {
                uint t = s_state.s0 ^ (s_state.s0 << 11);
                s_state.s0 = s_state.s1;
                s_state.s1 = s_state.s2;
                s_state.s2 = s_state.s3;
                s_state.s3 = s_state.s3 ^ (s_state.s3 >> 19) ^ t ^ (t >> 8);
                return s_state.s3;
            }
        }

        // 0..1 inclusive at both ends.
        public static float value
        {
            get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
        }

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // Max is exclusive; if max < min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive > minInclusive)
            {
                uint span = (uint)(maxExclusive - minInclusive);
                return (int)(minInclusive + (long)(NextUInt() % span));
            }
            uint back = (uint)(minInclusive - maxExclusive);
            return (int)(minInclusive - (long)(NextUInt() % back));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }

        // Uniformly distributed unit quaternion from three uniform numbers.
        public static Quaternion rotationUniform
        {
            get
            {
                float u1 = value;
                float u2 = value * 2f * Mathf.PI;
                float u3 = value * 2f * Mathf.PI;
                float a = (float)Math.Sqrt(1f - u1);
                float b = (float)Math.Sqrt(u1);
                return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
            }
        }

        public static Quaternion rotation { get { return rotationUniform; } }
    }
}
