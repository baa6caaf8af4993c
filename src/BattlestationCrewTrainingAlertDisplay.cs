/*
 * Raises a Minor alert when at least one saved crew member has an unlocked secondary skill but no
 * secondary role assigned. Otherwise it returns None, which is also the result for an empty crew.
 */
using UnityEngine;

public class BattlestationCrewTrainingAlertDisplay : BattlestationAlertDisplay
{
    public override AlertType GetAlertType()
    {
        bool hasPotentialCrewSkillUnused = false;
        var campaignData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
        foreach (var crewMember in campaignData.GetAllCrew())
        {
            // The OR keeps the flag true once any crew member qualifies. The loop still checks the
            // rest.
            hasPotentialCrewSkillUnused |= JalreFen.Singleton<CrewRoleCatalogue>.Instance.IsSecondarySkillUnlocked(crewMember) && crewMember.GetRoleSecondary() == null;
        }

        if (hasPotentialCrewSkillUnused)
        {
            return AlertType.Minor;
        }
        return AlertType.None;
    }
}
