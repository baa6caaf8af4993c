namespace GameAnalyticsSDK
{
    /// <summary>
    /// Ad formats, with Undefined first as zero so default values read Undefined.
    /// </summary>
    public enum GAAdType
    {
        Undefined,
        Video,
        RewardedVideo,
        Playable,
        Interstitial,
        OfferWall,
        Banner,
    }
}
