/*
 * Gathers one operating-system snapshot and submits it for collection. CollectNewDataClasses runs
 * a WMI query over Win32_OperatingSystem, then fills each field from WMI, kernel32, a version
 * helper and the registry. Where a primary source fails, it falls back to another, and it passes
 * the finished object to CollectIfNew. Several of the virtual helper readers catch their own
 * exceptions, log them and return an empty or null value. The snapshot is then still built, with
 * that field missing.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Providers.OperatingSystem
{
    using IXVEVO.TouchpointAnalyticsClient.Commons;
    using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
    using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
    using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
    using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;
    using IXVEVO.TouchpointAnalyticsClient.DataClasses.OperatingSystem;
    using Microsoft.Win32;
    using System;
    using System.Globalization;

    public class OperatingSystemProvider: Provider
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(OperatingSystemProvider));
        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE where GetOSReleaseId looks up the release name.
        /// </summary>
        private static string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";


        public virtual string ReadOSVersion()
        {
            try
            {
                return OSHelper.GetOSVersion();
            }
            catch (Exception ex)
            {
                string info = "Error reading CurrentBuild and UBRInfo from registry";
                LOG.Warn(info, ex);
                this.LogWindowsEventWarning(info + ex.Message, WindowsEventCodes.OsVersionReadError);
                // An empty string, not null, signals failure; CollectNewDataClasses treats it as
                // missing and moves on to the WMI and RtlGetVersion fallbacks.
                return string.Empty;
            }
        }

        public virtual int ReadSystemLocale()
        {
            var localeInfo = OSVersionInfo.GetSystemDefaultLCID();

            if (localeInfo >= 0)
            {
                // Convert.ToInt16 throws OverflowException for values above 32767;
                // CollectNewDataClasses catches it and leaves locale at 0, so the WMI fallback
                // runs.
                return Convert.ToInt16(localeInfo);
            }


            return 0;
        }

        protected virtual string GetOSType()
        {
            return SystemUtils.Is64BitOperatingSystem ? "64" : "32";
        }


        protected virtual string GetOSReleaseId()
        {
            var key = @"DisplayVersion";


            var releaseId = RegistryUtils.ReadValue<string>(RegistryHive.LocalMachine, CurrentVersionKey, key);

            // DisplayVersion is tried first; when it is absent or blank, ReleaseId is read
            // instead. key ends up naming the value actually used, so the log line reports its
            // source. Both may be empty, in which case the result is null or blank.
            if (string.IsNullOrWhiteSpace(releaseId))
            {
                key = @"ReleaseId";
                releaseId = RegistryUtils.ReadValue<string>(RegistryHive.LocalMachine, CurrentVersionKey, key);
            }

            this.LogWindowsEventInformation("OS release information is fetched from " + key + ": " + releaseId, WindowsEventCodes.OsReleaseToReadFromRegistry);

            return releaseId;
        }

        protected virtual int? GetOperatingSystemSKU(ProviderDataQuery wmiResult)
        {
            var propertyName = "OperatingSystemSKU";
            try
            {
                return wmiResult.ReadInt(propertyName);
            }
            catch (Exception ex)
            {
                LOG.Error("Error while Getting data from property '" + propertyName + "'.\nEx : " + ex);
                this.LogWindowsEventError("Error while Getting data from property '" + propertyName + "'.\nEx : " + ex, WindowsEventCodes.OsWmiError);
                // A failed read yields null, which the data class records as an absent SKU rather
                // than 0.
                return default(int?);
            }
        }

        protected virtual string GetWindowsID(ProviderDataQuery wmiResult)
        {
            var propertyName = "SerialNumber";
            try
            {
                return wmiResult.ReadString(propertyName);
            }
            catch (Exception ex)
            {
                LOG.Error("Error while Getting data from property '" + propertyName + "'.\nEx : " + ex);
                this.LogWindowsEventError("Error while Getting data from property '" + propertyName + "'.\nEx : " + ex, WindowsEventCodes.OsWmiError);
                return null;
            }
        }

        public override string Name => "OperatingSystem";
        public override Type DataClassType => typeof(OperatingSystemDataClass);
        public override WindowsEventCodes DefaultErrorCode => WindowsEventCodes.OsDataCollectionError;

        public override void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector)
        {
            ProviderDataQuery wmiResult;

            try
            {
                // Without a WMI result there is nothing to build, so no snapshot is collected for
                // this run.
                wmiResult = this.GetWmiQueryResult();
            }
            catch (Exception e)
            {
                var info = "Error while fetching values from WMI: " + e.Message;
                LOG.Warn(info, e);
                this.LogWindowsEventWarning(info + e.Message, WindowsEventCodes.OsWmiProviderNotCapable);
                return;
            }

            // Advanced once, before the first ReadString or ReadInt call below.
            wmiResult.MoveNext();

            var locale = 0;

            try
            {
                locale = this.ReadSystemLocale();
            }
            catch (Exception e)
            {
                var info = "Error while fetching values for Cultre: " + e.Message;
                LOG.Info(info, e);
                this.LogWindowsEventInformation(info + e.Message, WindowsEventCodes.OsReadCultureError);
            }
            finally
            {
                // 0 stands for "no locale yet", whether ReadSystemLocale threw or returned 0. WMI
                // reports Locale as a hex string, so "0409" parses to 1033.
                if (locale == 0)
                {
                    locale = int.Parse(wmiResult.ReadString("Locale"), NumberStyles.HexNumber);
                }
            }



            // The version is resolved in order: ReadOSVersion, then the WMI Version property, then
            // RtlGetVersion through OSVersionInfo. Each later source is used only when the earlier
            // one gave null or blank.
            var osVersion = this.ReadOSVersion();
            if (string.IsNullOrWhiteSpace(osVersion))
            {
                osVersion = wmiResult.ReadString("Version");
                try
                {
                    if (String.IsNullOrWhiteSpace(osVersion))
                    {
                        osVersion = OSVersionInfo.GetOSVersion();
                    }
                }
                catch (Exception e)
                {
                    var info = "Error while fetching values for OS Ver: " + e.Message;
                    LOG.Info(info, e);
                    this.LogWindowsEventInformation(info + e.Message, WindowsEventCodes.OsReadOsError);
                }
            }

            // DateTime is stamped with local time when the snapshot is built; the data class
            // leaves it out of its equality and hash.
            var current = new OperatingSystemDataClass
            {
                Manufacturer = wmiResult.ReadString("Manufacturer"),
                Name = wmiResult.ReadString("Caption"),
                Version = osVersion,
                Locale = locale,
                TimeZone = wmiResult.ReadInt("CurrentTimeZone"),
                BootDevice = wmiResult.ReadString("BootDevice"),
                LatestDotNetVersion = DotNetUtils.LatestVersion,
                WindowsID = this.GetWindowsID(wmiResult),
                OSType = this.GetOSType(),
                OperatingSystemSKU = this.GetOperatingSystemSKU(wmiResult),
                OSRelease = this.GetOSReleaseId(),
                DateTime = DateTime.Now
            };
            this.CollectIfNew(current, providerStateFile, dataClassCollector);
        }

        // Mockable
        protected virtual ProviderDataQuery GetWmiQueryResult()
        {
            // Returns every column of Win32_OperatingSystem; CollectNewDataClasses reads
            // Manufacturer, Caption, Version, Locale, CurrentTimeZone, BootDevice, SerialNumber
            // and OperatingSystemSKU from it.
            return new ProviderDataQuery("SELECT * FROM Win32_OperatingSystem");
        }
    }
}
