/*
 * Runs OperatingSystemProvider end to end against fakes that environment variables select: a WMI
 * repository file read by the Management stub, a Mono registry, a Mono local event log and the C
 * locale. Each test gets its own folder under a shared temporary root, while the registry folder
 * under that root is shared by every test in the run. The test class is its own collector.
 * CollectOnce rewrites the WMI file from os, clears the list and runs one collection. The tests
 * assert on the collected snapshot and on event log entries carrying WindowsEventCodes ids.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Tests
{
    using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
    using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
    using IXVEVO.TouchpointAnalyticsClient.DataClasses.OperatingSystem;
    using IXVEVO.TouchpointAnalyticsClient.Providers.OperatingSystem;
    using Microsoft.Win32;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Xunit;

    /// <summary>
    /// Runs the provider on a WMI repository file, a Mono registry, a Mono event log and a locale
    /// of the tests' own.
    /// </summary>
    public class OperatingSystemProviderTests : IDataClassCollector
    {
        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        /// <summary>
        /// Static, so every test instance in one run shares this root and with it the registry kept
        /// under it.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "os-provider-tests-" + Guid.NewGuid().ToString("N"));

        private readonly List<DataClass> collected = new List<DataClass>();
        private readonly ProviderStateFile stateFile;
        /// <summary>
        /// The Win32_OperatingSystem instance that tests edit before CollectOnce; Locale is WMI's
        /// hexadecimal string, and "0407" becomes 1031.
        /// </summary>
        private readonly JObject os = new JObject
        {
            ["Manufacturer"] = "Microsoft Corporation", ["Caption"] = "Microsoft Windows 10 Pro", ["Version"] = "10.0.19045", ["Locale"] = "0407",
            ["CurrentTimeZone"] = 60, ["BootDevice"] = @"\Device\HarddiskVolume1", ["SerialNumber"] = "00330-80000-00000-AA123", ["OperatingSystemSKU"] = 48
        };

        public OperatingSystemProviderTests()
        {
            var folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Environment variables are process-wide, so each constructor points them at this
            // test's folder before any provider call.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(folder, "eventlog"));
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", Path.Combine(folder, "wmi.json"));
            // LC_ALL is cleared so that LANG alone sets the locale; C.UTF-8 yields no native
            // locale, so the provider falls back to WMI's Locale.
            Environment.SetEnvironmentVariable("LC_ALL", null);
            Environment.SetEnvironmentVariable("LANG", "C.UTF-8");
            this.stateFile = new ProviderStateFile(Path.Combine(folder, "OperatingSystem.json"));

            // Registry values from which the tests expect version 10.0.19045.3803 and release
            // 22H2; ReleaseId 2009 takes over once DisplayVersion is deleted.
            using (var key = Registry.LocalMachine.CreateSubKey(CurrentVersionKey))
            {
                key.SetValue("CurrentMajorVersionNumber", 10);
                key.SetValue("CurrentMinorVersionNumber", 0);
                key.SetValue("CurrentBuild", "19045");
                key.SetValue("UBR", 3803);
                key.SetValue("DisplayVersion", "22H2");
                key.SetValue("ReleaseId", "2009");
            }

            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                // Becomes the snapshot's LatestDotNetVersion.
                key.SetValue("Version", "4.8.04084");
            }
        }

        /// <summary>
        /// The provider hands each snapshot it collects to this method.
        /// </summary>
        void IDataClassCollector.Collect(DataClass dataClass) => this.collected.Add(dataClass);

        private OperatingSystemDataClass CollectOnce()
        {
            // The WMI file is rewritten on each call so edits to os take effect, but the state
            // file is kept, so an unchanged second call collects nothing.
            File.WriteAllText(Environment.GetEnvironmentVariable("WMI_REPOSITORY"), new JObject { ["Win32_OperatingSystem"] = new JArray(this.os) }.ToString());
            this.collected.Clear();
            new OperatingSystemProvider().CollectNewDataClasses(this.stateFile, this);
            // SingleOrDefault gives null when nothing was collected and throws if more than one
            // snapshot was.
            return (OperatingSystemDataClass) this.collected.SingleOrDefault();
        }

        /// <summary>
        /// Scans this test's whole Application log for an entry of the given type and id, so
        /// entries from any earlier call in the same test also count.
        /// </summary>
        private static bool Logged(EventLogEntryType type, long code) =>
            new EventLog("Application").Entries.Cast<EventLogEntry>().Any(entry => entry.EntryType == type && entry.InstanceId == code);

        [Fact]
        public void CollectsASnapshotOnlyWhenItDiffersFromTheStateFile()
        {
            var snapshot = this.CollectOnce();

            // Locale 1031 comes from WMI's "0407" because C.UTF-8 gives no native locale; OSType
            // follows the machine's bitness.
            Assert.Equal("Microsoft Corporation; Microsoft Windows 10 Pro; 10.0.19045.3803; 1031; 60; \\Device\\HarddiskVolume1; 4.8.04084; 00330-80000-00000-AA123; "
                         + (Environment.Is64BitOperatingSystem ? "64" : "32") + "; 48; 22H2", snapshot.ToString());
            Assert.True(Logged(EventLogEntryType.Information, 7706));
            // The same WMI data again equals the stored snapshot, so nothing is collected.
            Assert.Null(this.CollectOnce());

            this.os["Caption"] = "Microsoft Windows 10 Enterprise";
            // A changed caption differs from the stored snapshot, so it is collected again.
            Assert.Equal("Microsoft Windows 10 Enterprise", this.CollectOnce().Name);
        }

        [Fact]
        public void AWmiFailureCollectsNothingAndWritesAWarning()
        {
            // No WMI file has been written here, so the stub throws, and the provider is expected
            // to collect nothing and log warning 7701.
            new OperatingSystemProvider().CollectNewDataClasses(this.stateFile, this);

            Assert.Empty(this.collected);
            Assert.True(Logged(EventLogEntryType.Warning, 7701));
        }

        [Fact]
        public void LocaleIsTheNativeOneElseWmisHexLocale()
        {
            Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
            // fr_FR gives the native id 0x040C, which wins over WMI's "0407".
            Assert.Equal(0x040C, new OperatingSystemProvider().ReadSystemLocale());
            Assert.Equal(0x040C, this.CollectOnce().Locale);

            Environment.SetEnvironmentVariable("LANG", "C.UTF-8");
            Assert.Equal(1031, this.CollectOnce().Locale);
        }

        [Fact]
        public void VersionAndReleaseFallBackWhenTheRegistryLacksThem()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(CurrentVersionKey))
            {
                // With CurrentBuild gone, Version is expected to fall back to WMI's "10.0.19045";
                // with DisplayVersion gone, OSRelease comes from ReleaseId.
                key.DeleteValue("CurrentBuild");
                key.DeleteValue("DisplayVersion");
            }

            var snapshot = this.CollectOnce();
            Assert.Equal("10.0.19045", snapshot.Version);
            Assert.Equal("2009", snapshot.OSRelease);

            // With WMI's Version empty as well, the value must come from
            // OSVersionInfo.GetOSVersion.
            this.os["Version"] = "";
            Assert.Equal(OSVersionInfo.GetOSVersion(), this.CollectOnce().Version);
        }

        [Fact]
        public void AFailedSerialNumberOrSkuReadLeavesThatFieldNull()
        {
            // Reading a removed property makes the stub's indexer throw; the provider must log
            // error 7702 and leave those fields null.
            this.os.Remove("SerialNumber");
            this.os.Remove("OperatingSystemSKU");

            var snapshot = this.CollectOnce();
            Assert.Null(snapshot.WindowsID);
            Assert.Null(snapshot.OperatingSystemSKU);
            Assert.True(Logged(EventLogEntryType.Error, 7702));
        }

        [Fact]
        public void GetOSVersionGivesTheKernelRelease()
        {
            // Expects the leading major.minor.patch of the kernel release, for example "6.5.0"
            // from "6.5.0-14-generic".
            Assert.Equal(Regex.Match(File.ReadAllText("/proc/sys/kernel/osrelease"), @"^\d+\.\d+\.\d+").Value, OSVersionInfo.GetOSVersion());
        }
    }
}
