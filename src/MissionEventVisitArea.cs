/*
 * Treats each enable of this component as a visit and fires when the count of earlier visits
 * equals m_visitCountRequired, or on every visit with m_everyVisit. The count is checked before it
 * is incremented, so a required count of 0 fires on the first enable and 2 fires on the third.
 */
using UnityEngine;

public class MissionEventVisitArea : MissionEvent
{
    [SerializeField]
    private int m_visitCountRequired;

    [SerializeField]
    private bool m_everyVisit;

    private int m_visitCounter;

    private void OnEnable()
    {
        if(m_visitCounter == m_visitCountRequired || m_everyVisit){
            TriggerEvent();
        }

        m_visitCounter++;
    }
}
