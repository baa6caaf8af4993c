namespace GameAnalyticsSDK
{
    /// <summary>
    /// Progression event statuses; zero is Undefined, followed by Start, Complete and Fail.
    /// </summary>
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail,
    }
}
