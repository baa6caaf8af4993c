/*
 * Locks or unlocks the ship stations themselves, whether occupied or not, according to
 * m_stationLocks. It then pushes a feature-block mask that DoFinish pops, and Run finishes
 * immediately.
 */
using UnityEngine;

public class TutorialInstructionLockStationInteractivity : TutorialInstructionBase
{
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    [SerializeField]
    private LockStations[] m_stationLocks;

    [System.Serializable]
    public class LockStations
    {
        [SerializeField]
        public ShipStations.StationType m_stationType;
        [SerializeField]
        public bool m_all;
        [SerializeField]
        public bool m_locked;
    }

    public override void DoBegin()
    {
        // Rules run in array order against all non-passenger stations, and m_all ignores
        // m_stationType. A later rule overrides an earlier one on the same station, for example
        // locking all stations and then unlocking one type.
        foreach (LockStations l in m_stationLocks)
        {
            if(l.m_all)
            {
                foreach (Station s in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetAllStationsExceptPassenger())
                {
                    s.SetLocked(l.m_locked);
                }
            }
            else
            {
                foreach (Station s in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetAllStationsExceptPassenger())
                {
                    if (s.GetStationType() == l.m_stationType)
                    {
                        s.SetLocked(l.m_locked);
                    }
                }
            }
            
        }
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        // Only the mask is undone here; the station lock states set in DoBegin remain.
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
    }

    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
