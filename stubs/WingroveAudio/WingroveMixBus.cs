// Stand-in for the Wingrove audio package's WingroveMixBus: a mixer bus component that keeps the
// volume the game sets on it.
using UnityEngine;

namespace WingroveAudio
{
    public class WingroveMixBus : MonoBehaviour
    {
        [SerializeField]
        private float m_volumeMult = 1.0f;

        public float Volume
        {
            get { return m_volumeMult; }
            set { m_volumeMult = value; }
        }
    }
}
