/*
 * Sets whether the crew occupying ship stations are locked to them, then pushes a feature-block
 * mask. Run finishes at once, so all the work happens in DoBegin. DoFinish pops the mask but
 * leaves the lock states as they were set.
 */
using UnityEngine;

public class TutorialInstructionLockCrewToStations : TutorialInstructionBase
{
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    [SerializeField]
    private CrewLockSetting[] m_stationLocks;

    /// <summary>
    /// Each rule either covers every non-passenger station (m_all) or only stations whose type
    /// equals m_stationType.
    /// </summary>
    [System.Serializable]
    public class CrewLockSetting
    {
        [SerializeField]
        public ShipStations.StationType m_stationType;
        [SerializeField]
        public bool m_all;
        [SerializeField]
        public bool m_shouldBeLocked;
    }

    public override void DoBegin()
    {
        // Rules apply in array order, so a later rule overrides an earlier one for the same
        // station. For example, an m_all lock followed by an unlock of one type leaves only that
        // type's occupants free.
        foreach (CrewLockSetting l in m_stationLocks)
        {
            if(l.m_all)
            {
                foreach (Station s in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetAllStationsExceptPassenger())
                {
                    CharacterAvatar character = s.GetOccupiedBy();
                    // Empty stations are skipped, and only an occupying character gets the flag.
                    if (character != null)
                    {
                        character.GetInMissionController().SetLockedToStation(l.m_shouldBeLocked);
                    }
                }
            }
            else
            {
                foreach (Station s in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetAllStationsExceptPassenger())
                {
                    if (s.GetStationType() == l.m_stationType)
                    {
                        CharacterAvatar character = s.GetOccupiedBy();
                        if (character != null)
                        {
                            character.GetInMissionController().SetLockedToStation(l.m_shouldBeLocked);
                        }
                    }
                }
            }
            
        }
        
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
    }

    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
