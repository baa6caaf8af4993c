namespace GameAnalyticsSDK
{
    /// <summary>
    /// Resource flow direction, Source or Sink, with Undefined as zero.
    /// </summary>
    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink,
    }
}
