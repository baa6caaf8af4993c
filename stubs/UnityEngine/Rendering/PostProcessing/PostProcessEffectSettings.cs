// Stand-in for the Post-processing Stack v2 PostProcessEffectSettings: the base of one effect's
// settings inside a profile; `active` switches the effect on or off.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
    }
}
