// Stand-in for the Cinemachine camera package's CinemachineVirtualCameraBase: keeps a virtual
// camera's priority and targets, and tracks which virtual cameras are enabled so a brain can pick
// the live one.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        private static readonly List<CinemachineVirtualCameraBase> s_enabled = new List<CinemachineVirtualCameraBase>();

        public int m_Priority = 10;

        /// Enabled virtual cameras, oldest enabled first.
        public static IList<CinemachineVirtualCameraBase> EnabledCameras
        {
            get
            {
                s_enabled.RemoveAll(cam => cam == null);
                return s_enabled;
            }
        }

        public string Name
        {
            get { return name; }
        }

        public int Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

        public virtual Transform LookAt { get; set; }

        public virtual Transform Follow { get; set; }

        public GameObject VirtualCameraGameObject
        {
            get { return this == null ? null : gameObject; }
        }

        public bool IsValid
        {
            get { return this != null; }
        }

        /// The camera manager (a state-driven camera) this camera is a child of, or null.
        public ICinemachineCamera ParentCamera
        {
            get
            {
                Transform parent = transform.parent;
                return parent == null ? null : parent.GetComponentInParent<CinemachineStateDrivenCamera>();
            }
        }

        /// True while this camera is enabled and its game object is active.
        public bool IsLive
        {
            get { return this != null && isActiveAndEnabled; }
        }

        protected virtual void OnEnable()
        {
            s_enabled.Remove(this);
            s_enabled.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_enabled.Remove(this);
        }

        /// Of the given cameras that are live, the one with the highest priority; on a tie, the one
        /// enabled most recently. Null if none is live.
        public static ICinemachineCamera PickHighestPriority(IEnumerable<CinemachineVirtualCameraBase> cameras)
        {
            CinemachineVirtualCameraBase best = null;
            int bestOrder = -1;
            foreach (CinemachineVirtualCameraBase cam in cameras)
            {
                if (cam == null || !cam.IsLive)
                {
                    continue;
                }
                int order = s_enabled.IndexOf(cam);
                if (best == null || cam.Priority > best.Priority || (cam.Priority == best.Priority && order > bestOrder))
                {
                    best = cam;
                    bestOrder = order;
                }
            }
            return best;
        }
    }
}
