// Stand-in for the Cinemachine camera package's CinemachineBrain: picks the live virtual camera (the
// enabled top-level one with the highest priority) and raises its camera-activated event when that
// changes. It does not move or blend the Unity camera.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        /// Raised with (newly live camera, previously live camera).
        public class VcamActivatedEvent
        {
            private readonly List<Action<ICinemachineCamera, ICinemachineCamera>> m_listeners = new List<Action<ICinemachineCamera, ICinemachineCamera>>();

            public void AddListener(Action<ICinemachineCamera, ICinemachineCamera> listener)
            {
                m_listeners.Add(listener);
            }

            public void RemoveListener(Action<ICinemachineCamera, ICinemachineCamera> listener)
            {
                m_listeners.Remove(listener);
            }

            public void RemoveAllListeners()
            {
                m_listeners.Clear();
            }

            public void Invoke(ICinemachineCamera incoming, ICinemachineCamera outgoing)
            {
                foreach (Action<ICinemachineCamera, ICinemachineCamera> listener in m_listeners.ToArray())
                {
                    listener(incoming, outgoing);
                }
            }
        }

        public VcamActivatedEvent m_CameraActivatedEvent = new VcamActivatedEvent();

        private ICinemachineCamera m_lastActive;

        public ICinemachineCamera ActiveVirtualCamera
        {
            get
            {
                List<CinemachineVirtualCameraBase> topLevel = new List<CinemachineVirtualCameraBase>();
                foreach (CinemachineVirtualCameraBase cam in CinemachineVirtualCameraBase.EnabledCameras)
                {
                    if (cam != null && cam.ParentCamera == null)
                    {
                        topLevel.Add(cam);
                    }
                }
                return CinemachineVirtualCameraBase.PickHighestPriority(topLevel);
            }
        }

        public bool IsBlending
        {
            // This stub always gives false, because it never blends; Cinemachine's brain gives
            // true while it is blending from one virtual camera to another.
            get { return false; }
        }

        public bool IsLive(ICinemachineCamera vcam)
        {
            return vcam != null && vcam == ActiveVirtualCamera;
        }

        private void LateUpdate()
        {
            ICinemachineCamera active = ActiveVirtualCamera;
            if (active != m_lastActive)
            {
                ICinemachineCamera previous = m_lastActive;
                m_lastActive = active;
                if (active != null)
                {
                    m_CameraActivatedEvent.Invoke(active, previous);
                }
            }
        }
    }
}
