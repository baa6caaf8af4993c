// Stand-in for the Cinemachine camera package's CinemachineCore: holds the global input-axis hook
// that camera axes read through (by default every axis reads 0).
namespace Cinemachine
{
    public static class CinemachineCore
    {
        public delegate float AxisInputDelegate(string axisName);

        public static AxisInputDelegate GetInputAxis = NoInput;

        private static float NoInput(string axisName)
        {
            return 0f;
        }
    }
}
