/*
 * Holds the outcome of an event import. A success holds measurements, containers, metadata and raw
 * data, while a failure holds only an error message. Callers read Success to know which set of
 * properties is filled.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Scripts
{
    [System.Serializable]
    public class EventImportResult
    {
        public EventImportResult(SupportedMeasurements measurements, Containers<double> containers, IEnumerable<MetaDataData> metaData = null, string rawData = "")
        {
            Measurements = measurements;
            Containers = containers;
            // Null metadata becomes an empty array and any sequence is copied into an array once,
            // so MetaData is never null on success.
            MetaData = metaData == null? new MetaDataData[0] : metaData.ToArray();
            RawData = rawData;
            Success = true;
        }

        /// <summary>
        /// The failure path leaves Measurements, Containers and MetaData null.
        /// </summary>
        public EventImportResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
            Success = false;
        }

        public SupportedMeasurements Measurements { get; }
        public Containers<double> Containers { get; }
        public MetaDataData[] MetaData { get; }
        public string RawData { get; }
        public string ErrorMessage { get; }
        public bool Success { get; }
    }
}
