// Stand-in for the Unity engine's AnimationState: one clip's playback inside an Animation
// component (time, speed, weight, whether it is enabled).
namespace UnityEngine
{
    public sealed class AnimationState
    {
        private readonly Animation m_owner;
        private float m_time;
        private bool m_enabled;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public AnimationClip clip { get; private set; }

        public string name { get; set; }

        public float length { get { return clip != null ? clip.length : 0f; } }

        public float speed { get; set; } = 1f;

        public float weight { get; set; }

        public int layer { get; set; }

        public WrapMode wrapMode { get; set; }

        public bool enabled
        {
            get { m_owner.Advance(); return m_enabled; }
            set { m_owner.Advance(); m_enabled = value; }
        }

        public float time
        {
            get { m_owner.Advance(); return m_time; }
            set { m_owner.Advance(); m_time = value; }
        }

        public float normalizedTime
        {
            get { float l = length; return l > 0f ? time / l : 0f; }
            set { time = value * length; }
        }

        internal bool Enabled { get { return m_enabled; } set { m_enabled = value; } }

        internal float Time { get { return m_time; } set { m_time = value; } }

        // Moves time on; a clip that plays once stops (and rewinds) when it reaches its end.
        internal void Step(float delta)
        {
            if (!m_enabled || delta <= 0f || speed == 0f) return;
            m_time += delta * speed;
            WrapMode mode = wrapMode == WrapMode.Default && m_owner != null ? m_owner.wrapMode : wrapMode;
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return;
            if (speed > 0f ? m_time >= length : m_time <= 0f)
            {
                m_enabled = false;
                m_time = 0f;
            }
        }
    }
}
