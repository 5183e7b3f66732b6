using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImportWizard
{
    /// <summary>
    /// Object representing the settings selected in the protocol wizard.
    /// </summary>
    partial class ExportSettings
    {
        /// <summary>
        /// Reference to the license features.
        /// </summary>
        readonly ILicenseFeatures licenseFeatures;

        /// <summary>
        /// Field holding the display name of the assay protocol.
        /// </summary>
        string name;

        /// <summary>
        /// Field holding the description of the assay protocol.
        /// </summary>
        string description;

        /// <summary>
        /// Field holding the selected matrices.
        /// </summary>
        MatrixWithDetectionTechnology[] measurements;

        /// <summary>
        /// Field holding the selected field data matrices.
        /// </summary>
        Matrix[] fieldDataMatrices;

        /// <summary>
        /// Field holing the defined sample types.
        /// </summary>
        SampleType[] sampleTypes;

        /// <summary>
        /// Field holding the sample ID type.
        /// </summary>
        SampleType sampleIdType;

        /// <summary>
        /// Field holding the layout.
        /// </summary>
        BaseLayout layout;

        /// <summary>
        /// Field holding the containers
        /// </summary>
        Containers<double> containers;

        /// <summary>
        /// Field holding the field containers.
        /// </summary>
        FieldContainers fieldContainers;

        /// <summary>
        /// Field holding whether plex containers should be used when configuring the protocol.
        /// </summary>
        bool usePlexContainers;

        /// <summary>
        /// Field holding whether the assay layout is a rack.
        /// </summary>
        bool isRack;

        /// <summary>
        /// Field holding the container IDs.
        /// </summary>
        string[] containerIDs;

        /// <summary>
        /// Field holding whether the maximum allowed numerical matrices limit is exceeded.
        /// </summary>
        bool numericalMatrixNumberExceedsLimit;

        /// <summary>
        /// Field holding whether the maximum allowed field matrices limit is exceeded.
        /// </summary>
        bool fieldMatrixNumberExceedsLimit;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="licenseFeatures">License features.</param>
        public ExportSettings(ILicenseFeatures licenseFeatures)
        {
            // The license features are required; a null value is rejected at construction.
            if (licenseFeatures == null)
                throw new ArgumentNullException(nameof(licenseFeatures));

            this.licenseFeatures = licenseFeatures;
        }

        #region General properties.
        /// <summary>
        /// The license features.
        /// </summary>
        ILicenseFeatures LicenseFeatures => licenseFeatures;

        /// <summary>
        /// Default relative path of the assay raw data file.
        /// </summary>
        public string DefaultRawDataPath => "rawData/default.txt";

        /// <summary>
        /// Default relative path of the assay field data file.
        /// </summary>
        public string DefaultFieldDataPath => "fieldData/default.txt";

        /// <summary>
        /// Default relative path of the logo file.
        /// </summary>
        public string LogoPath => "png/logo.png";

        /// <summary>
        /// The name of the folder holding the measurements.
        /// </summary>
        public string MeasurementsFolderName => "Measurements";

        /// <summary>
        /// The display name of the protocol to be set up.
        /// </summary>
        public string Name { get => name; set => name = value; }

        /// <summary>
        /// The optional description of the protocol to be set up.
        /// </summary>
        public string Description { get => description; set => description = value; }

        /// <summary>
        /// The title and sampling type of the selected matrices.
        /// </summary>
        public MatrixWithDetectionTechnology[] Measurements { get => measurements; set => measurements = value; }
        
        /// <summary>
        /// The field data matrices.
        /// </summary>
        public Matrix[] FieldDataMatrices { get => fieldDataMatrices; set => fieldDataMatrices = value; }

        /// <summary>
        /// The matrices of the selected measurements.
        /// </summary>
        public IEnumerable<Matrix> MeasurementMatrices => Measurements?.Select(x => x.Matrix);

        /// <summary>
        /// The defined sample types.
        /// </summary>
        public SampleType[] SampleTypes { get => sampleTypes; set => sampleTypes = value; }

        /// <summary>
        /// The sample ID type.
        /// </summary>
        public SampleType SampleIdType { get => sampleIdType; set => sampleIdType = value; }

        /// <summary>
        /// The layout.
        /// </summary>
        public BaseLayout Layout { get => layout; set => layout = value; }

        /// <summary>
        /// The containers.
        /// </summary>
        public Containers<double> Containers { get => containers; set => containers = value; }

        /// <summary>
        /// The field containers.
        /// </summary>
        public FieldContainers FieldContainers { get => fieldContainers; set => fieldContainers = value; }

        /// <summary>
        /// Gets or sets whether plex containers should be used when configuring the protocol.
        /// </summary>
        public bool UsePlexContainers { get => usePlexContainers; set => usePlexContainers = value; }

        /// <summary>
        /// Whether the selected layout is a rack.
        /// </summary>
        public bool IsRack { get => isRack; set => isRack = value; }
        
        /// <summary>
        /// The container IDs of the layout if known.
        /// </summary>
        public string[] ContainerIDs { get => containerIDs; set => containerIDs = value; }

        /// <summary>
        /// Gets or sets whether the maximum allowed numerical matrices limit is exceeded.
        /// </summary>
        public bool NumericalMatrixNumberExceedsLimit { get => numericalMatrixNumberExceedsLimit; set => numericalMatrixNumberExceedsLimit = value; }

        /// <summary>
        /// Gets or sets whether the maximum allowed field matrices limit is exceeded.
        /// </summary>
        public bool FieldMatrixNumberExceedsLimit { get => fieldMatrixNumberExceedsLimit; set => fieldMatrixNumberExceedsLimit = value; }

        /// <summary>
        /// Whether at least one measurement was selected.
        /// </summary>
        public bool HasMeasurements => Measurements?.Length > 0;

        /// <summary>
        /// Whether at least one field data matrix was selected.
        /// </summary>
        public bool HasFieldDataMatrices => FieldDataMatrices?.Length > 0;
        #endregion

        #region ConfigurationSetup XML properties.
        /// <summary>
        /// Gets the matrices.
        /// </summary>
        /// <returns>Array of matrices.</returns>
        Matrix[] getMatrices()
        {
            // The projection is lazy and runs once, at ToArray below. Each call to this method
            // yields fresh copies.
            var matrices =
                MeasurementMatrices
                    .Select((matrix, index) =>
                    {
                        // The matrix is copied before its Id is overwritten, so the selected
                        // measurement objects keep their original Ids.
                        matrix = ModelExtensions.CopyReflectionObject(matrix);
                        // The Id is the matrix type name plus a 1-based position in this sequence,
                        // e.g. the third measurement becomes its type name followed by "3". Two
                        // measurements of different types at the same position get different
                        // prefixes.
                        matrix.Id = $"{matrix.GetAssayMatrixTypeName()}{index + 1}";

                        return matrix;
                    });

            // Field data matrices are optional. Without any, only the measurement matrices are
            // returned. MeasurementMatrices is null when Measurements is null, which would fail
            // here, so Measurements must be set before this is called.
            if (FieldDataMatrices != null)
                matrices =
                    matrices
                        .Union(
                            FieldDataMatrices
                                .Select((matrix, index) =>
                                {
                                    // Numbering restarts at 1 for field data matrices. A field
                                    // matrix and a measurement can therefore share a number but
                                    // differ in type-name prefix.
                                    matrix = ModelExtensions.CopyReflectionObject(matrix);
                                    matrix.Id = $"{matrix.GetAssayMatrixTypeName()}{index + 1}";

                                    return matrix;
                                })
                        );

            return matrices.ToArray();
        }

        /// <summary>
        /// Creates an xml element of the layout settings.
        /// </summary>
        /// <param name="matrices">All matrices.</param>
        /// <param name="layoutsType">Layout type save as.</param>
        /// <returns>Xml element of the layout settings.</returns>
        System.Xml.XmlElement createAssayLayoutSettingsXmlElement(Matrix[] matrices, assayLayoutsType layoutsType)
        {
            // Assigning InnerXml parses the string, so malformed output from serialization throws
            // here.
            var xml = new System.Xml.XmlDocument { InnerXml = createAssayLayoutSettingsXml(matrices, layoutsType) };

            return xml.DocumentElement;
        }

        /// <summary>
        /// Creates a serialized xml of the layout settings.
        /// </summary>
        /// <param name="matrices">All matrices.</param>
        /// <param name="layoutsType">Layout type save as.</param>
        /// <returns>Xml element of the layout settings.</returns>
        string createAssayLayoutSettingsXml(Matrix[] matrices, assayLayoutsType layoutsType)
        {
            // Numeric and field matrices are split so that each group is indexed from zero on its
            // own. includeMatrixInReport depends on that index.
            var numericMatrices = matrices
                .GetNumericMatrices();
            var fieldMatrices = matrices
                .GetFieldMatrices();

            var rawMatrices = new RawMatrix[0];
            var matrixSettings = new MatrixSettings[0];
            // When matrices is null, the raw and settings lists stay empty and the report still
            // gets its sample table.
            if (matrices != null)
            {
                // Raw matrices use the Id as both Id and Name, so Ids assigned in getMatrices are
                // what the analysis refers to.
                rawMatrices = numericMatrices
                        .Select((matrix, index) =>
                            new RawMatrix
                            {
                                Id = matrix.Id,
                                Name = matrix.Id,
                                Type = toRawMatrixType(matrix.Type),
                                FieldType = toRawMatrixFieldType(matrix.FieldType)
                            }
                        )
                        .Union(
                            fieldMatrices
                                .Select((matrix, index) =>
                                    new RawMatrix
                                    {
                                        Id = matrix.Id,
                                        Name = matrix.Id,
                                        Type = toRawMatrixType(matrix.Type),
                                        FieldType = toRawMatrixFieldType(matrix.FieldType)
                                    }
                                )
                        )
                        .ToArray();

                // The index passed here is the position within the numeric group or within the
                // field group, never within the combined list. Index 0 of the numeric group is the
                // matrix that always stays in the report.
                matrixSettings = numericMatrices
                    .Select((matrix, index) => createMatrixSettings(matrix, index))
                    .Union(fieldMatrices
                        .Select((matrix, index) => createMatrixSettings(matrix, index))
                    )
                    .ToArray();
            }

            // The analysis document is serialized to a string here and parsed back into an
            // XmlElement by the caller.
            var xml = new MatrixTransformAnalysis
            {
                Raw = rawMatrices,
                Matrices = matrixSettings,
                Report = new MatrixTransformAnalysisReport
                {
                    Items = reportItems(layoutsType).ToArray()
                }
            }.SerializeToString();

            return xml;
        }

        /// <summary>
        /// Gets the report items.
        /// </summary>
        /// <param name="layoutsType">Layout type save as.</param>
        /// <returns>Array of report items.</returns>
        IEnumerable<ReportItemBase> reportItems(assayLayoutsType layoutsType)
        {
            // The report currently holds a single sample table item.
            yield return getSampleTableReport(layoutsType);
        }

        /// <summary>
        /// Gets the standard sample table report.
        /// </summary>
        /// <param name="layoutsType">Layout type save as.</param>
        /// <returns>Sample table report.</returns>
        ReportItemBase getSampleTableReport(assayLayoutsType layoutsType)
        {
            // Sample numbers and positions are mutually exclusive: only the cross-tab layout gets
            // sample numbers, and every other layout gets positions instead.
            var sampleTable = new SampleTableReport { Id = "SampleTable1", IncludeSampleNumbers = layoutsType == assayLayoutsType.CrossTab, IncludePositions = layoutsType != assayLayoutsType.CrossTab };
            // With plex containers, the sheet name and title both use the "{AnalyteName}"
            // placeholder.
            if (UsePlexContainers)
                sampleTable.SheetName = sampleTable.Title = "{AnalyteName}";

            return sampleTable;
        }

        /// <summary>
        /// Decides whether the matrix should be included in the analysis report.
        /// </summary>
        /// <param name="matrix">Matrix in question.</param>
        /// <param name="index">Index of the matrix in the set.</param>
        /// <returns>True if the matrix should be included; otherwise false.</returns>
        bool includeMatrixInReport(Matrix matrix, int index)
        {
            // Field data matrices are all shown or all hidden, depending on their own limit flag.
            // Numeric matrices past the limit are hidden except the first, so the report keeps at
            // least one numeric matrix.
            if (matrix.Type == MatrixType.Field)
                return !FieldMatrixNumberExceedsLimit;
            else
                return !NumericalMatrixNumberExceedsLimit || index == 0;
        }

        /// <summary>
        /// Creates the settings of a matrix.
        /// </summary>
        /// <param name="matrix">Matrix in question.</param>
        /// <param name="index">Index of the matrix in the set.</param>
        /// <returns>Settings of the matrix.</returns>
        MatrixSettings createMatrixSettings(Matrix matrix, int index)
        {
            // The Specified flags are the inverse of the include value. When a matrix is included,
            // nothing is written and the serialized default applies. Only an exclusion is written
            // out explicitly as false.
            var includeInReport = includeMatrixInReport(matrix, index);

            var model = new MatrixSettings
            {
                Id = matrix.Id,
                Units = matrix.Units,
                ReportContents = new MatrixReportContents
                {
                    SampleTableReplicates = MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.RuntimeConstants,
                    IncludeInMatrixTablesSpecified = !includeInReport,
                    IncludeInMatrixTables = includeInReport,
                    IncludeInSampleTablesSpecified = !includeInReport,
                    IncludeInSampleTables = includeInReport
                }
            };

            // Field data matrices of the Sample field type always get the default formatting.
            // Every other matrix keeps its own formatting, converted to the settings model.
            model.NumericalFormatting = matrix.Type == MatrixType.Field && matrix.FieldType == MatrixFieldType.Sample
                ? NumericalFormattingExtensions.DefaultNumericalFormatting
                : matrix.NumericalFormatting.Convert();

            return model;
        }

        /// <summary>
        /// Converts a matrix type to the corresponding raw matrix type.
        /// </summary>
        /// <param name="type">Matrix type.</param>
        /// <returns>Raw matrix type.</returns>
        static RawMatrixType toRawMatrixType(MatrixType type)
        {
            // Matrix types without a case here map to Numeric.
            switch (type)
            {
                case MatrixType.Endpoint:
                    return RawMatrixType.Endpoint;
                case MatrixType.Scan:
                    return RawMatrixType.Scan;
                case MatrixType.Kinetics:
                    return RawMatrixType.Kinetics;
                case MatrixType.Spectral:
                    return RawMatrixType.Spectral;
                case MatrixType.Field:
                    return RawMatrixType.Field;
                default:
                    return RawMatrixType.Numeric;
            }
        }
        #endregion

        /// <summary>
        /// Whether the selected layout is a standard 96 well format with unknown only samples.
        /// </summary>
        public bool HasUnknownOnlyOn96WellFormat => SampleTypes?.All(s => s.IsUnknown()) == true;

        /// <summary>
        /// Gets whether any field data matrix is based on the platemap.
        /// </summary>
        public bool HasFieldTypeMatrices => HasFieldDataMatrices && FieldDataMatrices.Any(m => m.FieldType == MatrixFieldType.PlateMap);
    }
}
