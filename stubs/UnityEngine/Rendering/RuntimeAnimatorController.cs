// Stand-in for the Unity engine's RuntimeAnimatorController: the controller asset an Animator
// runs. A host fills it as the asset would hold it: layers of states and transitions
// (AnimatorControllerGraph.cs).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimatorControllerLayer> m_layers = new List<AnimatorControllerLayer>();

        /// Adds a layer; the first is the base layer (weight 1), later ones start at weight 0.
        public AnimatorControllerLayer AddLayer(string name)
        {
            AnimatorControllerLayer layer = new AnimatorControllerLayer(name);
            m_layers.Add(layer);
            return layer;
        }
    }
}
