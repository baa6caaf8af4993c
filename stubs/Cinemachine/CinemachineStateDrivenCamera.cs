// Stand-in for the Cinemachine camera package's CinemachineStateDrivenCamera: a camera that holds
// child virtual cameras; its live child is the highest-priority enabled child (animation states are
// not followed) and it never blends.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineStateDrivenCamera : CinemachineVirtualCameraBase
    {
        public Transform m_LookAt;

        public Transform m_Follow;

        public override Transform LookAt
        {
            get { return m_LookAt; }
            set { m_LookAt = value; }
        }

        public override Transform Follow
        {
            get { return m_Follow; }
            set { m_Follow = value; }
        }

        /// The virtual cameras directly under this one.
        public CinemachineVirtualCameraBase[] ChildCameras
        {
            get
            {
                List<CinemachineVirtualCameraBase> result = new List<CinemachineVirtualCameraBase>();
                foreach (CinemachineVirtualCameraBase cam in GetComponentsInChildren<CinemachineVirtualCameraBase>(true))
                {
                    if (cam != this && cam.transform.parent == transform)
                    {
                        result.Add(cam);
                    }
                }
                return result.ToArray();
            }
        }

        public ICinemachineCamera LiveChild
        {
            get { return PickHighestPriority(ChildCameras); }
        }

        public bool IsBlending
        {
            get { return false; }
        }
    }
}
