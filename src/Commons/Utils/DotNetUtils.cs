namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    using Microsoft.Win32;

    public static class DotNetUtils
    {
        /// <summary>
        /// The newest .NET Framework installed, or null.
        /// </summary>
        public static string LatestVersion => RegistryUtils.ReadValue<string>(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Version");
    }
}
