// Stand-in for the Wingrove audio package's WingroveAudioSource: a sound source component; it takes the
// audio clip the game gives it, which nothing plays.
using UnityEngine;

namespace WingroveAudio
{
    public class WingroveAudioSource : MonoBehaviour
    {
        public void SetAudioClip(AudioClip clip)
        {
        }
    }
}
