/*
 * Mission definition asset. It holds the start and target areas, a list of selectable areas, a
 * prefab of mission objects and flags for which event kinds may occur. The event checks and
 * DoMissionStartSpawns are virtual, so subclasses can change them. The base class allows
 * uncategorised events, refuses assist events and spawns nothing. Setters let code replace the
 * areas and the prefab at run time.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Missions/New Mission Data")]
public class MissionData : ScriptableObject
{
    // Mission Start
    [SerializeField]
    protected AreaData m_startArea;

    // All the areas that can be selected for the player to get the next item
    [SerializeField]
    List<MissionArea> m_validAreas;

    // Target
    [SerializeField]
    protected AreaData m_targetArea;

    
    [SerializeField]
    GameObject m_missionObjectsPrefab;

    // So we cannot do any events that use Tractor Beam
    // For a harder game mode, for example your own ship
    [SerializeField]
    protected bool m_allowTractorBeamEvents;

    /// <summary>
    /// Exposed only through AllowScanEvents, which subclasses may override to ignore it.
    /// </summary>
    [SerializeField]
    private bool m_allowScanEvents;

    /// <summary>
    /// Off by default; BlockCompletionAudio reports it.
    /// </summary>
    [SerializeField]
    private bool m_blockCompletionAudio = false;
    
    public virtual bool AllowTractorBeamEvents()
    {
        return m_allowTractorBeamEvents;
    }

    public virtual bool AllowScanEvents()
    {
        return m_allowScanEvents;
    }

    public virtual bool AllowUncategorisedEvents()
    {
        return true;
    }

    // Whether to allow events that are tagged with 'Assist'.
    public virtual bool AllowAssistEvents()
    {
        return false;
    }

    public virtual bool BlockCompletionAudio()
    {
        return m_blockCompletionAudio;
    }

    public AreaData GetStartArea()
    {
        return m_startArea;
    }

    public AreaData GetTargetArea()
    {
        return m_targetArea;
    }

    public void SetStartArea(AreaData ad)
    {
        m_startArea = ad;
    }

    public void SetTargetArea(AreaData ad)
    {
        m_targetArea = ad;
    }

    /// <summary>
    /// Stores the given list itself, so later changes the caller makes to it show up in this
    /// mission.
    /// </summary>
    public void SetValidAreas(List<MissionArea> validAreas)
    {
        m_validAreas = validAreas;
    }

    /// <summary>
    /// Builds a new list of the areas in stored order, so callers can change it without touching
    /// m_validAreas. Duplicates are kept.
    /// </summary>
    public List<AreaData> GetAreas()
    {
        List<AreaData> ret = new List<AreaData>();

        foreach (MissionArea ma in m_validAreas)
        {
            ret.Add(ma.m_area);
        }

        return ret;
    }

    public virtual void DoMissionStartSpawns()
    {
    }

    public GameObject GetMissionObjectsPrefab()
    {
        return m_missionObjectsPrefab;
    }

    public void SetMissionObjectsPrefab(GameObject pref)
    {
        m_missionObjectsPrefab = pref;
    }

    /// <summary>
    /// Unlike GetAreas, this returns the stored list itself, so changes by the caller alter the
    /// mission.
    /// </summary>
    public List<MissionArea> GetMissionAreas()
    {
        return m_validAreas;
    }

    /// <summary>
    /// Matches by GetID, not by reference, so a different AreaData object with the same ID counts
    /// as present. An empty list gives false.
    /// </summary>
    public bool AreaExistsInMission(AreaData ad)
    {
        foreach (MissionArea ma in m_validAreas)
        {
            if (ma.m_area.GetID() == ad.GetID())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Serializable, so each area entry can be stored and edited as an element of the list.
    /// </summary>
    [System.Serializable]
    public class MissionArea
    {
        public AreaData m_area;
    }
}
