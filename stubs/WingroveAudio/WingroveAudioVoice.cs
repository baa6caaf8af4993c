// Stand-in for the Wingrove audio package's WingroveAudioVoice: a component that gives its game
// object a voice target for positional events and per-voice parameters.
using UnityEngine;

namespace WingroveAudio
{
    public class WingroveAudioVoice : MonoBehaviour
    {
        private WingroveAudioVoiceTarget m_target;

        public WingroveAudioVoiceTarget GetAudioVoiceTarget()
        {
            if (m_target == null)
            {
                m_target = new WingroveAudioVoiceTarget(gameObject);
            }
            return m_target;
        }
    }
}
