// Stand-in for the Cinemachine camera package's paths (CinemachinePathBase and
// CinemachineSmoothPath): plain components; they keep no path.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachinePathBase : MonoBehaviour
    {
    }

    public class CinemachineSmoothPath : CinemachinePathBase
    {
    }
}
