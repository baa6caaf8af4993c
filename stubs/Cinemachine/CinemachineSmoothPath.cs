// Stand-in for the Cinemachine camera package's paths (CinemachinePathBase and
// CinemachineSmoothPath): keeps the waypoints and whether the path loops.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachinePathBase : MonoBehaviour
    {
    }

    public class CinemachineSmoothPath : CinemachinePathBase
    {
        [Serializable]
        public struct Waypoint
        {
            public Vector3 position;
            public float roll;
        }

        public bool m_Looped;

        public Waypoint[] m_Waypoints = new Waypoint[0];
    }
}
