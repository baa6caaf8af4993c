// Stand-in for the Unity engine's RuntimeAnimatorController: the controller asset an Animator
// runs, here only a list of clips.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_clips = new AnimationClip[0];

        public AnimationClip[] animationClips { get { return (AnimationClip[])m_clips.Clone(); } }
    }
}
