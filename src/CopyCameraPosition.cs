/*
 * Each LateUpdate makes this camera follow another camera: its position onto this transform, its
 * rotation onto a separate node, and its field of view and clip planes onto this camera. Flags can
 * skip the position or the clip planes.
 */
using UnityEngine;

/// <summary>
/// The copying also runs in the editor, not only in play mode.
/// </summary>
[ExecuteInEditMode]
public class CopyCameraPosition : MonoBehaviour
{
    [SerializeField]
    private Camera m_cameraToCopy;
    [SerializeField]
    private Camera m_thisCamera;
    [SerializeField]
    private Transform m_rotationNode;
    [SerializeField]
    private bool m_copyRotationOnly;
    [SerializeField]
    private bool m_dontCopyClipPlanes;
    void LateUpdate()
    {
        if (!m_copyRotationOnly)
        {
            transform.position = m_cameraToCopy.transform.position;
        }
        // Rotation goes to m_rotationNode rather than this transform, so it is copied even when
        // m_copyRotationOnly skips the position.
        m_rotationNode.rotation = m_cameraToCopy.transform.rotation;
        m_thisCamera.fieldOfView = m_cameraToCopy.fieldOfView;
        if (!m_dontCopyClipPlanes)
        {
            m_thisCamera.nearClipPlane = m_cameraToCopy.nearClipPlane;
            m_thisCamera.farClipPlane = m_cameraToCopy.farClipPlane;
        }
    }
}
