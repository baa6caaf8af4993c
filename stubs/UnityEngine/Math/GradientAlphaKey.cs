// Stand-in for the Unity engine's GradientAlphaKey: an alpha value at a time (0..1) in a Gradient.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
