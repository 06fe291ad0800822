namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    using System;

    /// <summary>
    /// Base of every snapshot a provider collects.
    /// </summary>
    public abstract class DataClass
    {
        public abstract string ClassVersion { get; }

        public abstract DateTime DateTime { get; set; }
    }
}
