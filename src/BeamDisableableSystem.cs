/*
 * Counts how many energy beams are holding a ship system and times how long they have held it
 * without a break. It reports that time as progress toward a forced destroy of the linked
 * ShipSystemHealth, which callers check with CanFinaliseDestroy before calling FinaliseDestroy.
 */
using UnityEngine;

/// <summary>
/// A script to help handle a system being disabled by energy beams
/// </summary>
public class BeamDisableableSystem : MonoBehaviour
{
    [SerializeField]
    private     Transform   m_beamPosition;
    [SerializeField]
    private     float       m_timeToFullDestroy = 10.0f;
    [SerializeField]
    private     ShipSystemHealth    m_health;
    /// <summary>
    /// Number of beams active on this system; each activation must be matched by a deactivation to
    /// bring it back to zero.
    /// </summary>
    private     int         m_disableBeamCount;
    /// <summary>
    /// Seconds of unbroken beam coverage, built up in Update.
    /// </summary>
    private     float       m_disabledForTime;


    public Transform GetBeamPositionTarget()
    {
        return m_beamPosition;
    }

    public bool GetIsDisabledByBeam()
    {
        return m_disableBeamCount > 0;
    }

    public void SetDisableBeamActive(bool active)
    {
        if ( active )
        {
            m_disableBeamCount++;
        }
        else
        {
            m_disableBeamCount--;
        }
    }

    public float GetCurrentT()
    {
        // Progress from 0 to 1. For example, 5 seconds of a 10 second destroy time gives 0.5, and
        // longer coverage stays clamped at 1.
        return Mathf.Clamp01( m_disabledForTime / m_timeToFullDestroy );
    }

    public bool CanDisable()
    {
        return !m_health.IsDestroyed();
    }

    public void FinaliseDestroy()
    {
        m_health.ForceDestroy();
    }

    public bool CanFinaliseDestroy()
    {
        return CanDisable() && m_disabledForTime > m_timeToFullDestroy;
    }

    public void Update()
    {
        if (m_disableBeamCount > 0)
        {
            m_disabledForTime += Time.deltaTime;
        }
        else
        {
            // Any gap in coverage restarts the countdown from zero.
            m_disabledForTime = 0.0f;
        }
    }
}
