namespace GameAnalyticsSDK
{
    /// <summary>
    /// Ad event actions; Undefined is zero, so unset values read as Undefined.
    /// </summary>
    public enum GAAdAction
    {
        Undefined,
        Clicked,
        Show,
        FailedShow,
        RewardReceived,
        Request,
        Loaded,
    }
}
