/*
 * Reports whether the operating system, not the current process, is 64-bit.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    using System;

    public static class SystemUtils
    {
        public static bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;
    }
}
