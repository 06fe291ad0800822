namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// Event ids of the entries written to the Windows event log.
    /// </summary>
    public enum WindowsEventCodes
    {
        OsDataCollectionError = 7700,
        OsWmiProviderNotCapable = 7701,
        OsWmiError = 7702,
        OsVersionReadError = 7703,
        OsReadCultureError = 7704,
        OsReadOsError = 7705,
        OsReleaseToReadFromRegistry = 7706
    }
}
