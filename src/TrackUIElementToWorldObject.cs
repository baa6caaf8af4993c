/*
 * Keeps this UI element over a world transform. On each late-late tick, registered while enabled,
 * it projects the target through the main camera to screen space and back through the UI camera,
 * with z flattened to 0. Optionally it hides a node when the target lies behind the camera.
 */
using UnityEngine;

public class TrackUIElementToWorldObject : MonoBehaviour, UpdateList.ManualUpdateable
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
    private Transform m_toFollow;
    private bool m_isSetUp = false;
    public void SetUp(Transform worldTransform)
    {
        m_toFollow = worldTransform;
        m_isSetUp = true;
    }

    void OnEnable()
    {
        UpdateList.RegisterLateLateUpdate(this);
    }

    void OnDisable() 
    {
        UpdateList.DeregisterLateLateUpdate(this);
    }

    public void Tick()
    {
        if (m_isSetUp)
        {
            // A destroyed target compares equal to null, so tracking stops until SetUp is called
            // again.
            if (m_toFollow == null)
            {
                m_isSetUp = false;
                return;
            }

            Camera cam = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera();
            Vector3 screenPos = cam.WorldToScreenPoint(m_toFollow.position);
            Vector3 worldUIPosition = JalreFen.Singleton<ContextControl>.Instance.GetMainUICamera().ScreenToWorldPoint(screenPos);
            worldUIPosition.z = 0f;
            transform.position = worldUIPosition;

            if (m_hideIfBehind)
            {
                bool shouldBeHidden = false;
                // A dot product of zero or less means the target is level with or behind the
                // camera plane. The node is switched only when this result changes.
                if (Vector3.Dot(cam.transform.forward, (m_toFollow.position - cam.transform.position).normalized) <= 0.0f)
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
