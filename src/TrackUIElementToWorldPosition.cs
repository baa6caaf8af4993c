/*
 * Places a UI element over a fixed world point, or over a point given in a parent transform's
 * local space. The position is recomputed in LateUpdate, so it follows the parent as it moves.
 * Projection goes from the main camera to the screen and then through the UI camera with z set to
 * 0, and a node can be hidden when the point is behind the camera.
 */
using UnityEngine;

public class TrackUIElementToWorldPosition : MonoBehaviour
{
    [SerializeField]
    private GameObject m_hideNode;
    [SerializeField]
    private bool m_hideIfBehind;

    public void Reset() 
    {
        m_isSetUp = false;
    }

    private bool m_isHidden = false;
    private Vector3 m_position;
    private Transform m_base;
    private bool m_isSetUp = false;
    private bool m_useLocalPos = false;
    public void SetUp(Vector3 pos)
    {
        m_base = null;
        m_position = pos;
        m_isSetUp = true;
        m_useLocalPos = false;
    }

    public void SetUp(Transform parent, Vector3 pos)
    {
        m_base = parent;
        m_position = pos;
        m_isSetUp = true;
        m_useLocalPos = true;
    }

    void LateUpdate()
    {
        if (m_isSetUp)
        {
            Camera cam = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera();
            // Local mode converts the stored offset through the parent's current matrix every
            // frame; world mode uses it as it is.
            Vector3 worldPos = m_useLocalPos ? m_base.localToWorldMatrix.MultiplyPoint(m_position) : m_position;
            Vector3 screenPos = cam.WorldToScreenPoint(worldPos);
            Vector3 worldUIPosition = JalreFen.Singleton<ContextControl>.Instance.GetMainUICamera().ScreenToWorldPoint(screenPos);
            worldUIPosition.z = 0f;
            transform.position = worldUIPosition;

            if (m_hideIfBehind)
            {
                bool shouldBeHidden = false;
                // A dot product of zero or less means the point is level with or behind the
                // camera. The node is switched only when this changes.
                if (Vector3.Dot(cam.transform.forward, (worldPos - cam.transform.position).normalized) <= 0.0f)
                {
                    shouldBeHidden = true;
                }

                if (shouldBeHidden != m_isHidden)
                {
                    m_isHidden = shouldBeHidden;
                    m_hideNode.SetActive(!m_isHidden);
                }
            }
        }
    }
}
