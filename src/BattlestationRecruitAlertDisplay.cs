/// <summary>
/// Returns Major whenever the saved crew count differs from the number of roles the current game
/// mode requires, and None otherwise.
/// </summary>
public class BattlestationRecruitAlertDisplay : BattlestationAlertDisplay
{
    public override AlertType GetAlertType()
    {
        var campaignData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
        if (campaignData.GetAllCrew().Count != JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetRequiredRoles().Length)
        {
            return AlertType.Major;
        }
        return AlertType.None;
    }
}
