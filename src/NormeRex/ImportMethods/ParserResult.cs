using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods
{
    /// <summary>
    /// Immutable holder for what a parser produced from one file; every value is stored as passed,
    /// including null.
    /// </summary>
    public class ParserResult
    {
        readonly NormeRex.Data.SupportedMeasurements supportedMeasurements;

        readonly NormeRex.Data.Pmc.Containers<double> containers;

        readonly NormeRex.Data.Pmc.FieldContainers fieldContainers;

        /// <summary>
        /// The array is handed out as is, so a caller that edits it changes the content this result
        /// reports.
        /// </summary>
        readonly string[] containerIds;

        /// <summary>
        /// The metadata array is exposed by reference like the ids, and is also not validated on
        /// construction.
        /// </summary>
        readonly NormeRex.PlugIns.ImportMethod.MetaData[] metaData;
        public ParserResult(
            NormeRex.Data.SupportedMeasurements supportedMeasurements,
            NormeRex.Data.Pmc.Containers<double> containers,
            NormeRex.Data.Pmc.FieldContainers fieldContainers,
            string[] containerIds,
            NormeRex.PlugIns.ImportMethod.MetaData[] metaData
            )
        {
            // No argument is checked here, so each property can return null when the parser passed
            // null.
            this.supportedMeasurements = supportedMeasurements;
            this.containers = containers;
            this.fieldContainers = fieldContainers;
            this.containerIds = containerIds;
            this.metaData = metaData;
        }

        /// <summary>
        /// Gets the supported measurements for this file.
        /// </summary>
        public NormeRex.Data.SupportedMeasurements SupportedMeasurements => supportedMeasurements;

        /// <summary>
        /// Gets the containers for this file.
        /// </summary>
        public NormeRex.Data.Pmc.Containers<double> Containers => containers;

        /// <summary>
        /// Gets the field containers for this file.
        /// </summary>
        public NormeRex.Data.Pmc.FieldContainers FieldContainers => fieldContainers;

        /// <summary>
        /// Gets all container numbers as strings.
        /// </summary>
        public string[] ContainerIds => containerIds;

        /// <summary>
        /// Gets the metadata the parser collected, in the order given.
        /// </summary>
        public NormeRex.PlugIns.ImportMethod.MetaData[] MetaData => metaData;
    }
}
