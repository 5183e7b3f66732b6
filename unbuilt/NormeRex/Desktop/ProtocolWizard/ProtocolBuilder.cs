namespace NormeRex.Desktop.ProtocolWizard
{
    using NormeRex.Common.Desktop.ApplicationHelpers;
    using NormeRex.Common.Desktop.Configuration;
    using NormeRex.Data.Helpers;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Persistence;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.ProtocolWizard.Models;
    using NormeRex.Desktop.ProtocolWizard.ViewModels;
    using NormeRex.Desktop.Shared;
    using NormeRex.UserLayout.Selector.Helpers.ContainerStringFormaters;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    public class ProtocolBuilder
    {
        #region attributes
		#region string constants
        /// <summary>
        /// The default path to the raw data file within sub-applications created with the NormeRex(TM) Protocol Wizard.
        /// </summary>
        public string RawDataDefaultPath { get { return @"rawData/default.txt"; } }

        /// <summary>
        /// The default path to the field data file within sub-applications created with the NormeRex(TM) Protocol Wizard.
        /// </summary>
        public string FieldDataDefaultPath { get { return @"fieldData/default.txt"; } }

        /// <summary>
        /// The default path to the logo file within sub-applications created with the NormeRex(TM) Protocol Wizard.
        /// </summary>
        public string LogoDefaultPath { get { return @"png/logo.png"; } }


        /// <summary>
        /// The section name that will be used for the Measurements section
        /// in the protocol.xml created by the NormeRex(TM) Protocol Wizard.
        /// </summary>
        public string MeasurementsSectionName { get { return "Measurements"; } }
        #endregion


        #region properties
        /// <summary>
        /// Get or sets the name of the protocol to be used by the NormeRex(TM) Protocol Wizard.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Get or sets the description of the protocol to be used by the NormeRex(TM) Protocol Wizard.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the measurment matrices to be used by the NormeRex(TM) Protocol Wizard.
        /// </summary>
        public MatrixWithDetectionTechnology[] Measurements { get; set; }

        /// <summary>
        /// Gets or sets the field data matrices to be used by the NormeRex(TM) Protocol Wizard.
        /// </summary>
        public assayMatrix[] FieldDataMatrices { get; set; }

        public MatrixTypeDetails[] MatrixDetails { get; set; }

        public IEnumerable<assayMatrix> Matrices
        {
            get
            {
                // This returns null rather than an empty sequence when Measurements is null.
                return Measurements?.Select(x => x.Matrix);
            }
        }

        /// <summary>
        /// Gets or sets the sample types to be used by the NormeRex(TM) Protocol Wizard.
        /// </summary>
        public SampleType[] SampleTypes { get; set; }

        /// <summary>
        /// Gets or sets the layout details for the protocol.
        /// </summary>
        public BaseLayout Layout { get; set; }

        /// <summary>
        /// Gets or sets the details of the containers to be used by the protocol.
        /// </summary>
        public Containers<double> Containers { get; set; }

        /// <summary>
        /// Gets or sets the field container details to be used by the protocol.
        /// </summary>
        public FieldContainers FieldContainers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not this protocol will use "Plex" container format.
        /// </summary>
        public bool UsePlexContainers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the protocol uses rack or individual container format.
        /// </summary>
        public bool IsRack { get; set; }

        /// <summary>
        /// Gets or sets the container IDs used by the protocol.
        /// </summary>
        public string[] ContainerIDs { get; set; }

        public bool NumericalMatrixNumberExceedsLimit { get; set; }

        public bool FieldMatrixNumberExceedsLimit { get; set; }
        #endregion

        #region public methods
        /// <summary>
        /// Builds an assay using all information the user has provided in the NormeRex(TM) Protocol Wizard.
        /// </summary>
        /// <returns>The assay that will be used to create the protocol.xml file in the by the NormeRex(TM) Protocol Wizard.</returns>
        public assay Build()
        {
            // Measurements must be set before building. A null value throws here, even though
            // Matrices and HasNumericalAssayMatrix accept null.
            var rawAssayMatrices = Measurements.Select(x => x.Matrix).ToArray();

            if (FieldDataMatrices != null)
            {
                // Union drops field matrices that are equal to a measurement matrix under the
                // type's equality, and keeps the measurements first.
                rawAssayMatrices = rawAssayMatrices.ToList().Union(FieldDataMatrices).ToArray();
            }

            var layout = Layout;
            // An empty path is passed when there is no matrix of that kind. For example, with two
            // measurements and no field data the call gets "rawData/default.txt" and "".
            var assayLayouts = UserLayoutHelpers.GetAssayLayout(layout, this.HasNumericalAssayMatrix ? RawDataDefaultPath : "", this.HasFieldDataAssayMatrix ? FieldDataDefaultPath : "");

            var assay = new assay()
            {
                name = Name,
                version = NormeRexConfigurationManager.GetNormeRexVersion().ToString(),
                analysisChartControlSpecified = true,
                analysisChartControl = true,
                analysisType = assayAnalysisType.Pmc,
                analysisTypeSpecified = true,
                multipleContainerSpecified = true,
                multipleContainer = !IsRack,
                containerSampleHandlingSpecified = UsePlexContainers,
                containerSampleHandling = UsePlexContainers ? assayContainerSampleHandling.PlexSampleHandling : assayContainerSampleHandling.None,
                sections = new assaySection[]
                {
                    new assaySection()
                    {
                        // The sections are Overview, Measurements and Field Data, in that order.
                        // The Field Data section is added even when FieldDataMatrices is null.
                        id = assaySectionID.Overview,
                        typeSpecified = true,
                        type = assaySectionType.Standard,
                        p = OverviewSectionFormatter.Format(Description),
                    },
                    new assaySection()
                    {
                        id = assaySectionID.New,
                        customName = MeasurementsSectionName,
                        typeSpecified = true,
                        type = assaySectionType.RawDataEditor,
                        RawDataEditBox = new assaySectionRawDataEditBox(),
                    },
                    new assaySection()
                    {
                        id = assaySectionID.Field,
                        typeSpecified = true,
                        type = assaySectionType.RawDataEditor,
                        customName = "Field Data",
                    },
                },

                Measurements = rawAssayMatrices,
                Layouts = assayLayouts,
                pluginAssembly = "MatrixTransform",
                pluginClass = "NormeRex.AnalysisPlugins.MatrixTransform.MatrixTransform",
                PlugIn = new assayPlugIn
                {
                    Type = assayPlugInType.Native,
                    Any = CreateMatrixTransformXml(rawAssayMatrices, assayLayouts.Type),
                }
            };

            // The logo path is set only when the current license has the NetApp feature. Otherwise
            // logo stays unset.
            if (MADLicense.Instance.CurrentLicenseHasFeature(LicenseFeatures.NetApp))
            {
                assay.logo = this.LogoDefaultPath;
            }

            return assay;
        }

        private XmlElement CreateMatrixTransformXml(assayMatrix[] assayMatrices, assayLayoutsType layoutsType)
        {
            var doc = new XmlDocument();
            // The serialized analysis string is parsed so that its root element can be placed in
            // the plug-in's Any content.
            doc.InnerXml = CreateMatrixTransformXmlString(assayMatrices, layoutsType);
            XmlElement element = doc.DocumentElement;
            return element;
        }

        private string CreateMatrixTransformXmlString(assayMatrix[] assayMatrices, assayLayoutsType layoutsType)
        {
            // Both lists are taken from assayMatrices before the null check below, so the later
            // null check does not cover these two calls.
            var numericMatrices = assayMatrices.GetNumericMatrices();
            var fieldMatrices = assayMatrices.GetFieldMatrices();

            var rawMatrices = new MatrixTransformAnalysisMatrix[] { };
            var matrices = new MatrixSettings[] { };

            if (assayMatrices != null)
            {
                // Ids are built from the matrix type name plus a 1-based index that restarts for
                // the field list, so the second numeric matrix and the second field matrix both
                // get suffix 2. They stay distinct only because their type names differ. These ids
                // must match the ids built in NewMatrix below.
                rawMatrices = numericMatrices.Select((assayMatrix, idx) => new MatrixTransformAnalysisMatrix()
                {
                    Id = $"{assayMatrix.GetAssayMatrixTypeName()}{idx + 1}",
                    Name = assayMatrix.Name,
                    Type = GetMatrixTransformAnalysisMatrixType(assayMatrix.Type),
                }).Union(fieldMatrices.Select((assayMatrix, idx) => new MatrixTransformAnalysisMatrix()
                {
                    Id = $"{assayMatrix.GetAssayMatrixTypeName()}{idx + 1}",
                    Name = assayMatrix.Name,
                    Type = GetMatrixTransformAnalysisMatrixType(assayMatrix.Type),
                })).ToArray();

                bool IsToDisplayPlatePosition(assayMatrix assayMatrix, int idx)
                {
                    if (assayMatrix.Type == assayMatrixType.field)
                    {
                        return !FieldMatrixNumberExceedsLimit;
                    }

                    // When there are too many numeric matrices, only the first one (index 0) still
                    // shows in the matrix and sample tables. Every field matrix is shown or hidden
                    // together by FieldMatrixNumberExceedsLimit, whatever its index.
                    return !NumericalMatrixNumberExceedsLimit || idx == 0;
                }

                MatrixSettings NewMatrix(assayMatrix assayMatrix, int idx)
                {
                    var toDisplayPlatePosition = IsToDisplayPlatePosition(assayMatrix, idx);
                    // The Specified flags are the opposite of the include values. A matrix that is
                    // displayed leaves both include attributes unspecified, and a hidden matrix
                    // writes them out explicitly as false.
                    var result = new MatrixSettings
                    {
                        Id = $"{assayMatrix.GetAssayMatrixTypeName()}{idx + 1}",

                        ReportContents = new MatrixTransformAnalysisMatrixReportContents
                        {
                            SampleTableReplicates = MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.Group,
                            
                            IncludeInMatrixTablesSpecified = !toDisplayPlatePosition,
                            IncludeInMatrixTables = toDisplayPlatePosition,

                            IncludeInSampleTablesSpecified = !toDisplayPlatePosition,
                            IncludeInSampleTables = toDisplayPlatePosition,
                        },
                    };

                    // Field matrices always get the None formatting type. Other matrices copy the
                    // wizard's formatting, and that stays null when the matrix has none.
                    result.NumericalFormatting = assayMatrix.Type == assayMatrixType.field ?
                        new NumericalFormatting() { Type = NumericalFormattingType.None } : ToNumericalFormatting(assayMatrix.NumericalFormatting);

                    return result;
                }

                // This uses the same numeric-then-field order and per-list indexes as the raw list
                // above, so each formatted matrix shares its Id with a raw matrix.
                matrices = numericMatrices.Select((assayMatrix, idx) => NewMatrix(assayMatrix, idx)).Union(
                    fieldMatrices.Select((assayMatrix, idx) => NewMatrix(assayMatrix, idx))).ToArray();
            }
            


            var analysis = new MatrixTransformAnalysis()
            {
                Raw = rawMatrices,
                Matrices = matrices,

                Report = new MatrixTransformAnalysisReport()
                {
                    Items = new[]
                    {
                        new MatrixTransformAnalysisReportSampleTable()
                        {
                            // The sample table shows sample numbers only for the AllSampleNames
                            // layout type and positions for every other type. Both Specified flags
                            // follow AllSampleNames, so for other layout types IncludePositions is
                            // true but not marked as specified.
                            Id = "SampleTable1",
                            IncludeSampleNumbers = layoutsType == assayLayoutsType.AllSampleNames,
                            IncludeSampleNumbersSpecified = layoutsType == assayLayoutsType.AllSampleNames,
                            IncludePositions = layoutsType != assayLayoutsType.AllSampleNames,
                            IncludePositionsSpecified = layoutsType == assayLayoutsType.AllSampleNames,
                        }
                    }
                }
            };

            return NormeRexObjectSerializer.SerializeToString(analysis);
        }

        private static NumericalFormatting ToNumericalFormatting(assayMatrixNumericalFormatting formatting)
        {
            // A null formatting gives null, so the matrix is written without a NumericalFormatting
            // element.
            if (formatting == null)
            {
                return null;
            }

            return new NumericalFormatting()
            {
                Type = formatting.Type == assayMatrixNumericalFormattingType.DecimalPlaces ? NumericalFormattingType.DecimalPlaces : NumericalFormattingType.SignificantFigures,
                TypeSpecified = true,
                PrecisionSpecified = true,
                Precision = formatting.Precision,
            };
        }

        private static MatrixTransformAnalysisMatrixType GetMatrixTransformAnalysisMatrixType(assayMatrixType type)
        {
            switch (type)
            {
                case assayMatrixType.numeric:
                    return MatrixTransformAnalysisMatrixType.Numeric;
                case assayMatrixType.dateTime:
                    return MatrixTransformAnalysisMatrixType.DateTime;
                case assayMatrixType.text:
                    return MatrixTransformAnalysisMatrixType.Text;
                case assayMatrixType.boolean:
                    return MatrixTransformAnalysisMatrixType.Boolean;
                case assayMatrixType.field:
                    return MatrixTransformAnalysisMatrixType.Field;
                // Any matrix type not listed here maps to Integer.
                default:
                    return MatrixTransformAnalysisMatrixType.Integer;
            }
        }

        /// <summary>
        /// This is false when Measurements is null or empty.
        /// </summary>
        public bool HasNumericalAssayMatrix => Measurements?.Length > 0;

        public bool HasFieldDataAssayMatrix => FieldDataMatrices?.Length > 0;

        #endregion
        #endregion
    }
}
