/*
 * Mutable holder that groups the parts of one measurement import: measurement definitions, parsed
 * double containers, metadata, raw text and container ids.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Raw
{
    internal class MeasurementsImportData
    {
        public SupportedMeasurements Measurements { get; set; }

        public Containers<double> Containers { get; set; }

        public IReadOnlyList<MetaData> Meta { get; set; }

        public string RawData { get; set; }

        public string[] ContainerIds { get; set; }
    }
}
