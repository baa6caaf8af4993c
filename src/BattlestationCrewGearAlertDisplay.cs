/*
 * Reports a minor alert while the campaign data has any crew gear category unlocked, and none
 * otherwise.
 */
using UnityEngine;


public class BattlestationCrewGearAlertDisplay : BattlestationAlertDisplay
{
	public override AlertType GetAlertType()
	{
        if(JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().IsAnyCrewGearCategoryUnlocked())
        {
			return AlertType.Minor;
        }

		return AlertType.None;
	}
}
