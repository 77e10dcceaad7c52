/*
 * Reads the Windows version by calling ntdll's RtlGetVersion with a marshalled OSVERSIONINFOEX,
 * and falls back to Environment.OSVersion when that call fails.
 */
using System;
using System.Runtime.InteropServices;

namespace ConverterPC
{
    /// <summary>
    /// The real Windows version, which Environment.OSVersion hides from programs without a manifest
    /// </summary>
    public static class OSVersion
    {
        /// <summary>
        /// CharSet.Unicode makes szCSDVersion marshal as 128 UTF-16 characters, which fits the wide
        /// structure RtlGetVersion fills.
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
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        [DllImport("ntdll.dll")]
        private static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

        public static Version GetRealOSVersion()
        {
            OSVERSIONINFOEX info = new OSVERSIONINFOEX();
            // RtlGetVersion reads this size to tell which structure it was given, so it has to be
            // set before the call.
            info.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
            // A nonzero status means the call failed.
            if (RtlGetVersion(ref info) != 0)
            {
                return Environment.OSVersion.Version;
            }
            // Only major, minor and build are kept, so 10, 0 and 19045 give 10.0.19045.
            return new Version(info.dwMajorVersion, info.dwMinorVersion, info.dwBuildNumber);
        }
    }
}
