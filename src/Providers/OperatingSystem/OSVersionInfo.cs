/*
 * Reads the Windows version straight from ntdll's RtlGetVersion and exposes kernel32's default
 * system locale. GetOSVersion loads ntdll, looks up the export by name, wraps the pointer in a
 * delegate, fills an OSVERSIONINFOEX in place and formats it as major.minor.build. It returns null
 * when the library or the export cannot be found.
 */
using System;
using System.Runtime.InteropServices;

namespace IXVEVO.TouchpointAnalyticsClient.Providers.OperatingSystem
{
    public class OSVersionInfo
    {
        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr LoadLibrary(string libraryName);

        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr GetProcAddress(
            IntPtr hModule,
            string procedureName);

        [DllImport("kernel32.dll")]
        public static extern uint GetSystemDefaultLCID();

        /// <summary>
        /// Takes the struct by ref so the native function writes the version fields into the
        /// caller's instance.
        /// </summary>
        private delegate void RtlGetVersion_FuncDelegate(ref OSVERSIONINFOEX ip);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        public static string GetOSVersion()
        {
            IntPtr ntdllHandle = LoadLibrary("ntdll");

            if (ntdllHandle != IntPtr.Zero)
            {
                IntPtr rtlGetVersionAddress = GetProcAddress(ntdllHandle, "RtlGetVersion");

                if (rtlGetVersionAddress != IntPtr.Zero)
                {
                    RtlGetVersion_FuncDelegate RtlGetVersion = (RtlGetVersion_FuncDelegate) Marshal.GetDelegateForFunctionPointer(
                        rtlGetVersionAddress,
                        typeof(RtlGetVersion_FuncDelegate));

                    if (RtlGetVersion != null)
                    {
                        // The size field must hold the struct's byte size before the call, because
                        // the native API uses it to tell which structure layout it was given.
                        OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX
                        {
                            dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX))
                        };

                        RtlGetVersion(ref osVersionInfo);

                        var versionBuilder = new System.Text.StringBuilder();

                        // For major 10, minor 0 and build 19045 the result is "10.0.19045".
                        versionBuilder.Append(osVersionInfo.dwMajorVersion);
                        versionBuilder.Append(".");
                        versionBuilder.Append(osVersionInfo.dwMinorVersion);
                        versionBuilder.Append(".");
                        versionBuilder.Append(osVersionInfo.dwBuildNumber);
                        FreeLibrary(ntdllHandle);
                        return versionBuilder.ToString();
                    }
                }
            }

            FreeLibrary(ntdllHandle);

            return null;
        }

        /// <summary>
        /// The sequential Unicode layout with a 128-character inline string mirrors the native
        /// wide-character structure; field order and sizes must not change, or the native call
        /// writes into the wrong fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }
    }
}
