/*
 * Reads machine details from the .NET runtime, WMI queries and System.IO.DriveInfo. Every public
 * method routes its work through Safe, so any exception turns into a fallback instead of reaching
 * the caller. Text and drive lookups fall back to null, and the processor and memory lists fall
 * back to empty sequences. The WMI iterators are materialized with ToList inside Safe, so their
 * failures are caught there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using DriveInfo = NormeRex.Desktop.Performance.DriveInfo;
using DriveInfoX = System.IO.DriveInfo;

namespace NormeRex.Desktop.Performance
{
    internal class MachineInfoProvider : IMachineInfoProvider
    {
        /// <summary>
        /// If either part fails, Safe returns null and the concatenation treats it as empty. For
        /// example, a failed description still gives " (X64)".
        /// </summary>
        public string GetOSDescription()
            => Safe(() => RuntimeInformation.OSDescription) + " (" + Safe(() => RuntimeInformation.OSArchitecture.ToString()) + ")";

        public string GetNETFrameworkDescription()
            => Safe(() => RuntimeInformation.FrameworkDescription);

        /// <summary>
        /// ToList runs the lazy iterator inside the try. Without it, WMI errors would surface later
        /// at the caller's enumeration, outside Safe.
        /// </summary>
        public IEnumerable<CPUInfo> GetProcessors()
            => Safe<IEnumerable<CPUInfo>>(() => GetCpuInfoUnsafe().ToList(), Enumerable.Empty<CPUInfo>());

        private static IEnumerable<CPUInfo> GetCpuInfoUnsafe()
        {
            using (var win32Proc = new ManagementObjectSearcher("select * from Win32_Processor"))
            {
                foreach (var ar in win32Proc.Get())
                {
                    // Unboxing needs MaxClockSpeed to be stored as uint, or it throws
                    // InvalidCastException. Safe then turns that exception into an empty list.
                    yield return new CPUInfo(
                        $"{ar["Name"]}"
                        , $"{ar["Manufacturer"]}"
                        , (short)(uint)ar["MaxClockSpeed"]);
                }
            }
        }

        public IEnumerable<MemoryInfo> GetPhysicalMemory()
            => Safe<IEnumerable<MemoryInfo>>(() => GetPhysicalMemoryUnsafe().ToList(), Enumerable.Empty<MemoryInfo>());

        private static IEnumerable<MemoryInfo> GetPhysicalMemoryUnsafe()
        {
            using (var win32Memory = new ManagementObjectSearcher("select * from Win32_PhysicalMemory"))
            {
                foreach (var ar in win32Memory.Get())
                {
                    // Capacity must unbox as ulong (bytes). Any failure empties the whole list,
                    // not just that one module.
                    yield return new MemoryInfo(
                        $"{ar["Name"]}"
                        , $"{ar["Manufacturer"]}"
                        , (ulong)ar["Capacity"]);
                }
            }
        }

        public DriveInfo GetDriveInfo(string driveName) => Safe(() => GetDriveInfoUnsafe(driveName));

        private static DriveInfo GetDriveInfoUnsafe(string entryLocation)
        {
            // Keeps only the text before the first colon, so "C:\" becomes "C", which
            // System.IO.DriveInfo accepts as a drive letter. TotalSize throws when the drive is
            // not ready, and Safe then returns null.
            var x = new DriveInfoX(entryLocation.Split(':').First());

            return new DriveInfo(x.Name, x.TotalSize, x.AvailableFreeSpace);
        }

        /// <summary>
        /// Catches every exception type. The class constraint allows null as the default fallback.
        /// </summary>
        private T Safe<T>(Func<T> func, T fallback = null) where T : class
        {
            try { return func(); }
            catch { return fallback; }
        }
    }
}
