/*
 * Immutable record of one memory module. Capacity is in bytes and is formatted later by
 * BinarySizeFormatter.
 */
namespace NormeRex.Desktop.Performance
{
    public class MemoryInfo
    {
        public MemoryInfo(string name, string manufacturer, ulong capacity)
        {
            this.Name = name;
            this.Manufacturer = manufacturer;
            this.Capacity = capacity;
        }

        public string Name { get; }

        public string Manufacturer { get; }

        public ulong Capacity { get; }
    }
}
