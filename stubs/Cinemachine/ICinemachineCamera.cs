// Stand-in for the Cinemachine camera package's ICinemachineCamera: what a brain or camera group
// knows about any virtual camera.
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }

        int Priority { get; set; }

        Transform LookAt { get; set; }

        Transform Follow { get; set; }

        GameObject VirtualCameraGameObject { get; }

        bool IsValid { get; }
    }
}
