/*
 * Shows one slot of a required role as filled, empty or previewing the selected recruit, with
 * exactly one of three hierarchies switched on per SetState call.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecruitmentCrewRoleSlotInfo : MonoBehaviour
{
    [SerializeField] CrewRoleTypeData m_roleToFill;
    /// <summary>
    /// Zero-based position among crew members of the same role type, so two slots of one role use 0
    /// and 1.
    /// </summary>
    [SerializeField] int m_roleIndex;
    [SerializeField] GameObject m_emptyHieararchy;
    [SerializeField] GameObject m_filledHierarchy;
    [SerializeField] GameObject m_selectedHierarchy;
    
    public void SetState(List<CrewMemberData> allCrew, CrewMemberData currentlySelected)
    {
        bool hasMatchingRole = false;
        int foundRoles = 0;
        foreach(CrewMemberData crewMemberData in allCrew)
        {
            if(crewMemberData.GetRolePrimary().GetRoleType() == m_roleToFill.GetIdentifierName())
            {
                // Example: with index 1 and two Gunners, the first raises foundRoles to 1 and the
                // second fills this slot; with only one Gunner the slot stays unfilled.
                if (m_roleIndex == foundRoles)
                {
                    hasMatchingRole = true;
                    break;
                }
                else
                {
                    foundRoles++;
                }
            }
        }
        if(hasMatchingRole)
        {
            m_filledHierarchy.SetActive(true);
            m_emptyHieararchy.SetActive(false); 
            m_selectedHierarchy.SetActive(false);
        }
        else
        {
            // A selected recruit of this role is previewed in every unfilled slot of that role,
            // not just the first.
            if(currentlySelected != null && currentlySelected.GetRolePrimary().GetRoleType() == m_roleToFill.GetIdentifierName())
            {
                m_filledHierarchy.SetActive(false);
                m_emptyHieararchy.SetActive(false);
                m_selectedHierarchy.SetActive(true);
            }
            else
            {
                m_filledHierarchy.SetActive(false);
                m_emptyHieararchy.SetActive(true);
                m_selectedHierarchy.SetActive(false);
            }
        }
        
    }
}
