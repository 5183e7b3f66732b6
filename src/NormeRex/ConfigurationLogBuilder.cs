/*
 * Assembles a single comma-separated line describing the calling application and the machine it
 * runs on. Build appends fields in a fixed order. Each field is read through a TryGet wrapper, so
 * a failing source yields fallback text instead of an exception. Processor and memory rows come
 * from WMI queries, one fragment per returned object, and sizes pass through FormatSize to pick a
 * unit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace NormeRex;

public static class ConfigurationLogBuilder
{
    private const string CurrentVersionRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

    public static string Build()
    {
        var builder = new StringBuilder();

        // Read in the public entry point, so the version, name and drive describe the assembly
        // whose method called Build.
        var callingAssembly = System.Reflection.Assembly.GetCallingAssembly();
        
        builder.Append($"App version: {callingAssembly.GetName().Version}");
        builder.Append(", App name: " + callingAssembly.GetName().Name);
        builder.Append(", OC: " + GetOsDescription() + GetOsArchitecture());
        builder.Append($", OC culture: {CultureInfo.CurrentCulture}");
        builder.Append(", .NET version: " + TryGetOrNotAvailable(() => RuntimeInformation.FrameworkDescription));

        // Each WMI fragment already starts with ", ", so appended rows continue the line; on
        // failure the single fallback item is appended.
        builder.AppendMany(TryGet(GetProcessorDescriptions, ", CPU unavailable"));

        builder.AppendMany(TryGet(GetPhysicalMemoryDescriptions, ", Physical Memory unavailable"));

        builder.Append(TryGet(() => GetDriveDescription(callingAssembly.Location), ", Drive unavailable"));

        return builder.ToString();
    }

    private static string GetOsArchitecture()
    {
        return TryGetOrNotAvailable(ReadOsArchitecture);
    }

    private static string GetOsDescription()
    {
        return TryGetOrNotAvailable(() =>
        {
            // A missing or non-numeric registry value throws inside the lambda, and the field
            // becomes "N/A". Builds 22000 and above get fixed text instead of OSDescription.
            if (GetWindowsBuildNumber() >= 22000)
            {
                return "Microsoft Windows 11";
            }

            return RuntimeInformation.OSDescription;
        });
    }

    private static int GetWindowsBuildNumber()
    {
        return Int32.Parse(Registry.GetValue(CurrentVersionRegistryKey, "CurrentBuildNumber", "").ToString(), CultureInfo.InvariantCulture);
    }

    private static IEnumerable<string> TryGet(Func<IEnumerable<string>> getter, string fallback = null)
    {
        // ToList forces the lazy iterator to run inside the try block; without it, WMI errors
        // would surface later in AppendMany, outside any catch. A null fallback becomes one empty
        // string.
        return TryGet<IEnumerable<string>>(() => getter().ToList(), new[] { fallback ?? "" });
    }

    private static string TryGetOrNotAvailable(Func<string> getter)
    {
        return TryGet(getter, "N/A");
    }

    private static T TryGet<T>(Func<T> getter, T fallback = null) where T : class
    {
        try
        {
            return getter();
        }
        catch
        {
            return fallback;
        }
    }

    private static IEnumerable<string> GetProcessorDescriptions()
    {
        using (var searcher = new ManagementObjectSearcher("select * from Win32_Processor"))
        {
            foreach (ManagementObject managementObject in searcher.Get())
            {
                yield return $", {managementObject["Name"]} ({managementObject["Manufacturer"]}), Clock Speed: {managementObject["MaxClockSpeed"]}";
            }
        }
    }

    private static IEnumerable<string> GetPhysicalMemoryDescriptions()
    {
        using (var searcher = new ManagementObjectSearcher("select * from Win32_PhysicalMemory"))
        {
            foreach (ManagementObject managementObject in searcher.Get())
            {
                // The unboxing cast requires Capacity to be boxed as ulong; any other type throws,
                // and the caller's TryGet turns that into the fallback text.
                yield return $", {managementObject["Name"]} ({managementObject["Manufacturer"]}), Capacity: {FormatSize((ulong)managementObject["Capacity"])}b";
            }
        }
    }

    private static string GetDriveDescription(string path)
    {
        // Keeps the text before the first colon as the drive name, e.g. C:\App\NormeRex.dll gives
        // C.
        var drive = new DriveInfo(path.Split([':'])
            .First());

        return $", {FormatSize(drive.AvailableFreeSpace)} of {FormatSize(drive.TotalSize)} available on drive {drive.Name}";
    }

    private static string FormatSize(ulong size)
    {
        return FormatSize((long) size);
    }

    private static string FormatSize(long size)
    {
        // Divides by 1024 per step until the value is under 1024, e.g. 1536 gives 1.50KB and
        // 5368709120 gives 5.00GB; GB is the largest unit.
        double value = size;

        if (value < 1024) // everything under 1KiB gets listed in bytes 
        {
            return $"{value:F0}B";
        }

        value /= 1024;

        if (value < 1024) // everything under 1MiB gets listed in KiB
        {
            return $"{value:F2}KB";
        }

        value /= 1024;

        if (value < 1024) // everything under 1GiB gets listed in MiB
        {
            return $"{value:F2}MB";
        }

        value /= 1024;

        return $"{value:F2}GB";
    }

    internal static string ReadOsArchitecture()
    {
        return RuntimeInformation.OSArchitecture.ToString();
    }
}
