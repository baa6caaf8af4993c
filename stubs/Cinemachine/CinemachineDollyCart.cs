// Stand-in for the Cinemachine camera package's CinemachineDollyCart: keeps its position along its
// path; it does not move.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineDollyCart : MonoBehaviour
    {
        public float m_Position;
    }
}
