/*
 * Caches the object's active flag so SetActiveFast only calls SetActive on a change; Init seeds
 * the cache from activeSelf, and before Init the first call always applies.
 */
using UnityEngine;

public class SetActiveWrapper : MonoBehaviour
{
    bool m_active;
    bool m_everSet;

    public void Init(bool initialState)
    {
        m_active = gameObject.activeSelf;
        m_everSet = true;
        SetActiveFast(initialState);
    }

    public void SetActiveFast(bool active)
    {
        if (m_active != active || !m_everSet)
        {
            m_active = active;
            m_everSet = true;
            gameObject.SetActive(m_active);
        }
    }
}
