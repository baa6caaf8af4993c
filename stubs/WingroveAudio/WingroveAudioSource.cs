// Stand-in for the Wingrove audio package's WingroveAudioSource: a sound source component that keeps
// the audio clip the game gives it.
using UnityEngine;

namespace WingroveAudio
{
    public class WingroveAudioSource : MonoBehaviour
    {
        [SerializeField]
        private AudioClip m_audioClip;

        public void SetAudioClip(AudioClip clip)
        {
            m_audioClip = clip;
        }

        public AudioClip GetAudioClip()
        {
            return m_audioClip;
        }
    }
}
