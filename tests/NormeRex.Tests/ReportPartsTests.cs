using System;
using System.IO;
using System.Linq;
using System.Text;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Reporting;
using PristimaExport = NormeRex.ExportMethods.Pristima.Pristima;
using NormeRex.Desktop.QualityControl;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.QualityControl;
using NormeRex.ReportXmlConversion;
using Xunit;

namespace NormeRex.Tests
{
    // The desktop's report export (NormeRex.Desktop.Reporting): a saved report exported through an XSL transformation
    // (Reporting's XslTransformExport runs XsltExporter, internal, reached here by its name), and the export
    // configuration's rules; the Pristima export method writing its results file from a calculated analysis; the QC
    // analysis' CUSUM chart.
    public class ReportPartsTests : IDisposable
    {
        private const string TextIdsStylesheet =
            "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
            "<xsl:output method=\"text\"{0}/>" +
            "<xsl:template match=\"/\"><xsl:for-each select=\"/Report/Text\"><xsl:value-of select=\"@Id\"/>;</xsl:for-each></xsl:template>" +
            "</xsl:stylesheet>";

        private readonly string _root = Path.Combine(Path.GetTempPath(), "repparts-" + Guid.NewGuid().ToString("N"));
        private readonly TestLog log = new TestLog();

        public ReportPartsTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void SavedReportIsExportedThroughTheXslTransformation()
        {
            var report = WriteReport("Summary", "Plate1");
            var stylesheet = WriteStylesheet("");
            var output = Path.Combine(_root, "report.txt");

            Assert.True(Export(report, output, stylesheet, Encoding.UTF8, out string error), error);

            // The report's default namespace is taken away first, so the stylesheet's plain paths match.
            Assert.Equal("Summary;Plate1;", File.ReadAllText(output));
        }

        [Fact]
        public void OutputEncodingIsTheStylesheetsOwnOrElseTheDefault()
        {
            var report = WriteReport("Résumé");
            var unnamed = Path.Combine(_root, "unnamed.txt");
            var named = Path.Combine(_root, "named.txt");

            Assert.True(Export(report, unnamed, WriteStylesheet(""), Encoding.Unicode, out string error), error);
            Assert.True(Export(report, named, WriteStylesheet(" encoding=\"iso-8859-1\""), Encoding.Unicode, out error), error);

            Assert.Equal(Encoding.Unicode.GetPreamble(), File.ReadAllBytes(unnamed).Head(2));
            Assert.Equal("Résumé;", File.ReadAllText(unnamed, Encoding.Unicode));
            Assert.Equal(new byte[] { (byte)'R', 0xE9 }, File.ReadAllBytes(named).Head(2));
        }

