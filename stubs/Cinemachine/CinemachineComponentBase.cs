// Stand-in for the Cinemachine camera package's CinemachineComponentBase: the base of a virtual
// camera's pipeline parts (body, aim, noise), which only keep their settings here.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineComponentBase : MonoBehaviour
    {
        /// The virtual camera this part belongs to (on the same object or a parent).
        public CinemachineVirtualCameraBase VirtualCamera
        {
            get { return GetComponentInParent<CinemachineVirtualCameraBase>(); }
        }
    }
}
