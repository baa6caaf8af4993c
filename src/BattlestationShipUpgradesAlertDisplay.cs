/*
 * Returns a Minor alert while the saved campaign reports any ship upgrade category as unlocked,
 * and None otherwise.
 */
using JalreFen;

public class BattlestationShipUpgradesAlertDisplay : BattlestationAlertDisplay
{
    public override AlertType GetAlertType()
    {
        var campaignData = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
        if (campaignData.IsAnyShipUpgradeCategoryUnlocked())
        {
            return AlertType.Minor;
        }

        return AlertType.None;
    }
}
