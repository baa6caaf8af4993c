/*
 * Fires its event once, on the first frame in which
 * ObjectiveManager.IsCompleteExcludingReturnToBase returns true.
 */
using UnityEngine;

public class MissionEventIsReturningAfterComplete : MissionEvent
{
    private bool m_hasTriggered;

    private void Update()
    {
        if (!m_hasTriggered)
        {
            if (JalreFen.Singleton<ObjectiveManager>.Instance.IsCompleteExcludingReturnToBase())
            {
                TriggerEvent();
                m_hasTriggered = true;
            }
        }
    }
}
