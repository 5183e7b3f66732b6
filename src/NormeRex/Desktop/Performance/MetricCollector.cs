/*
 * Accumulates a performance report: the timestamp is fixed at construction, and machine data is
 * added on demand. Application settings and metrics are kept in dictionaries until Export. Export
 * rebuilds the Application and Metrics sections from those dictionaries on each call, then returns
 * a deep copy made by XML round-tripping. Later changes therefore never alter a report already
 * returned. The Set methods and CollectMachineData may be called in any order before Export.
 * Machine stays null until CollectMachineData runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Performance
{
    public class MetricCollector : IMetricCollector
    {
        /// <summary>
        /// Internal report that Export refreshes and copies. It is never handed out directly.
        /// </summary>
        private readonly ApplicationPerformanceReport _report = new ApplicationPerformanceReport();
        /// <summary>
        /// Keyed by metric id. Setting an id again replaces its value.
        /// </summary>
        private readonly Dictionary<string, double> _metrics = new Dictionary<string, double>();
        private readonly Dictionary<string, string> _appArguments = new Dictionary<string, string>();
        private string _appName;
        private Version _appVersion;

        /// <summary>
        /// Subclasses can supply another provider. Returning null makes CollectMachineData throw.
        /// </summary>
        protected virtual IMachineInfoProvider MachineInfoProvider { get; } = new MachineInfoProvider();

        public MetricCollector()
        {
            // Without TimestampSpecified, XmlSerializer omits Timestamp, and the Export copy would
            // lose it. The time recorded is local.
            this._report.TimestampSpecified = true;
            this._report.Timestamp = DateTime.Now;
        }

        public void CollectMachineData()
        {
            if (this.MachineInfoProvider == null)
            {
                throw new InvalidOperationException($"The {nameof(IMachineInfoProvider)} is not specified in this implementation.");
            }

            // Each call replaces the whole machine section with fresh readings.
            _report.Machine = new Machine
            {
                OS = this.MachineInfoProvider.GetOSDescription().Trim(),
                NETFramework = this.MachineInfoProvider.GetNETFrameworkDescription(),
                CPU = GetCPUData(this.MachineInfoProvider),
                Memory = GetMemoryData(this.MachineInfoProvider),
                SystemDriveSpace = GetDriveInfo(this.MachineInfoProvider)
            };
        }

        /// <summary>
        /// One MemoryModule per module, e.g. 8589934592 bytes becomes "8.00GB". An empty provider
        /// list yields an empty array.
        /// </summary>
        private Memory GetMemoryData(IMachineInfoProvider machineInfoProvider)
            => new Memory
            {
                Module = machineInfoProvider
                    .GetPhysicalMemory()
                    .Select(ram => new MemoryModule
                    {
                        Description = ram.Name.Trim() + " (" + ram.Manufacturer + ")",
                        Capacity = BinarySizeFormatter.Format(ram.Capacity)
                    })
                    .ToArray()
            };

        private static CPU GetCPUData(IMachineInfoProvider machineInfoProvider)
        {
            // Only the first processor is reported. If there is none, the CPU section stays null
            // and is left out.
            var cpu = machineInfoProvider.GetProcessors().FirstOrDefault();
            if (cpu == null)
            {
                return null;
            }

            return new CPU
            {
                Description = cpu.Name.Trim() + " (" + cpu.Manufacturer + ")",
                ClockSpeedSpecified = true,
                ClockSpeed = cpu.MaxClockSpeed
            };

        }

        private SystemDriveSpace GetDriveInfo(IMachineInfoProvider machineInfoProvider)
        {
            // Root of the Windows system directory, e.g. "C:\". A null drive result leaves
            // SystemDriveSpace null.
            var systemPathRoot = Path.GetPathRoot(Environment.SystemDirectory);
            var systemDrive = machineInfoProvider.GetDriveInfo(systemPathRoot);
            if (systemDrive == null)
            {
                return null;
            }

            return new SystemDriveSpace
            {
                Total = BinarySizeFormatter.Format(systemDrive.TotalSpace),
                Available = BinarySizeFormatter.Format(systemDrive.AvailableFreeSpace)
            };
        }

        public void SetApplication(string name, Version version = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The application name must be a non-empty string.", nameof(name));
            }

            this._appName = name;
            this._appVersion = version;
        }

        public void SetApplicationArgument(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The argument name must be a non-empty string.", nameof(name));
            }

            // A repeated name overwrites the earlier value, and a null value is stored as is.
            _appArguments[name] = value;
        }

        public void SetMetricValue(string id, double value)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("The ID must be a non-empty string.", nameof(id));
            }

            _metrics[id] = value;
        }

        public ApplicationPerformanceReport Export()
        {
            // Both sections are rebuilt from the current dictionaries, so a later Export reflects
            // any values set since.
            BuildApplicationModel();
            BuildMetricsModel();

            return Clone(_report);
        }

        private ApplicationPerformanceReport Clone(ApplicationPerformanceReport original)
        {
            var serializer = new XmlSerializer(typeof(ApplicationPerformanceReport));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, original);
                // Rewinds so Deserialize reads from the start of what was just written.
                stream.Seek(0, SeekOrigin.Begin);
                return (ApplicationPerformanceReport)serializer.Deserialize(stream);
            }
        }

        private void BuildApplicationModel()
            => this._report.Application = new Application
            {
                Name = _appName,
                Version = _appVersion?.ToString(),
                Argument = this._appArguments.Select(arg => new ApplicationArgument
                {
                    Name = arg.Key,
                    Value = arg.Value
                })
                .ToArray()
            };

        private void BuildMetricsModel()
            => this._report.Metrics = this._metrics
                .Select(p => new Metric()
                {
                    Id = p.Key,
                    Value = p.Value
                })
                .ToArray();
    }
}
