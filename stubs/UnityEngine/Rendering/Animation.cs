// Stand-in for the Unity engine's legacy Animation component: keeps its clips as AnimationStates
// and which of them are playing. No pose is applied, but play time follows Time.time, so a clip
// that plays once stops being "playing" after its length. PlayMode goes with it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> m_states = new List<AnimationState>();
        private AnimationClip m_clip;
        private float m_lastTime = -1f;

        // Setting the default clip also adds a state for it if there is none of that name.
        public AnimationClip clip
        {
            get { return m_clip; }
            set
            {
                m_clip = value;
                if (value != null && Find(value.name) == null) m_states.Add(new AnimationState(this, value, value.name));
            }
        }

        public bool playAutomatically { get; set; } = true;

        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        public Bounds localBounds { get; set; }

        public bool isPlaying
        {
            get
            {
                Advance();
                foreach (AnimationState s in m_states) if (s.Enabled) return true;
                return false;
            }
        }

        public AnimationState this[string name] { get { return Find(name); } }

        private AnimationState Find(string name)
        {
            foreach (AnimationState s in m_states) if (s.name == name) return s;
            return null;
        }

        internal void Advance()
        {
            float now = UnityEngine.Time.time;
            if (m_lastTime < 0f || now < m_lastTime)
            {
                m_lastTime = now;
                return;
            }
            float delta = now - m_lastTime;
            m_lastTime = now;
            if (delta <= 0f) return;
            foreach (AnimationState s in m_states) s.Step(delta);
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }

        public bool Play(PlayMode mode)
        {
            if (m_clip == null) return false;
            return Play(m_clip.name, mode);
        }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        // A state already playing is not rewound; the other states stop.
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = Find(animation);
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            Advance();
            foreach (AnimationState s in m_states)
            {
                if (s == state) continue;
                if (mode == PlayMode.StopAll || s.layer == state.layer)
                {
                    s.Enabled = false;
                    s.Time = 0f;
                }
            }
            state.Enabled = true;
            state.weight = 1f;
            return true;
        }

        public void CrossFade(string animation) { Play(animation, PlayMode.StopSameLayer); }

        /// <summary>
        /// The fade overloads ignore fadeLength and switch at once, whereas Unity fades this state
        /// in and the stopped ones out over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation, PlayMode.StopSameLayer); }

        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }

        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }

        /// <summary>
        /// fadeLength is ignored and the weight jumps straight to targetWeight, whereas Unity moves
        /// the weight there over fadeLength seconds.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState state = Find(animation);
            if (state == null) return;
            Advance();
            state.Enabled = true;
            state.weight = targetWeight;
        }

        public bool IsPlaying(string name)
        {
            Advance();
            AnimationState state = Find(name);
            return state != null && state.Enabled;
        }

        public void Stop()
        {
            Advance();
            foreach (AnimationState s in m_states)
            {
                s.Enabled = false;
                s.Time = 0f;
            }
        }

        public void Stop(string name)
        {
            Advance();
            AnimationState state = Find(name);
            if (state == null) return;
            state.Enabled = false;
            state.Time = 0f;
        }

        public void Rewind()
        {
            Advance();
            foreach (AnimationState s in m_states) s.Time = 0f;
        }

        public void Rewind(string name)
        {
            Advance();
            AnimationState state = Find(name);
            if (state != null) state.Time = 0f;
        }

        // Would apply the current pose; there is none to apply.
        public void Sample() { Advance(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState existing = Find(newName);
            if (existing != null) m_states.Remove(existing);
            m_states.Add(new AnimationState(this, clip, newName));
        }

        public void RemoveClip(AnimationClip clip) { m_states.RemoveAll(s => s.clip == clip); }

        public void RemoveClip(string clipName) { m_states.RemoveAll(s => s.name == clipName); }

        public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states).GetEnumerator(); }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }
}
