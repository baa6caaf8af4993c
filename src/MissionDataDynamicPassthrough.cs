/*
 * Component that keeps the MissionDataDynamic given to it during DoMissionStartSpawns so objects
 * in spawned prefabs can read it back.
 */
using UnityEngine;

public class MissionDataDynamicPassthrough : MonoBehaviour
{
    private MissionDataDynamic m_missionDataDynamic;

    public void SetExtraInfo(MissionDataDynamic missionDataDynamic)
    {
        m_missionDataDynamic = missionDataDynamic;
    }

    public MissionDataDynamic GetMissionData()
    {
        return m_missionDataDynamic;
    }
}
