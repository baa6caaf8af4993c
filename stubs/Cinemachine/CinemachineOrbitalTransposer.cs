// Stand-in for the Cinemachine camera package's CinemachineOrbitalTransposer: keeps its orbit axis
// value and follow offset; it does not move the camera.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineOrbitalTransposer : CinemachineComponentBase
    {
        public AxisState m_XAxis;

        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);
    }
}
