/*
 * Supplies the OS, runtime, processor, memory and drive details that
 * MetricCollector.CollectMachineData turns into the report's machine section.
 */
using System.Collections.Generic;

namespace NormeRex.Desktop.Performance
{
    public interface IMachineInfoProvider
    {
        string GetOSDescription();

        string GetNETFrameworkDescription();

        IEnumerable<CPUInfo> GetProcessors();

        IEnumerable<MemoryInfo> GetPhysicalMemory();

        DriveInfo GetDriveInfo(string driveName);
    }
}
