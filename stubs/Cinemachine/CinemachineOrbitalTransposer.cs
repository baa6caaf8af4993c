// Stand-in for the Cinemachine camera package's CinemachineOrbitalTransposer: keeps its orbit axis
// value; it does not move the camera.
namespace Cinemachine
{
    public class CinemachineOrbitalTransposer : CinemachineComponentBase
    {
        public AxisState m_XAxis;
    }
}
