/*
 * Assembles an assay's configuration from parameters and supported measurements, always building
 * the base layout from user layout 0. One Create overload parses the default raw data into
 * containers. The other takes containers and raw text from the caller. Both hand off to a private
 * constructor that stores the parts and derives the field containers last. The run details built
 * here carry only a transform number, one empty table row and a raw-data block whose text is
 * either given or formatted from the containers.
 */
using System;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Rack;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Assays
{
    public class AssayConfiguration
    {
        private readonly ConfigParameters _parameters;
        private readonly SupportedMeasurements _measurements;
        private readonly BaseLayout _baseLayout;
        private readonly AssayRunDetails _runDetails;
        private readonly Containers<double> _containers;
        private readonly FieldContainers _fieldContainers;

        private AssayConfiguration(ConfigParameters parameters, SupportedMeasurements measurements, BaseLayout baseLayout, Containers<double> containers, AssayRunDetails runDetails)
        {
            _parameters = parameters;
            _measurements = measurements;
            _baseLayout = baseLayout;
            _runDetails = runDetails;
            _containers = containers;
            // This must stay after the other assignments, because CreateFieldContainers reads
            // Parameters, Measurements and Containers through their properties.
            _fieldContainers = CreateFieldContainers();
        }

        public ConfigParameters Parameters => _parameters;
        public SupportedMeasurements Measurements => _measurements;
        public BaseLayout BaseLayout => _baseLayout;
        public AssayRunDetails RunDetails => _runDetails;
        public Containers<double> Containers => _containers;
        public FieldContainers FieldContainers => _fieldContainers;

        public static AssayConfiguration Create(ConfigParameters parameters, SupportedMeasurements measurements)
        {
            var baseLayout = LayoutDetailsFactory.ToLayoutDetailsBase(parameters.LayoutDetails.GetUserLayout(0), 0);
            // A null or empty DefaultRawData throws ArgumentNullException named after that
            // property instead of reaching Parse.
            var containers = string.IsNullOrEmpty(parameters.DefaultRawData) ? throw new ArgumentNullException(nameof(ConfigParameters.DefaultRawData)) : parameters.DefaultRawData.Parse(measurements, baseLayout);

            return new AssayConfiguration(parameters, measurements, baseLayout, containers, CreateRunDetails(measurements, containers));
        }

        /// <summary>
        /// The containers here are already parsed by the caller. A null or empty rawData makes
        /// CreateRawData format the text from those containers.
        /// </summary>
        public static AssayConfiguration Create(ConfigParameters parameters, SupportedMeasurements measurements, Containers<double> containers, string rawData)
        {
            var baseLayout = LayoutDetailsFactory.ToLayoutDetailsBase(parameters.LayoutDetails.GetUserLayout(0), 0);

            return new AssayConfiguration(parameters, measurements, baseLayout, containers, CreateRunDetails(measurements, containers, rawData));
        }

        private static AssayRunDetails CreateRunDetails(SupportedMeasurements measurements, Containers<double> containers, string rawData = null)
        {
            // Apart from the raw-data block, these run details are fixed: transform number "0" and
            // a single empty table-data row.
            return new AssayRunDetails {Assay = new AssayRunDetailsAssay {ArrayTransNums = "0", UserData = new AssayRunDetailsAssayUserData {TableData = new[] {""}, RawData = CreateRawData(measurements, containers, rawData)}}};
        }
        
        private static AssayRunDetailsAssayUserDataRawData CreateRawData(SupportedMeasurements measurements, Containers<double> containers, string rawData = null)
        {
            // Null containers give no raw-data block, so RawData on the user data stays null.
            if (containers == null)
            {
                return null;
            }

            // Text supplied by the caller is kept as given; only null or empty text is regenerated
            // from the containers.
            if (string.IsNullOrEmpty(rawData))
            {
                rawData = containers.Format(measurements);
            }

            // NumPlates is the container count, and the matrix names are packed from the same
            // containers and measurements.
            return new AssayRunDetailsAssayUserDataRawData {IsGridMode = true, Contents = new AssayRunDetailsAssayUserDataRawDataContents {Value = rawData}, MatrixNames = AssayDataHelpers.PackMatrixNames(containers, measurements), NumPlates = containers.Count};
        }

        private FieldContainers CreateFieldContainers()
        {
            // Field containers are optional: without default field data this is null; otherwise
            // that text is parsed against the measurements and the containers' position count.
            return string.IsNullOrEmpty(Parameters.DefaultFieldData) ? null : PmcFieldDataParser.Parse(Parameters.DefaultFieldData, Measurements, Containers.NumPositions);
        }
    }
}
