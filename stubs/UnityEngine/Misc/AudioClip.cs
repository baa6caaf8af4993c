// Stand-in for the Unity engine's AudioClip: a named sound asset; no audio data is kept.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
