/*
 * Immutable description of one processor, filled from WMI by MachineInfoProvider.
 */
namespace NormeRex.Desktop.Performance
{
    public class CPUInfo
    {
        public CPUInfo(string name, string manufacturer, short maxClockSpeed)
        {
            this.Name = name;
            this.MaxClockSpeed = maxClockSpeed;
            this.Manufacturer = manufacturer;
        }

        public string Name { get; }

        public string Manufacturer { get; }

        public short MaxClockSpeed { get; }

        /// <summary>
        /// Produces text shaped like "Name (Manufacturer), 3400MHz". MetricCollector builds its own
        /// description text and does not call this.
        /// </summary>
        public override string ToString()
            => string.Format("{0} ({1}), {2}MHz", this.Name, this.Manufacturer, this.MaxClockSpeed);
    }
}
