// Stand-in for the Post-processing Stack v2 PostProcessVolume: a component naming the profile that
// applies. `profile` hands out this volume's own copy of the shared profile.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;

        public float weight = 1f;

        public float priority;

        private PostProcessProfile m_instance;

        public PostProcessProfile profile
        {
            get
            {
                if (m_instance == null && sharedProfile != null)
                {
                    m_instance = ScriptableObject.CreateInstance<PostProcessProfile>();
                    m_instance.name = sharedProfile.name;
                    foreach (PostProcessEffectSettings s in sharedProfile.settings)
                    {
                        if (s != null) m_instance.settings.Add(Instantiate(s));
                    }
                }
                return m_instance;
            }
            set { m_instance = value; }
        }
    }
}
