/*
 * Asset holding the serialized mission list; GetAvailableMissions returns the whole stored array
 * as it is.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/All Mission Data")]
public class AllMissionData : ScriptableObject
{
    [SerializeField]
    MissionData[] m_allMissionData;

    public MissionData[] GetAvailableMissions()
    {
        return m_allMissionData;
    }
}
