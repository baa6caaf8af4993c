// Stand-in for the Cinemachine camera package's CinemachineBasicMultiChannelPerlin: camera noise
// settings (the amplitude gain) that are kept but not applied.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
    }
}
