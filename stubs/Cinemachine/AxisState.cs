// Stand-in for the Cinemachine camera package's AxisState: an axis value.
using System;

namespace Cinemachine
{
    [Serializable]
    public struct AxisState
    {
        public float Value;
    }
}
