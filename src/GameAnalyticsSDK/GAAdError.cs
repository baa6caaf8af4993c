namespace GameAnalyticsSDK
{
    /// <summary>
    /// Ad failure reasons; Undefined is zero and is separate from the Unknown member.
    /// </summary>
    public enum GAAdError
    {
        Undefined,
        Unknown,
        Offline,
        NoFill,
        InternalError,
        InvalidRequest,
        UnableToPrecache,
    }
}
