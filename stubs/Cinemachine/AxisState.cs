// Stand-in for the Cinemachine camera package's AxisState: an input-driven axis value with its range.
using System;

namespace Cinemachine
{
    [Serializable]
    public struct AxisState
    {
        public float Value;
        public float m_MinValue;
        public float m_MaxValue;
        public bool m_Wrap;
        public string m_InputAxisName;
    }
}
