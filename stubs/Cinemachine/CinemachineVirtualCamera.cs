// Stand-in for the Cinemachine camera package's CinemachineVirtualCamera: keeps its priority,
// targets and lens values, and finds its pipeline components (transposer, noise...) on itself or
// its children. It does not move any camera.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_LookAt;

        public Transform m_Follow;

        public LensSettings m_Lens = LensSettings.Default;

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

        /// The pipeline component of type T on this camera's object or its children, or null.
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T found = GetComponent<T>();
            if (found == null)
            {
                found = GetComponentInChildren<T>(true);
            }
            return found;
        }
    }
}
