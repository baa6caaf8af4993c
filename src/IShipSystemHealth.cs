/*
 * Abstract base for ship system health: subclasses decide targetability, and all share a disabled
 * flag.
 */
using UnityEngine;

public abstract class IShipSystemHealth : MonoBehaviour
{
    public abstract bool IsTargetable();

    bool m_isDisabled = false;
    public void SetDisabled(bool disable)
    {
        m_isDisabled = disable;
    }

    public bool IsDisabled()
    {
        return m_isDisabled;
    }
}
