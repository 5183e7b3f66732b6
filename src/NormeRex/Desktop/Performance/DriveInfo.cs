/*
 * Immutable snapshot of one drive's name and sizes in bytes. MetricCollector formats the two sizes
 * with BinarySizeFormatter.
 */
namespace NormeRex.Desktop.Performance
{
    public class DriveInfo
    {
        public DriveInfo(string name, long totalSpace, long availableFreeSpace)
        {
            this.Name = name;
            this.TotalSpace = totalSpace;
            this.AvailableFreeSpace = availableFreeSpace;
        }

        public string Name { get; }

        public long TotalSpace { get; }

        public long AvailableFreeSpace { get; }
    }
}
