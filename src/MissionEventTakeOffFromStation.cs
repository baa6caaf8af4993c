/*
 * Polls the navigation system each frame. Once the ship is seen landed at m_station, the next
 * frame in which it is landed nowhere fires the event. Without m_shouldRepeat this happens once;
 * with it, every land-then-leave cycle fires again.
 */
using UnityEngine;

public class MissionEventTakeOffFromStation : MissionEvent
{
    [SerializeField]
    private LandableStation m_station;

    [SerializeField]
    private bool m_shouldRepeat;

    private bool m_hasLanded;
    private bool m_hasTriggered;

    private void Update()
    {
        if (!m_hasTriggered || m_shouldRepeat)
        {
            LandableStation currentLanded = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt();
            if (!m_hasLanded)
            {
                if (currentLanded == m_station)
                {
                    m_hasLanded = true;
                }
            }
            else
            {
                // Only null counts as taking off, so moving straight to another station's landed
                // state keeps waiting.
                if (currentLanded == null)
                {
                    TriggerEvent();
                    m_hasLanded = false;
                    m_hasTriggered = true;
                }
            }
        }
    }
}
