/*
 * Base for objects the ship can navigate with. It tracks whether something has marked the object
 * as being orbited within the last second. UpdateList ticks it while enabled, and subclasses
 * supply how navigation starts.
 */
using UnityEngine;

public abstract class NavigationObject : MonoBehaviour, UpdateList.ManualUpdateable
{
    /// <summary>
    /// Starts at MaxValue, so a fresh object does not report being orbited.
    /// </summary>
    private float m_timeSinceOrbited = float.MaxValue;

    public abstract void StartNavigateUsing(ShipSystems sns);

    public void SetIsBeingOrbited()
    {
        m_timeSinceOrbited = 0f;
    }

    private void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
    }

    /// <summary>
    /// An override that skips base stops this timer, which leaves IsBeingOrbited stuck at its last
    /// answer.
    /// </summary>
    public virtual void Tick()
    {
        m_timeSinceOrbited += Time.deltaTime;
    }

    public bool IsBeingOrbited()
    {
        if(m_timeSinceOrbited < 1f)
        {
            return true;
        }

        return false;
    }
}
