// Stand-in for the Unity engine's GradientMode: whether a Gradient blends between keys or steps.
namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }
}
