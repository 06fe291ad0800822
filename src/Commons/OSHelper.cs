/*
 * Builds the Windows version string from the CurrentVersion registry key, reading each part
 * through RegistryUtils from the 64-bit registry view.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;
    using Microsoft.Win32;

    public static class OSHelper
    {
        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// "major.minor.build.ubr" from the registry; empty where CurrentBuild is absent.
        /// </summary>
        public static string GetOSVersion()
        {
            var build = RegistryUtils.ReadValue<string>(RegistryHive.LocalMachine, CurrentVersionKey, "CurrentBuild");

            // Only CurrentBuild decides whether a version is returned at all; the numeric parts
            // are not checked.
            if (string.IsNullOrEmpty(build))
            {
                return string.Empty;
            }

            // With major 10, minor 0, build "19045" and UBR 3803 this gives "10.0.19045.3803"; an
            // absent number reads as default int 0, so a missing UBR gives "10.0.19045.0".
            return RegistryUtils.ReadValue<int>(RegistryHive.LocalMachine, CurrentVersionKey, "CurrentMajorVersionNumber") + "."
                   + RegistryUtils.ReadValue<int>(RegistryHive.LocalMachine, CurrentVersionKey, "CurrentMinorVersionNumber") + "."
                   + build + "." + RegistryUtils.ReadValue<int>(RegistryHive.LocalMachine, CurrentVersionKey, "UBR");
        }
    }
}
