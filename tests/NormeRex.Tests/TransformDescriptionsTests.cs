namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using Xunit;
    using static NormeRex.Tests.MatrixTransformRun;

    /// <summary>
    /// The transforms configuration report item (TransformsConfigurationGenerator) describes each step by
    /// DescriptionBuilder, its describer filling the catalogue's text from the step's settings: the protocol runs through
    /// the MatrixTransform plug-in, loaded by AnalysisPlugInProxy as the Analysis program loads it.
    /// </summary>
    public class TransformDescriptionsTests : IClassFixture<XDisplayFixture>, IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TransformDescriptionsTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> errors = new List<string>();

        // A 4 x 2 plate: standards (type 2) at 1-4, the blank (type 3, group 1) at 5 and 6, samples (type 4) at 7 and 8.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"4\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" Colour=\"White\" /><SampleType Id=\"2\" Name=\"Standard\" Colour=\"Red\" />" +
            "<SampleType Id=\"3\" Name=\"Blank\" Colour=\"Gray\" /><SampleType Id=\"4\" Name=\"Unknown\" Colour=\"Blue\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"8\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"2\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"2\" /><LayoutPos Id=\"3\" TypeId=\"2\" Group=\"3\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"2\" Group=\"4\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"1\" />" +
            "<LayoutPos Id=\"7\" TypeId=\"4\" Group=\"1\" /><LayoutPos Id=\"8\" TypeId=\"4\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        // The standards read 10 x concentration + 5, the blank 5.
        private const string Readings = "Plate 1\nReading\n15 25 35 45\n5 5 25 30\n";

        public TransformDescriptionsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // A blank correction then a standard curve fit: the stored report's transforms configuration names each step
        // and gives its own description, the blank sample of the one and the fit method and standards of the other.
        [Fact]
        public void TheTransformsConfigurationDescribesEachStepFromItsSettings()
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");

            var built = RunPlugIn(folder, errors, Assay(), RunDetailsFile(folder, PlateLayout, Readings), reportPath);

            Assert.True(errors.Count == 0, string.Join("\n", errors));
            Assert.True(built);
            var texts = XDocument.Load(reportPath).Descendants().Where(e => ((string)e.Attribute("Id"))?.StartsWith("TC1") == true)
                .SelectMany(e => e.DescendantsAndSelf()).Where(e => !e.HasElements).Select(e => e.Value.Trim()).ToList();
            Assert.Contains("1. Blank Correction", texts);
            Assert.Contains("Subtracts the average of the values of Blank1 from each value.", texts);
            Assert.Contains("2. Standard Curve Fit", texts);
            Assert.Contains(texts, t => t.StartsWith("Fits Linear Regression to the Standards at their known concentrations (1"));
        }

        /// <summary>
        /// The protocol: one endpoint reading, a blank correction of it by the blank group 1 and a linear standard curve fit
        /// of the corrected values (standards of type 2 at 1 to 4), and a transforms configuration report item.
        /// </summary>
        private static string Assay()
        {
            var blank = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"2,3,4\" />");
            blank.Item = new TransformSettingsBlankCorrection { BlankType = 3, BlankTypeSpecified = true, BlankGroup = "1" };
            var fit = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"4\" />");
            fit.Item = new StandardCurveFitSettings
            {
                StandardType = 2,
                Concentrations = "1,2,3,4",
                FitMethod = FitMethod.LinearRegression,
                FitToStandard = MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points,
                CalculateFrom = CurveFitCalculateFrom.Replicates,
            };
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 4, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } },
                sections = new assaySection[0],
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[]
                    {
                        new Transform
                        {
                            ClassName = ClassName.BlankCorrection,
                            Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Corrected" } } },
                            Settings = blank,
                        },
                        new Transform
                        {
                            ClassName = ClassName.StandardCurveFit,
                            Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Corrected" } }, Output = new[] { new OutputMatrix { Id = "Conc" } } },
                            Settings = fit,
                        },
                    },
                },
                Report = new MatrixTransformAnalysisReport
                {
                    FontName = "Arial",
                    FontSize = 9,
                    Items = new ReportItemBase[] { new TransformsConfigurationReport { Id = "TC1", Title = "Transforms" } },
                },
            });
            return assay.SerializeToString();
        }
    }
}
