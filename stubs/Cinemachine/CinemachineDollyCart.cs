// Stand-in for the Cinemachine camera package's CinemachineDollyCart: keeps its path, position along
// it and speed; it does not move along the path.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineDollyCart : MonoBehaviour
    {
        public CinemachinePathBase m_Path;

        public float m_Speed;

        public float m_Position;
    }
}
