/*
 * Loads an assay definition and its run details, either from an XML string plus a file path or
 * from two IFile objects, and then builds the layout and measurement containers from them. Both
 * constructors deserialize first and call FillContainers last, because it reads Assay and
 * AssayRunDetails. For an MTA assay, a matrix transform configuration is built and stored on the
 * assay. That configuration also narrows which flagged points are passed to the raw-data parser.
 * Field containers are built only when the run details carry field data text; otherwise
 * FieldContainers stays null.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using System.Collections.Generic;

using Helpers;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Data.Pmc;
using NormeRex.Data.Persistence;

namespace NormeRex.Analysis.Serialization
{
    public class PluginsInputStorage
    {
        private readonly bool isMTA;
        private readonly assay assay;
        private readonly AssayRunDetails assayRunDetails;

        private const string arunFileExtension = ".assayRunDetails.xml";
        
        public PluginsInputStorage(string assayXml, string assayRunDetailsFilePath)
        {
            assay = LoadAssayXml(assayXml);
            assayRunDetails = LoadAssayRunDetailsXml(assayRunDetailsFilePath);

            // The MTA flag is read once here and drives the container branch in FillContainers.
            isMTA = assay.GetIsMTA();
            FillContainers();
        }

        public PluginsInputStorage(IFile assayXmlFile, IFile runDetailsFile)
        {
            if (assayXmlFile == null)
            {
                throw new ArgumentNullException("assayXmlFile");
            }
            if (runDetailsFile == null)
            {
                throw new ArgumentNullException("runDetailsFile");
            }

            assay = LoadXml<assay>(assayXmlFile);
            assayRunDetails = LoadXml<AssayRunDetails>(runDetailsFile);

            isMTA = assay.GetIsMTA();
            FillContainers();
        }

        private bool IsMta => isMTA;

        public assay Assay => assay;

        public AssayRunDetails AssayRunDetails => assayRunDetails;

        public LayoutDetails.Layout Layout { get; private set; }

        public Containers<double> Containers { get; private set; }

        public FieldContainers FieldContainers { get; private set; }

        private assay LoadAssayXml(string xml)
        {
            try
            {
                return ModelSerializer.DeserializeString<assay>(xml);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Can not deserialize *.assay.xml string", ex);
            }
        }

        private AssayRunDetails LoadAssayRunDetailsXml(string file)
        {
            var name = Path.GetFileName(file);
            // Only a name ending in ".assayRunDetails.xml" that exists on disk passes. A null path
            // gives a null name, which skips this check and leaves the null to the deserializer.
            if (name != null && (!name.EndsWith(arunFileExtension) || !File.Exists(file)))
            {
                throw new FileNotFoundException("Can not load file *.assayRunDetails.xml", "*.assayRunDetails.xml");
            }

            try
            {
                return ModelSerializer.DeserializeFile<AssayRunDetails>(file);
            }
            catch (Exception ex)
            {
                // Any deserialization error is rethrown with the original exception as its inner
                // exception.
                throw new NotLoadedAssayRunDetailsException("Can not deserialize *.assayRunDetails.xml file", ex);
            }
        }

       
        private T LoadXml<T>(IFile file)
        {
            if (!file.Exists())
            {
                // A missing file fails here, before any stream is opened.
                throw new FileNotFoundException("Can not load file " + file.Name, file.Name);
            }

            try
            {
                // The using block disposes the stream even when deserialization throws.
                using (var stream = file.OpenRead())
                {
                    return ModelSerializer.DeserializeStream<T>(stream);
                }
            }
            catch (Exception ex)
            {
                // Failures for either type, the assay included, surface as
                // NotLoadedAssayRunDetailsException with the cause as inner exception.
                throw new NotLoadedAssayRunDetailsException("Can not deserialize " + file.Name, ex);
            }
        }

        
        private void FillContainers()
        {
            Layout = LayoutDetailsFactory.FromAssayData(Assay, AssayRunDetails);
            var supportedMeasurements = new SupportedMeasurements(Assay);

            if (IsMta)
            {  
                // The configuration is attached to the assay before the containers are created,
                // and the same object then drives the flagged-point filtering.
                var configuration = new TransformConfigurator(Assay, AssayRunDetails).BuildMatrixTransformAnalysis();
                Assay.SetMTAConfiguration(configuration);               
                Containers = CreateAssayContainers(Layout, supportedMeasurements, configuration);
            }
            else
            {
                Containers = CreateAssayContainers(Layout, supportedMeasurements);
            }

            // Each null-conditional step yields null if any level is missing, so absent or empty
            // field data skips field parsing.
            var isFieldDataPresent = AssayRunDetails?.Assay?.UserData?.FieldData?.Contents?.Value;
            if (!string.IsNullOrEmpty(isFieldDataPresent))
            {
                FieldContainers = GetAssayFieldContainers(Containers, supportedMeasurements);
            }
        }

        private FieldContainers GetAssayFieldContainers(Containers<double> containers,
            SupportedMeasurements measurementsContainer)
        {
            // Passing NumPositions from the raw containers keeps the field data sized to the same
            // number of positions.
            return PmcFieldDataParser.Parse(
                AssayRunDetails.Assay.UserData.FieldData.Contents.Value,
                measurementsContainer,
                containers.NumPositions);
        }

        private Containers<double> CreateAssayContainers(LayoutDetails.Layout layout, 
            SupportedMeasurements measurementsContainer, MatrixTransformAnalysis mtaConfig = null)
        {
            // The flagged point list may be null when the helper returns null.
            var flaggedPoints = RunDetailsHelpers.GetFlaggedPointsAndPositions(AssayRunDetails)?.ToList();

            // Without an MTA configuration, the flagged points are passed through unchanged.
            var rawInvalidatedPoints = mtaConfig == null ? flaggedPoints : 
                GetInvalidatedRawPointsWithOffset(mtaConfig, flaggedPoints);

            return PmcExtensions.Parse(
                AssayRunDetails?.Assay?.UserData?.RawData?.Contents?.Value,
                measurementsContainer,
                layout,
                rawInvalidatedPoints);
        }

        private List<DataPointReference> GetInvalidatedRawPointsWithOffset(MatrixTransformAnalysis mta,
            IReadOnlyList<DataPointReference> flaggedPoints)
        {
            // Only raw matrices that are not DynamicRange count. For example, three raw matrices
            // with one DynamicRange give a count of 2.
            var mtaMatricesCount =
                mta.Raw.Count(m => m.Type != RawMatrixType.DynamicRange);
            if (flaggedPoints == null)
            {
                return null;
            }

            // With a count of 2, points in matrices 0 and 1 are kept and a point in matrix 2 is
            // dropped.
            return flaggedPoints.Where(p => p.Matrix < mtaMatricesCount).ToList();
        }
    }
}
