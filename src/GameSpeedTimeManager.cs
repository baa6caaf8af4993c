using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets Time.timeScale from the time modifiers currently added. An overriding modifier (such as
/// pause) wins over all others; otherwise the slowest slowdown wins, and with no slowdown the
/// fastest speed-up. With no modifiers time runs at 1.
/// </summary>
public class GameSpeedTimeManager : JalreFen.Singleton<GameSpeedTimeManager>
{
    [Serializable]
    public class TimeModifier
    {
        public float m_timeScaleTarget = 1f;
        public bool m_overridesOthers;

        public TimeModifier()
        {
        }

        public TimeModifier(float timeScaleTarget, bool overridesOthers)
        {
            m_timeScaleTarget = timeScaleTarget;
            m_overridesOthers = overridesOthers;
        }
    }

    private List<TimeModifier> m_activeModifiers = new List<TimeModifier>();

    /// <summary>
    /// Modifiers are matched by reference; adding one that is already there does nothing.
    /// </summary>
    public void AddTimeModifier(TimeModifier modifier)
    {
        if (!m_activeModifiers.Contains(modifier))
        {
            m_activeModifiers.Add(modifier);
        }
        Time.timeScale = GetCurrentTimeScale();
    }

    public void RemoveTimeModifier(TimeModifier modifier)
    {
        m_activeModifiers.Remove(modifier);
        Time.timeScale = GetCurrentTimeScale();
    }

    public float GetCurrentTimeScale()
    {
        TimeModifier deciding = GetDecidingModifier(null);
        return deciding != null ? deciding.m_timeScaleTarget : 1f;
    }

    /// <summary>
    /// The modifier that would decide the time scale if the given one were not there, or null.
    /// </summary>
    public TimeModifier GetOtherInfluencer(TimeModifier modifier)
    {
        return GetDecidingModifier(modifier);
    }

    private TimeModifier GetDecidingModifier(TimeModifier ignore)
    {
        TimeModifier bestOverride = null;
        TimeModifier slowest = null;
        TimeModifier fastest = null;
        foreach (TimeModifier tm in m_activeModifiers)
        {
            if (tm == ignore)
            {
                continue;
            }
            if (tm.m_overridesOthers)
            {
                if (bestOverride == null || tm.m_timeScaleTarget < bestOverride.m_timeScaleTarget)
                {
                    bestOverride = tm;
                }
            }
            else if (tm.m_timeScaleTarget < 1f)
            {
                if (slowest == null || tm.m_timeScaleTarget < slowest.m_timeScaleTarget)
                {
                    slowest = tm;
                }
            }
            else if (fastest == null || tm.m_timeScaleTarget > fastest.m_timeScaleTarget)
            {
                fastest = tm;
            }
        }
        if (bestOverride != null)
        {
            return bestOverride;
        }
        return slowest != null ? slowest : fastest;
    }
}
