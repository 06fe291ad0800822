namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Base of the providers: collects data classes and reports to the Windows event log.
    /// </summary>
    public abstract class Provider
    {
        private const string EventSource = "TouchpointAnalyticsClient";

        public abstract string Name { get; }
        public abstract Type DataClassType { get; }
        public abstract WindowsEventCodes DefaultErrorCode { get; }

        public abstract void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector);

        /// <summary>
        /// Hands current to the collector and keeps it in the state file, unless it equals the
        /// snapshot kept there.
        /// </summary>
        protected void CollectIfNew(DataClass current, ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector)
        {
            if (!current.Equals(providerStateFile.Read(this.DataClassType)))
            {
                dataClassCollector.Collect(current);
                providerStateFile.Write(current);
            }
        }

        protected void LogWindowsEventInformation(string message, WindowsEventCodes code)
        {
            EventLog.WriteEntry(EventSource, message, EventLogEntryType.Information, (int) code);
        }

        protected void LogWindowsEventWarning(string message, WindowsEventCodes code)
        {
            EventLog.WriteEntry(EventSource, message, EventLogEntryType.Warning, (int) code);
        }

        protected void LogWindowsEventError(string message, WindowsEventCodes code)
        {
            EventLog.WriteEntry(EventSource, message, EventLogEntryType.Error, (int) code);
        }
    }
}
