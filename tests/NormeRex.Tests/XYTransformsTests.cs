namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Configuration;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;
    using static NormeRex.Tests.MatrixTransformRun;

    /// <summary>
    /// TransformFactory's XY transforms, group statistics and standard curve from the library, calculated by the
    /// MatrixTransform plug-in as the Analysis program runs it (AnalysisPlugInProxy), on a 3 x 2 plate.
    /// </summary>
    public class XYTransformsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "XYTransformsTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> errors = new List<string>();

        public XYTransformsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // Each well's four kinetic readings (x;y, x the reading's time): the average of the readings, the steepest slope of two
        // neighbouring readings (upwards where the readings rise, downwards where they fall) and the area under the curve
        // (trapezia): 1 3 7 9 gives 5, 4 and 2 + 5 + 8 = 15; 10 8 4 2 gives 6, -4 and 9 + 6 + 3 = 18.
        [Fact]
        public void AKineticProtocolReducesEachWellsReadings()
        {
            var assay = Assay(MatrixType.Kinetics, RawMatrixType.Kinetics, "3",
                Step(ClassName.XYReductionAverage, new TransformSettingsXYReductionAverage(), "Average"),
                Step(ClassName.XYReductionMaximumSlope, new MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlope(), "Slope"),
                Step(ClassName.XYReductionAreaUnderCurve, new MatrixTransformAnalysisTransformsTransformSettingsXYReductionAreaUnderCurve(), "Area"));

            var matrices = Run(assay, SamplesLayout, "A1 1;1 2;3 3;7 4;9\nA2 1;10 2;8 3;4 4;2\nA3 1;0 2;1 3;3 4;4\nB1 1;2 2;2 3;2 4;2\nB2 1;2 2;2 3;2 4;2\nB3 1;2 2;2 3;2 4;2\n");

            Assert.Empty(errors);
            Assert.Equal(new double[] { 5, 6, 2, 2, 2, 2 }, matrices["Average"]);
            Assert.Equal(new double[] { 4, -4, 2, 0, 0, 0 }, matrices["Slope"].Select(v => Math.Round(v, 9)));
            Assert.Equal(new double[] { 15, 18, 6, 6, 6, 6 }, matrices["Area"].Select(v => Math.Round(v, 9)));
        }

        // Readings an XY step cannot use as its settings ask: a baseline correction by the average of the 0 lowest readings
        // flags each well and the calculation goes on; an X at Y cursor (4) that falls between two readings taken at the same
        // time (2;2 and 2;6) is at that time.
        [Fact]
        public void XYStepsFlagWellsTheyCannotCorrectAndReadACursorOnAVerticalStep()
        {
            var assay = Assay(MatrixType.Kinetics, RawMatrixType.Kinetics, "3",
                Step(ClassName.XYBaselineCorrection, new MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrection { Method = MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageOfNLowest, MethodSpecified = true, N = 0, NSpecified = true }, "Corrected"),
                Step(ClassName.XYReductionXAtY, new MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtY { Cursor = "4" }, "X"));

            var matrices = Run(assay, SamplesLayout, "A1 1;1 2;2 2;6 3;7\nA2 1;1 2;3 3;5 4;7\nA3 1;1 2;3 3;5 4;7\nB1 1;1 2;3 3;5 4;7\nB2 1;1 2;3 3;5 4;7\nB3 1;1 2;3 3;5 4;7\n");

            Assert.Empty(errors);
            Assert.All(matrices["Corrected"], v => Assert.True(double.IsNaN(v)));
            Assert.Equal(new[] { 2, 2.5, 2.5, 2.5, 2.5, 2.5 }, matrices["X"].Select(v => Math.Round(v, 9)));
        }

        // A %CV outlier removal that may take two readings a well: A1's 30 lies far from 10 and 10.5, is taken out, and the
        // two readings left (%CV under 15) stay, so the well's average is theirs; B1's 10 and 20 (%CV over 15) are both
        // taken out after 40, and its average has no readings.
        [Fact]
        public void HorizontalOutlierRemovalKeepsTheTwoReadingsLeftOnceTheirCVIsUnderTheThreshold()
        {
            var removal = Step(ClassName.XYOutlierRemovalForHorizontal, new MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemovalForHorizontal { PCVThreshold = "15", OutliersToRemove = 2, OutliersToRemoveSpecified = true }, "Kept");
            var average = Step(ClassName.XYReductionAverage, new TransformSettingsXYReductionAverage(), "Average");
            average.Matrices.Input[0].Id = "Kept";
            var assay = Assay(MatrixType.Kinetics, RawMatrixType.Kinetics, "3", removal, average);

            var matrices = Run(assay, SamplesLayout, "A1 1;10 2;10.5 3;30\nA2 1;2 2;2 3;2\nA3 1;2 2;2 3;2\nB1 1;10 2;20 3;40\nB2 1;2 2;2 3;2\nB3 1;2 2;2 3;2\n");

            Assert.Empty(errors);
            Assert.Equal(10.25, Math.Round(matrices["Average"][0], 9));
            Assert.True(double.IsNaN(matrices["Average"][3]));
        }

        // The average and %CV of each sample group (A1 A2, A3 B1, B2 B3), given to each position of the group.
        [Fact]
        public void GroupStatisticsGiveEachSampleGroupsAverageAndCV()
        {
            var assay = Assay(MatrixType.Endpoint, RawMatrixType.Endpoint, "3",
                Step(ClassName.Average, new TransformSettingsAverage(), "Average"),
                Step(ClassName.PercentageCV, new TransformSettingsPercentageCV(), "CV"));

            var matrices = Run(assay, SamplesLayout, "10 20 30\n40 50 60\n");

            Assert.Empty(errors);
            Assert.Equal(new double[] { 15, 15, 35, 35, 55, 55 }, matrices["Average"]);
            var sd = Math.Sqrt(50);
            Assert.Equal(new[] { 100 * sd / 15, 100 * sd / 15, 100 * sd / 35, 100 * sd / 35, 100 * sd / 55, 100 * sd / 55 }.Select(v => Math.Round(v, 4)),
                matrices["CV"].Select(v => Math.Round(v, 4)));
        }

        // A standard curve fit protocol is calculated in the Analysis program, its chart of the standards (1, 2 and 4 read 3, 5
        // and 9: y = 2x + 1) beside the results, and the Save To Library step saves its curve; a protocol's standard curve from
        // the library reads that curve with its fit method: the samples read 7, 11 and 3 are at 3, 5 and 1.
        [Fact]
        public void ACurveSavedToTheLibraryGivesTheSamplesConcentrationsByItsFitMethod()
        {
            var fitted = new System.Xml.XmlDocument();
            fitted.LoadXml(ModelSerializer.SerializeToString(new MatrixTransformAnalysis
            {
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[] { new Transform { ClassName = ClassName.StandardCurveFit, Settings = new TransformSettings { Units = "ng", Item = new StandardCurveFitSettings { FitMethod = FitMethod.LinearRegression, WeightMethod = CurveFitWeightMethod.OneOverReadingSquared, WeightMethodSpecified = true, StandardType = 5 } } } },
                },
            }));
            using (var protocols = new AnalysisQualityPrintTweaksTests())
            using (var container = protocols.OpenProtocol(new string[0], Fake<NormeRex.PlugIns.Licensing.ILicenseFeatures>(), out var package, out var hub, plugIn: new assayPlugIn { Type = assayPlugInType.MatrixTransformAnalysis, Any = fitted.DocumentElement }))
            {
                container.RegisterInstance(Fake<IAssayData>(("get_ResultsFolderPath", _ => protocols.folder), ("get_CurvesFolderPath", _ => folder)));
                AnalysisQualityPrintTweaksTests.Calculate(container, hub);
                var standards = new[] { new ChartTypeDataSeriesPoint { X = 1, Y = 3 }, new ChartTypeDataSeriesPoint { X = 2, Y = 5 }, new ChartTypeDataSeriesPoint { X = 4, Y = 9 } };
                var chart = new AnalysisControl
                {
                    Chart = new ChartType
                    {
                        Data = new ChartTypeData
                        {
                            Series = new[]
                            {
                                new ChartTypeDataSeries { Name = "Unknown", Point = standards, Appearance = new ChartTypeDataSeriesAppearance { MarkerColour = "Red" } },
                                new ChartTypeDataSeries { Name = "Average", Point = standards, Appearance = new ChartTypeDataSeriesAppearance() },
                            },
                        },
                    },
                };
                Assert.True(ModelSerializer.SerializeToFile(chart, package.Results.Latest.ReportFilePath.Replace(".report.xml", ".Chart2_1_1.analysiscontrol.xml")));

                // As the chart's Save To Library opens its step and its Finish saves the curve.
                var step = new NormeRex.Desktop.Analysis.ViewModels.SaveToLibraryStepViewModel(container, 1, 1) { Description = "Lot 7 standards" };
                try
                {
                    step.Name = "Line";
                }
                catch (FileNotFoundException missing) when (missing.Message.Contains("PresentationCore"))
                {
                    // The setter ends by refreshing the Finish button (WPF's CommandManager), which Mono does not have.
                }

                step.FinishCommand.Execute(null);
                var saved = ModelSerializer.DeserializeFile<Curve>(Path.Combine(folder, "Line.curve.xml"));
                Assert.Equal("Lot 7 standards", saved.Description);
                Assert.Equal(Path.Combine(protocols.folder, "Elisa results (1).assay-results"), saved.CreatorFilePath.Replace('\\', Path.DirectorySeparatorChar));
                package.Dispose();
            }

            var assay = Assay(MatrixType.Endpoint, RawMatrixType.Endpoint, "3",
                Step(ClassName.StandardCurveFitFromLibrary, new TransformSettingsStandardCurveFitFromLibrary { CurveFilePath = Path.Combine(folder, "Line.curve.xml") }, "Concentration"));

            var matrices = Run(assay, StandardsLayout, "3 5 9\n7 11 3\n");

            Assert.Empty(errors);
            Assert.Equal(new[] { 3.0, 5, 1 }, matrices["Concentration"].Skip(3).Select(v => Math.Round(v, 6)));
            // The transform's outputs as the results keep them: the curve's fit method and weighting.
            var outputs = File.ReadAllText(Path.Combine(folder, "run1.evaluationresult.xml"));
            Assert.Contains("Name=\"FitMethodStr\" Value=\"LinearRegression\"", outputs);
            Assert.Contains("Name=\"WeightMethodStr\" Value=\"1/y2\"", outputs);
        }

        // A Y at X step without its cursor: its own settings check refuses it and the calculation stops with its message.
        [Fact]
        public void AnXYStepWhoseSettingsItsValidationRefusesStopsTheCalculation()
        {
            var assay = Assay(MatrixType.Kinetics, RawMatrixType.Kinetics, "3",
                Step(ClassName.XYReductionYAtX, new TransformSettingsXYReductionYAtX(), "Y"));

            var reportPath = Path.Combine(folder, "run1.report.xml");
            var built = RunPlugIn(folder, errors, assay, RunDetailsFile(folder, SamplesLayout, "Plate 1\nReading\nA1 1;1 2;2\n"), reportPath);

            Assert.False(built);
            Assert.False(File.Exists(reportPath));
            Assert.Contains(errors, e => e.Contains("Cursor settings required."));
        }

        private const string SamplesLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" Colour=\"White\" /><SampleType Id=\"3\" Name=\"Sample\" Colour=\"Blue\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"3\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"3\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        private const string StandardsLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"2\" Name=\"Standard\" Colour=\"Red\" /><SampleType Id=\"3\" Name=\"Sample\" Colour=\"Blue\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"2\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"2\" /><LayoutPos Id=\"3\" TypeId=\"2\" Group=\"3\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"3\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        private static Transform Step(ClassName className, object item, string output)
        {
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" FlagCascade=\"true\" />");
            settings.Item = item;
            return new Transform
            {
                ClassName = className,
                Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = output, Name = output } } },
                Settings = settings,
            };
        }

        /// <summary> The protocol: one reading of the type given, each step reading it. </summary>
        private static string Assay(MatrixType type, RawMatrixType rawType, string types, params Transform[] steps)
        {
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Reading", Type = type } },
                sections = new assaySection[0],
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = rawType } },
                Transforms = new MatrixTransformAnalysisTransforms { Transform = steps },
                Report = new MatrixTransformAnalysisReport { FontName = "Arial", FontSize = 9 },
            });
            return assay.SerializeToString();
        }

        /// <summary> Runs the protocol on the readings and reads back each calculated matrix's values by its name. </summary>
        private Dictionary<string, double[]> Run(string assayXml, string layout, string readings)
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");
            Assert.True(RunPlugIn(folder, errors, assayXml, RunDetailsFile(folder, layout, "Plate 1\nReading\n" + readings), reportPath), string.Join("\n", errors));
            var text = File.ReadAllText(Path.Combine(folder, "run1.matrix.txt"));
            return ReadMatrices(text);
        }

        /// <summary> The calculated matrices' file: each matrix's name, then its rows of values ("-" for none). </summary>
        private static Dictionary<string, double[]> ReadMatrices(string text)
        {
            var result = new Dictionary<string, double[]>();
            string name = null;
            var values = new List<double>();
            foreach (var line in text.Replace("\r\n", "\n").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                var cells = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (cells.All(c => c == "-" || double.TryParse(c, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                {
                    values.AddRange(cells.Select(c => c == "-" ? double.NaN : double.Parse(c, CultureInfo.InvariantCulture)));
                    continue;
                }
                if (name != null)
                {
                    result[name] = values.ToArray();
                }
                name = line;
                values = new List<double>();
            }
            if (name != null)
            {
                result[name] = values.ToArray();
            }
            return result;
        }
    }
}
