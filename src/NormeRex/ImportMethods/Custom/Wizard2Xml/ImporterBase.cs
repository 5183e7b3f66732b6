/*
 * Turns Wizard measurement data into a ParserResult. It filters out repeats and can trim trailing
 * positions that have no detected holder. Each measurement then goes to a parser that a subclass
 * builds, and the collected matrices are packed into containers with layout and metadata. Every
 * parse run rebuilds the Collector, Factory and Parser, so all three properties describe only the
 * latest run. The layout and matrix definitions are read after parsing, from the same Parser.
 */
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers;
using NormeRex.PlugIns.ImportMethod;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    public abstract class ImporterBase
    {
        protected abstract IParser BuildParser();

        private const int LayoutWidthDefault = 12;
        private const int LayoutHeightDefault = 8;

        private Collector Collector { get; set; }

        private IParser Parser { get; set; }

        protected ParserFactory Factory { get; set; }

        /// <summary>
        /// Measurements are parsed before BuildSupportedMeasurements and BuildContainers run,
        /// because both read the Parser and Collector that the parse creates. The fourth
        /// ParserResult argument is passed as null.
        /// </summary>
        public ParserResult Parse(WizardMeasurementData data, IImportContext importContext)
        {
            var measurements = TrimTrailingEmptyPointsIfShould(EnumerateMeasurements(data), importContext);

            Parse(measurements);

            var supportedMeasurements = BuildSupportedMeasurements(data);
            var metaData = GetMetaData(data);

            return new ParserResult(supportedMeasurements, BuildContainers(), BuildFieldContainers(), null, metaData.ToArray());
        }

        /// <summary>
        /// Parses only the first non-repeat measurement, with no trimming, and returns just the
        /// layout and matrix definitions.
        /// </summary>
        public SupportedMeasurements ParseSingleMeasurement(WizardMeasurementData data)
        {
            Parse(EnumerateMeasurements(data).Take(1));

            return BuildSupportedMeasurements(data);
        }

        private void Parse(IEnumerable<Measurement> measurements)
        {
            InitializeParser();

            foreach (var measurement in measurements)
            {
                Parser.Parse(measurement);
            }
        }

        /// <summary>
        /// Factory must be set before BuildParser runs, because subclasses build their parsers
        /// through it and so tie them to the new Collector.
        /// </summary>
        private void InitializeParser()
        {
            Collector = new Collector();
            Factory = new ParserFactory(Collector);
            Parser = BuildParser();
        }

        private IEnumerable<Measurement> EnumerateMeasurements(WizardMeasurementData data)
        {
            // ignore repeats for now
            foreach (var measurement in data.MeasurementList.Measurement.Where(x => x.Repeat <= 1))
            {
                yield return measurement;
            }
        }

        private IEnumerable<Measurement> TrimTrailingEmptyPointsIfShould(IEnumerable<Measurement> measurements, IImportContext importContext)
        {
            if (!ShouldTrimTrailingEmptyPoints(importContext))
            {
                return measurements;
            }

            return TrimTrailingEmptyPoints(measurements);
        }

        /// <summary>
        /// All measurements are read into an array to find the last one whose IsHolderDetected is
        /// exactly "True". Output stops after that one. For flags True, False, True, False, the
        /// first three are yielded. If no measurement has "True", the reference stays null and
        /// every measurement is yielded.
        /// </summary>
        private IEnumerable<Measurement> TrimTrailingEmptyPoints(IEnumerable<Measurement> measurements)
        {
            var measurementsArray = measurements.ToArray();

            var lastIsHolderDetectedTrue =
                measurementsArray.LastOrDefault(x => x.IsHolderDetected.Equals("True"));

            foreach (var measurement in measurementsArray)
            {
                yield return measurement;
                if (measurement == lastIsHolderDetectedTrue)
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// A null anywhere along the config chain means no trimming.
        /// </summary>
        private bool ShouldTrimTrailingEmptyPoints(IImportContext importContext)
        {
            return importContext?.ImportConfig?.Methods?.Wizard2Xml?.SkipTrailingIsHolderDetectedIsFalse ?? false;
        }

        private SupportedMeasurements BuildSupportedMeasurements(WizardMeasurementData data)
        {
            var layoutSize = GetLayoutSize(data);
            return new SupportedMeasurements(Parser.GetMatrixDefinitions().ToArray(), layoutSize.Width, layoutSize.Height, false, true);
        }

        /// <summary>
        /// One container holds every numeric matrix. The assay id list is the same dictionary's
        /// keys, which are the matrix names.
        /// </summary>
        private Containers<double> BuildContainers()
        {
            var container = BuildContainer(Collector.MeasurementData);
            var assayIdList = Collector.MeasurementData.Select(x => x.Key).ToList();
            return new Containers<double>(new[] { container }, assayIdList);
        }

        /// <summary>
        /// Returns null rather than an empty container when no field values were collected.
        /// </summary>
        private FieldContainers BuildFieldContainers()
        {
            FieldContainers result = null;

            if (!Collector.FieldData.Any())
            {
                return result;
            }

            var container = BuildContainer(Collector.FieldData);
            var fieldIdList = Collector.FieldData.Select(x => x.Key).ToList();
            result = new FieldContainers(new[] { container }, fieldIdList);
            return result;
        }

        private Container<T> BuildContainer<T>(Dictionary<string, MatrixData<T>> matrixDataList)
        {
            var matrixList = new List<IMatrix<T>>();
            foreach (var matrix in matrixDataList)
            {
                matrixList.Add(BuildMatrix(matrix.Value));
            }

            return new Container<T>(matrixList);
        }

        /// <summary>
        /// Sample, WellPlate, Plate and Field matrices all become one-dimensional, in collection
        /// order, and each keeps its IsFlagged mark. Any other type throws NotImplementedException
        /// carrying the type name.
        /// </summary>
        private IMatrix<T> BuildMatrix<T>(MatrixData<T> matrixData)
        {
            switch (matrixData.MatrixType)
            {
                case MatrixType.Sample:
                case MatrixType.WellPlate:
                case MatrixType.Plate:
                case MatrixType.Field:
                    return new Matrix1D<T>(
                        matrixData.Select(x => new Position1D<T>(x) {IsFlagged = x.IsFlagged}));
                default:
                    throw new NotImplementedException(matrixData.MatrixType.ToString());
            }
        }

        /// <summary>
        /// The width is the rack size, or 12 when it can't be identified. The height is the sample
        /// count divided by the width, rounded up: 30 samples with width 12 gives (30 + 11) / 12 =
        /// 3 rows.
        /// </summary>
        private PlateDimensions GetLayoutSize(WizardMeasurementData measurementData)
        {
            var rackSize = measurementData.IdentifyRackSize() ?? LayoutWidthDefault;
            int height = ((measurementData.MeasurementList.NumberOfSamples + rackSize - 1) / rackSize);
            return new PlateDimensions(rackSize, height);
        }

        /// <summary>
        /// Null data yields no entries. Otherwise it yields eight name/value pairs, and the
        /// protocol name is reported as "MeasurementsProtocolName".
        /// </summary>
        private IEnumerable<MetaData> GetMetaData(WizardMeasurementData measurementData)
        {
            if (measurementData == null)
            {
                yield break;
            }

            yield return GetMetaData("WizardSoftwareVersion", measurementData.WizardSoftwareVersion);
            yield return GetMetaData("MeasuredBy", measurementData.MeasuredBy);
            yield return GetMetaData("InstrumentSerialNumber", measurementData.InstrumentSerialNumber);
            yield return GetMetaData("MeasurementsProtocolName", measurementData.ProtocolName);
            yield return GetMetaData("ProtocolID", measurementData.ProtocolID);
            yield return GetMetaData("ProtocolCustomRunId", measurementData.ProtocolCustomRunId);
            yield return GetMetaData("CpmAssayRunId", measurementData.CpmAssayRunId);
            yield return GetMetaData("AssayMeasurementId", measurementData.AssayMeasurementId);
        }

        /// <summary>
        /// The name is passed as both of the first two MetaData arguments.
        /// </summary>
        private MetaData GetMetaData(string name, string value) => new MetaData(name, name, value);
    }
}
