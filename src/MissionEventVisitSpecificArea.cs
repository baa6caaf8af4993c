/*
 * Polls AreaManager each frame and fires its event when the current area changes to m_area: once
 * only, or on every arrival with m_everyVisit.
 */
using UnityEngine;

public class MissionEventVisitSpecificArea : MissionEvent
{
    [SerializeField]
    private AreaData m_area;

    [SerializeField]
    private bool m_everyVisit;

    private AreaData m_currentArea;
    private bool m_didVisit;

    private void Update()
    {
        // Comparing against the cached area means staying in m_area never refires. The cache
        // starts null, so starting inside m_area counts as an arrival on the first frame.
        if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() != m_currentArea)
        {
            m_currentArea = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
            if (m_currentArea == m_area)
            {
                if (m_everyVisit || !m_didVisit)
                {
                    m_didVisit = true;
                    TriggerEvent();
                }
            }
        }
    }
}