        [Fact]
        public void MissingStylesheetFailsWithItsMessageAndWritesNothing()
        {
            var output = Path.Combine(_root, "out.xml");

            Assert.False(Export(WriteReport("Summary"), output, Path.Combine(_root, "missing.xslt"), null, out string error));

            Assert.Equal("XSLT transformation file does not exist.", error);
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void ExportConfigurationGivesExtensionFormatAndKind()
        {
            var xslt = new ResultsExport { TargetType = ResultsExportTargetType.XSLT, XsltOptions = new ResultsExportXsltOptions() };
            Assert.Equal(".xml", xslt.GetExportResultsExtension());
            xslt.XsltOptions.XsltExtention = ".csv";
            Assert.Equal(".csv", xslt.GetExportResultsExtension());
            Assert.True(xslt.IsCustomExport());
            Assert.Equal(FileSaveFormat.Unknown, xslt.GetExportResultsSaveFormat());

            var workbook = new ResultsExport { TargetType = ResultsExportTargetType.XlsxWorkbook };
            Assert.Equal(FileSaveFormat.Xlsx, workbook.GetExportResultsSaveFormat());
            Assert.False(workbook.IsCustomExport());
            Assert.Equal(ResultsExportTargetType.DOCX, NormeRex.PlugIns.Reporting.ReportFormat.DOCX.Convert());
        }

        [Fact]
        public void PristimaExportWritesTheStandardsAndLimitsOfTheCurveFit()
        {
            var export = new PristimaExport(log);
            export.ApplySettings("<Pristima ResultsMatrix=\"1\" />");

            var result = export.Export(PristimaData(ClassName.StandardCurveFit));

            Assert.True(result.IsSuccess, result.ErrorMessage);
            Assert.Equal(_root, Path.GetDirectoryName(result.Result));
            Assert.EndsWith(".txt", result.Result);
            // The standards' concentrations and the fit's limits (its output variables) in the results matrix's format.
            Assert.Equal("Group:\tStandards\r\nSample\tConc\r\nSt01\t100.000\r\nSt02\t50.0000\r\nLLoQ\t12.5000\r\nULoQ\t200.000\r\n~End",
                File.ReadAllText(result.Result, Encoding.GetEncoding("windows-1252")));
        }

        [Fact]
        public void PristimaExportWritesEachPlatesOwnLimitsOfQuantitation()
        {
            var export = new PristimaExport(log);
            export.ApplySettings("<Pristima ResultsMatrix=\"1\" />");
            var data = PristimaData(ClassName.StandardCurveFit);
            // A second plate, whose fit has limits of its own.
            var results = ModelSerializer.DeserializeString<EvaluationResults>(data.EvaluationResultsXml);
            results.RawData += "Plate 2\nAbsorbance\n0.8 0.4 -\n0.6 0.2 -\nConc\n100 50 -\n70 20 -\n";
            results.TransformOutputVariables = results.TransformOutputVariables.Concat(new[]
            {
                new EvaluationResultsVariable { ContainerIndex = 2, ReferenceName = "TOV1.LLOQ", Value = 6.25 },
                new EvaluationResultsVariable { ContainerIndex = 2, ReferenceName = "TOV1.ULOQ", Value = 100 },
            }).ToArray();
            data.EvaluationResultsXml = ModelSerializer.SerializeToString(results);

            var result = export.Export(data);

            Assert.True(result.IsSuccess, result.ErrorMessage);
            var lines = File.ReadAllText(result.Result, Encoding.GetEncoding("windows-1252")).Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal(new[] { "LLoQ\t12.5000", "ULoQ\t200.000", "LLoQ\t6.25000", "ULoQ\t100.000" }, lines.Where(l => l.StartsWith("LLoQ") || l.StartsWith("ULoQ")));
        }

        [Fact]
        public void PristimaExportRefusesAnAnalysisWithoutAStandardCurveFit()
        {
            var export = new PristimaExport(log);
            export.ApplySettings("<Pristima ResultsMatrix=\"1\" />");

            var result = export.Export(PristimaData(ClassName.MatrixExpression));

            Assert.Equal("There is no Standard Curve Fit transform defined.", result.ErrorMessage);
            Assert.Null(result.Result);
            Assert.Throws<ArgumentException>(() => export.ApplySettings("<Other />"));
        }

        [Fact]
        public void CusumChartOfTheQcObservationsHoldsTheTabularSumsAndTheirLimits()
        {
            var runs = new[] { 9.0, 11, 9, 11 }.Select((value, i) =>
                new ResultsQualityMeasurement(null, null, WriteQcReport("run" + i, value), "Run" + i, new DateTime(2026, 1, i + 1), new assay()));
            var current = ResultsQualityMeasurement.CreateCurrent(null, null, WriteQcReport("current", 10), "Run5.assay-results", new assay());
            var observation = new ObservationSettings
            {
                Name = "Control",
                Expression = "/Report/Value",
                IsExpressionXPath = true,
                Output = ObservationOutput.Cusum,
                SDLimits = 3,
                SDLimitsSpecified = true,
            };
            var settings = new NormeRex.Data.Xml.QualityControl { Files = new QualityControlFiles(), Observations = new[] { observation } };

            var result = new QualityControlAnalysis(new QcRuns(runs), log).PerformAnalysis(settings, new QcConfiguration(false), current);

            Assert.True(result.IsSuccess, result.ErrorMessage);
            var chart = result.GenerateMergedReport().Items.OfType<ReportChart>().Single();
            Assert.Equal("CUSUM", chart.Title);
            // Mean 10, SD 1: the slack is 0.5, each sum is clamped at zero; the limits are 3 SD about zero.
            Assert.Equal(new[] { 0, 0.5, 0, 0.5, 0 }, chart.Data.Single(d => d.Name == "C +").Point.Select(p => p.Y));
            Assert.Equal(new[] { -0.5, 0, -0.5, 0, 0 }, chart.Data.Single(d => d.Name == "C -").Point.Select(p => p.Y));
            Assert.All(chart.Data.Single(d => d.Name == "Upper CUSUM").Point, p => Assert.Equal(3, p.Y));
            Assert.All(chart.Data.Single(d => d.Name == "Lower CUSUM").Point, p => Assert.Equal(-3, p.Y));
        }

        private string WriteQcReport(string name, double value)
        {
            var path = Path.Combine(_root, name + ".report.xml");
            File.WriteAllText(path, "<Report><Value>" + value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</Value></Report>");
            return path;
        }

        private MTAExportReportData PristimaData(ClassName fitClass)
        {
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Absorbance", Type = MatrixType.Endpoint } },
                sections = new assaySection[0],
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Matrices = new[] { new MatrixSettings { Id = "Raw1" }, new MatrixSettings { Id = "Conc" } },
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[]
                    {
                        new Transform
                        {
                            ClassName = fitClass,
                            Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Conc" } } },
                            Settings = new TransformSettings { Item = new StandardCurveFitSettings { StandardType = 2, Concentrations = "100,50" } },
                        },
                    },
                },
            });
            var run = new AssayRunDetails
            {
                Assay = new AssayRunDetailsAssay
                {
                    UserData = new AssayRunDetailsAssayUserData
                    {
                        Layout = new AssayRunDetailsAssayUserDataLayout { UserLayout = ModelSerializer.DeserializeString<UserLayoutType>(
                            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
                            "<SampleTypes><SampleType Id=\"2\" Name=\"Standard\" /><SampleType Id=\"5\" Name=\"Sample\" /></SampleTypes>" +
                            "<SingleLayoutLight NumPositions=\"4\"><LayoutPositions>" +
                            "<LayoutPos Id=\"1\" TypeId=\"2\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"2\" />" +
                            "<LayoutPos Id=\"4\" TypeId=\"5\" Group=\"1\" /><LayoutPos Id=\"5\" TypeId=\"5\" Group=\"2\" />" +
                            "</LayoutPositions></SingleLayoutLight></UserLayoutType>") },
                        Properties = new AssayRunDetailsAssayUserDataItem[0],
                    },
                },
            };
            var results = new EvaluationResults
            {
                Assay = assay,
                Flagged = new EvaluationResultsFlagged(),
                RawData = "Plate 1\nAbsorbance\n0.9 0.5 -\n0.7 0.3 -\nConc\n100 50 -\n75 25 -\n",
                TransformOutputVariables = new[]
                {
                    new EvaluationResultsVariable { ContainerIndex = 1, ReferenceName = "TOV1.LLOQ", Value = 12.5 },
                    new EvaluationResultsVariable { ContainerIndex = 1, ReferenceName = "TOV1.ULOQ", Value = 200 },
                },
            };
            var reportPath = Path.Combine(_root, "run.report.xml");
            File.WriteAllText(reportPath, "<Report />");
            return new MTAExportReportData
            {
                EvaluationResultsXml = ModelSerializer.SerializeToString(results),
                ConfigXml = ModelSerializer.SerializeToString(assay),
                AssayRunDetailsXml = ModelSerializer.SerializeToString(run),
                ReportPath = reportPath,
                OutputFilePathBase = Path.Combine(_root, "pristima"),
            };
        }

