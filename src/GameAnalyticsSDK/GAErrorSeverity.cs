namespace GameAnalyticsSDK
{
    /// <summary>
    /// Error severities ordered from Debug to Critical after the zero-valued Undefined.
    /// </summary>
    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical,
    }
}
