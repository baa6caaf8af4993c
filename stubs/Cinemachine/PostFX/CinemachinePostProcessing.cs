// Stand-in for the Cinemachine camera package's post-processing extension
// (Cinemachine.PostFX.CinemachinePostProcessing): keeps the post-processing profile set on a virtual
// camera; nothing is rendered.
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Cinemachine.PostFX
{
    public class CinemachinePostProcessing : MonoBehaviour
    {
        public PostProcessProfile m_Profile;
    }
}
