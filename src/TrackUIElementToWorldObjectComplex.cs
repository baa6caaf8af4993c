/*
 * Uses the same projection as the simple tracker, but first raises the followed point along
 * another transform's up axis by a set amount. The UI element therefore stays above the target
 * however that transform is rotated. No hiding is done.
 */
using UnityEngine;

public class TrackUIElementToWorldObjectComplex : MonoBehaviour, UpdateList.ManualUpdateable
{
    private Transform m_toFollow;
    private Transform m_upTransform;
    private float m_upAmount;
    private bool m_isSetUp = false;
    public void SetUp(Transform worldTransform, Transform upTransform, float upAmount)
    {
        m_toFollow = worldTransform;
        m_upTransform = upTransform;
        m_upAmount = upAmount;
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
            // With upAmount 2, the projected point lies two units along upTransform's up from the
            // target.
            Vector3 screenPos = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera().WorldToScreenPoint(m_toFollow.position + m_upTransform.up * m_upAmount);
            Vector3 worldUIPosition = JalreFen.Singleton<ContextControl>.Instance.GetMainUICamera().ScreenToWorldPoint(screenPos);
            worldUIPosition.z = 0f;
            transform.position = worldUIPosition;
        }
    }
}
