// Stand-in for the Wingrove audio package's WingroveGroupInformation: a component that says whether
// anything in its group of sounds is playing. Nothing plays here, so it reports m_anyPlaying, which
// stays false unless a host sets it.
using UnityEngine;

namespace WingroveAudio
{
    public class WingroveGroupInformation : MonoBehaviour
    {
        public bool m_anyPlaying;

        public bool IsAnyPlaying()
        {
            return m_anyPlaying;
        }
    }
}
