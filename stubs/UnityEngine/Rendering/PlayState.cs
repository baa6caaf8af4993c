// Stand-in for the Unity engine's UnityEngine.Playables.PlayState: whether a playable is playing.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }
}
