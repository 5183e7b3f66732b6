/*
 * Holds the outcome of an import: on success, the measurements, containers, optional metadata and
 * raw text with Success true; on failure, only an error message with Success false.
 */
namespace NormeRex.Data.Roslyn
{
    using NormeRex.Data.Xml;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>Import data class used in script</summary>
    [Serializable]
    public class EventImportResult
    {
        public EventImportResult(SupportedMeasurements measurements, Pmc.Containers<double> containers, IEnumerable<MetaDataData> metaData = null, string rawData = "")
        {
            Measurements = measurements;
            Containers = containers;
            // The sequence is copied into an array once, so later changes to the source are not
            // seen; a null sequence stays null.
            MetaData = metaData?.ToArray();
            RawData = rawData;
            Success = true;
        }

        public EventImportResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
            Success = false;
        }

        public SupportedMeasurements Measurements { get; }
        public Pmc.Containers<double> Containers { get; }
        public MetaDataData[] MetaData { get; }
        public string RawData { get; }
        public string ErrorMessage { get; }
        public bool Success { get; }
    }
}
