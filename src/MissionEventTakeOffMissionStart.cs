/*
 * Fires its event once, when the ship leaves the mission-start station. It first waits to see the
 * ship landed at a station whose IsMissionStart is true and remembers that station. It then fires
 * on the first frame the landed station differs from it, whether that is null or another station.
 */
using UnityEngine;

public class MissionEventTakeOffMissionStart : MissionEvent
{
    private bool m_fired;
    private LandableStation m_missionStartStation;

    private void Update()
    {
        if (!m_fired)
        {
            // A null m_missionStartStation means the first phase is still active; once it is set,
            // the code never clears it.
            if (m_missionStartStation == null)
            {
                LandableStation currentLanded = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt();
                if (currentLanded != null && currentLanded.IsMissionStart())
                {
                    m_missionStartStation = currentLanded;
                }
            }
            else
            {
                LandableStation currentLanded = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt();
                if (currentLanded != m_missionStartStation)
                {
                    m_fired = true;
                    TriggerEvent();
                }
            }
        }
    }
}
