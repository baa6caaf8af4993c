/*
 * Base for mission actions; the fractional overload falls back to a full PerformAction unless a
 * subclass overrides it.
 */
using UnityEngine;

public abstract class MissionEventAction : MonoBehaviour
{
    public abstract void PerformAction();

    public virtual void PerformAction(float amt)
    {
        PerformAction();
    }
}