        private string WriteReport(params string[] textIds)
        {
            var report = new Report { Items = Array.ConvertAll(textIds, id => (BaseReportElement)new ReportText { Id = id }) };
            var path = Path.Combine(_root, "results.report.xml");
            Assert.True(ModelSerializer.SerializeToFile(report, path));
            return path;
        }

        private string WriteStylesheet(string outputEncoding)
        {
            var path = Path.Combine(_root, Guid.NewGuid().ToString("N") + ".xslt");
            File.WriteAllText(path, string.Format(TextIdsStylesheet, outputEncoding));
            return path;
        }

        private static bool Export(string reportPath, string outputPath, string stylesheetPath, Encoding defaultEncoding, out string error)
        {
            var type = typeof(NormeRex.Desktop.Reporting.Reporting).Assembly.GetType("Support.XsltExporter", true);
            var exporter = Activator.CreateInstance(type, reportPath, outputPath, stylesheetPath);
            type.GetProperty("DefaultEncoding").SetValue(exporter, defaultEncoding);
            var args = new object[] { null };
            var result = (bool)type.GetMethod("TryExport").Invoke(exporter, args);
            error = (string)args[0];
            return result;
        }

        private sealed class QcRuns : IQualityMeasurementProvider
        {
            private readonly System.Collections.Generic.IEnumerable<IQualityMeasurement> runs;

            public QcRuns(System.Collections.Generic.IEnumerable<IQualityMeasurement> runs)
            {
                this.runs = runs;
            }

            public System.Collections.Generic.IEnumerable<IQualityMeasurement> GetMeasurements(NormeRex.Data.Xml.QualityControl qualityControl) => runs;
        }

        private sealed class TestLog : ILog
        {
            public readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();

            public void SetApplicationName(string applicationName = null) { }
            public void Trace(string message, Exception exception = null) => Lines.Add(message);
            public void Debug(string message, Exception exception = null) => Lines.Add(message);
            public void Info(string message, Exception exception = null) => Lines.Add(message);
            public void Warn(string message, Exception exception = null) => Lines.Add(message);
            public void Error(string message, Exception exception = null) => Lines.Add(message + exception);
            public void Fatal(string message, Exception exception = null) => Lines.Add(message + exception);
        }
    }

    internal static class ReportPartsBytes
    {
        public static byte[] Head(this byte[] bytes, int count)
        {
            var start = new byte[Math.Min(count, bytes.Length)];
            Array.Copy(bytes, start, start.Length);
            return start;
        }
    }
}
