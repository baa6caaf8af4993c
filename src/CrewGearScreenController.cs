using System;
using UnityEngine;

/// <summary>
/// The crew gear screen: follows which crew member is picked in the crew list, shows them in the
/// crew info panel (whose stats the gear details compare against) and refreshes the list's
/// portraits after gear changes.
/// </summary>
public class CrewGearScreenController : MonoBehaviour
{
    [SerializeField]
    private BattleStationCrewSelectList m_crewSelectList;
    [SerializeField]
    private BattleStationCrewInfoPanel m_crewInfoPanel;

    private CrewMemberData m_currentCrewMember;

    public event Action OnCrewMemberChange;

    private void Awake()
    {
        m_crewSelectList.OnSelectCrewMember += SelectCrewMember;
    }

    private void SelectCrewMember(CrewMemberData cmd)
    {
        m_currentCrewMember = cmd;
        if (cmd != null)
        {
            m_crewInfoPanel.SetDisplayedCrewMemberDefault(cmd, BattleStationCrewSpawner.Instance.GetCrewLinkFor(cmd).m_spawnedAvatar);
        }
        if (OnCrewMemberChange != null)
        {
            OnCrewMemberChange();
        }
    }

    /// <summary>
    /// Null until a crew member has been picked.
    /// </summary>
    public CrewMemberData GetCrewMemberData()
    {
        return m_currentCrewMember;
    }

    public void RefreshCrewGear()
    {
        m_crewSelectList.RefreshPortraitAndName(m_currentCrewMember);
    }

    public void RefreshAllCrewGear()
    {
        foreach (CrewMemberData cmd in SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew())
        {
            m_crewSelectList.RefreshPortraitAndName(cmd);
        }
    }
}
