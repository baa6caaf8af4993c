// Stand-in for the Unity engine's RuntimeAnimatorController: the controller asset an Animator
// runs. A host fills it as the asset would hold it: layers of states and transitions
// (AnimatorControllerGraph.cs), and a list of clips.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_clips = new AnimationClip[0];

        internal readonly List<AnimatorControllerLayer> m_layers = new List<AnimatorControllerLayer>();

        public AnimationClip[] animationClips { get { return (AnimationClip[])m_clips.Clone(); } }

        /// Adds a layer; the first is the base layer (weight 1), later ones start at weight 0.
        public AnimatorControllerLayer AddLayer(string name)
        {
            AnimatorControllerLayer layer = new AnimatorControllerLayer(name, m_layers.Count == 0 ? 1f : 0f);
            m_layers.Add(layer);
            return layer;
        }
    }
}
