/*
 * Reports operating system details for the desktop application: product name, release, build,
 * architecture and a runtime description. Most values are read from the Windows NT CurrentVersion
 * registry key under LocalMachine. The helper tries the 32-bit registry view first, then the
 * 64-bit view, then the default view, and the first value found wins. A missing key or value gives
 * null rather than an exception.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    public static class SystemInformation
    {
        public static bool IsWindows10()
        {
            // https://docs.microsoft.com/en-us/windows/desktop/api/winver/nf-winver-getfileversioninfosizea

            // Instead of GetFileVersionInfoSize:
            // http://msdn.microsoft.com/en-us/library/ms724831.aspx or http://msdn.microsoft.com/en-us/library/ms724826.aspx

            var windows10VersionMarkers = new string[] { "10" };

            var windowsVersion = GetOperatingSystemProductName();

            if (windowsVersion != null)
                return windows10VersionMarkers.Any(windowsVersion.Contains);

            return false;
        }

        public static string GetOperatingSystemProductName()
        {
            // https://docs.microsoft.com/en-us/windows/desktop/api/winver/nf-winver-getfileversioninfosizea

            return GetRegistryString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
        }

        public static string GetOperatingSystemDescription()
        {
            // OSDescription is a free-form runtime string, not read from the registry, so its
            // format can differ from the registry-based methods.
            return System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        }

        public static string GetOperatingSystemVersion()
        {
            // https://docs.microsoft.com/en-us/windows/desktop/api/winver/nf-winver-getfileversioninfosizea

            // Instead of GetFileVersionInfoSize:
            // http://msdn.microsoft.com/en-us/library/ms724831.aspx or http://msdn.microsoft.com/en-us/library/ms724826.aspx

            return GetRegistryString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId");
        }

        public static string GetOperatingSystemBuildVersion()
        {
            // https://docs.microsoft.com/en-us/windows/desktop/api/winver/nf-winver-getfileversioninfosizea

            // Instead of GetFileVersionInfoSize:
            // http://msdn.microsoft.com/en-us/library/ms724831.aspx or http://msdn.microsoft.com/en-us/library/ms724826.aspx

            var build = GetRegistryString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber");
            var updateBuildRevision = GetRegistryString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "UBR");

            // A missing value concatenates as an empty string, so build "19045" with no UBR gives
            // "19045." rather than null.
            return build + "." + updateBuildRevision;
        }

        public static string GetOperatingSystemArchitectureDescription()
        {
            // This tests the bitness of the operating system, not of the current process, so a
            // 32-bit process on a 64-bit system still reports "64-bit".
            if (Environment.Is64BitOperatingSystem)
                return "64-bit";

            return "32-bit";
        }

        public static string GetOperatingSystemArchitecture()
        {
            // Returns the Architecture enum name, such as "X64" or "Arm64".
            return RuntimeInformation.OSArchitecture.ToString();
        }

        // https://stackoverflow.com/questions/25849980/how-to-access-both-the-32-and-64-bit-registries-from-a-32-bit-application-on-a-6

        private static string GetRegistryString(string registryLocation, string key)
        {
            // The ?? chain moves on to the next view only when the previous one yields null,
            // meaning the key or value is absent in that view.
            return GetRegistryString(RegistryView.Registry32, registryLocation, key)
                ?? GetRegistryString(RegistryView.Registry64, registryLocation, key)
                ?? GetRegistryString(RegistryView.Default, registryLocation, key);
        }

        private static string GetRegistryString(RegistryView registryView, string registryLocation, string key)
        {
            var localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);

            // OpenSubKey opens the key read-only and returns null when the key is absent in this
            // view.
            var windowsVersionKey = localMachineKey.OpenSubKey(registryLocation);

            if (windowsVersionKey == null)
                return null;

            // GetValue returns null for a missing value; numeric values such as a DWORD are turned
            // into their decimal text by ToString.
            var buildValue = windowsVersionKey.GetValue(key);
            if (buildValue != null)
                return buildValue.ToString();
            return null;
        }
    }
}
