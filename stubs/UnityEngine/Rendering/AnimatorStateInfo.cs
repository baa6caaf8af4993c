// Stand-in for the Unity engine's AnimatorStateInfo: what an Animator reports about a layer's
// current state, matched by name through Animator.StringToHash.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_fullPath;
        internal int m_shortName;
        internal int m_tag;
        internal float m_normalizedTime;
        internal float m_length;
        internal float m_speed;
        internal float m_speedMultiplier;
        internal bool m_loop;

        public int fullPathHash { get { return m_fullPath; } internal set { m_fullPath = value; } }

        public int shortNameHash { get { return m_shortName; } internal set { m_shortName = value; } }

        public int nameHash { get { return m_fullPath; } }

        public int tagHash { get { return m_tag; } internal set { m_tag = value; } }

        public float normalizedTime { get { return m_normalizedTime; } internal set { m_normalizedTime = value; } }

        public float length { get { return m_length; } internal set { m_length = value; } }

        public float speed { get { return m_speed; } internal set { m_speed = value; } }

        public float speedMultiplier { get { return m_speedMultiplier; } internal set { m_speedMultiplier = value; } }

        public bool loop { get { return m_loop; } internal set { m_loop = value; } }

        // True for the state's full path ("Layer.State") or its short name.
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return (hash == m_fullPath || hash == m_shortName) && m_fullPath != 0;
        }
    }
}
