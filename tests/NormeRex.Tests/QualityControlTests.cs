using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.IO;
using NormeRex.Desktop.QualityControl;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.QualityControl;
using NormeRex.QualityControl.Reports;
using Xunit;

namespace NormeRex.Tests
{
    using QualityControl = NormeRex.Data.Xml.QualityControl;

    // The QC settings (*.qc.xml), the results files they name, and the QC analysis (NormeRex.QualityControl) of results
    // reports as the Analysis program's reporter runs it (its current results measurement, the QC analysis' rules and tables).
    public class QualityControlTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "qc-" + Guid.NewGuid().ToString("N"));
        private readonly TestLog log = new TestLog();

        public QualityControlTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void QcSettingsFileIsSavedAndReadAndItsFolderGivesTheNewestResultsWithinTheLimit()
        {
            for (int i = 1; i <= 3; i++)
            {
                var run = Path.Combine(folder, "run" + i + ".assay-results");
                File.WriteAllText(run, "results");
                File.SetLastWriteTimeUtc(run, new DateTime(2026, 1, i, 0, 0, 0, DateTimeKind.Utc));
            }
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a results file");
            var qcFile = Path.Combine(folder, "control.qc.xml");
            var settings = new QualityControl
            {
                Files = new QualityControlFiles
                {
                    Folder = folder,
                    Search = "*.assay-results",
                    Limit = new Limit { Number = 2, NumberSpecified = true, OrderBy = OrderBy.MostRecentFirst }
                },
                Observations = new[] { CreateObservation(new ObservationSettingsRule { Expression = "x<5", Description = "Below 5" }) }
            };

            // As the QC wizard saves and opens them (its finish step and context factory).
            FileOperations.Default.Serialize(qcFile, settings);
            var read = FileOperations.Default.Deserialize<QualityControl>(qcFile, false);

            Assert.Equal("x<5", read.Observations.Single().Rules.Single().Expression);
            Assert.True(read.Files.Limit.NumberSpecified);
            var files = new QualitySettingsMeasurementEnumerator(FileOperations.Default, new DiskFileSystem(log)).Enumerate(read).ToList();
            Assert.Equal(new[] { "run3", "run2" }, files.Select(f => f.Name));
        }

        [Fact]
        public void QcAnalysisOfTheCurrentResultsReportsTheFailingRule()
        {
            var history = new[] { 4.0, 4.5 }.Select((value, i) =>
                new ResultsQualityMeasurement(null, null, WriteReport("past" + i, value), "Run" + i, new DateTime(2026, 1, i + 1), new assay()));
            var current = ResultsQualityMeasurement.CreateCurrent(null, null, WriteReport("current", 10), "Run3.assay-results", new assay());
            var settings = new QualityControl
            {
                Files = new QualityControlFiles(),
                Observations = new[]
                {
                    CreateObservation(
                        new ObservationSettingsRule { Expression = "mean(obs)>0", Description = "Positive mean" },
                        new ObservationSettingsRule { Expression = "x<5", Description = "Latest below 5" })
                }
            };

            var result = new QualityControlAnalysis(new MeasurementList(history), log)
                .PerformAnalysis(settings, new QcConfiguration(false), current);

            Assert.True(result.IsSuccess, result.ErrorMessage);
            var observation = result.ObservationReports.Single();
            Assert.Equal(ObservationResultType.Fail, observation.Result.Type);
            Assert.Equal("Latest below 5", observation.Result.Summary);
            var rules = result.GenerateMergedReport().Items.OfType<GroupTable>().Single(t => t.Id == "ControlRulesTable");
            Assert.Equal(new[] { " Pass", " Fail" }, rules.Row.Select(r => r.Col[0].Text[0]));
            Assert.Equal("Yellow", rules.Row[1].BackColour);
            Assert.Equal(new[] { 4.0, 4.5, 10.0 }, observation.Variables.Single(v => v.Name == "QC.Control").Value);
        }

        [Fact]
        public void LeveyJenningsObservationFailsWithTheResultOutsideItsSDLimitsHighlighted()
        {
            var result = AnalyseLeveyJennings(new[] { 10, 10.2, 9.8, 10.1, 9.9 }, 15);

            Assert.True(result.IsSuccess, result.ErrorMessage);
            Assert.Equal(ObservationResultType.Fail, result.ObservationReports.Single().Result.Type);
            var report = result.GenerateMergedReport();
            var chart = report.Items.OfType<ReportChart>().Single();
            Assert.Equal("Levey–Jennings", chart.Title);
            Assert.Equal(new[] { "6" }, chart.Data.Single(d => d.Name == "Above Range").Point.Select(p => p.X));
            var summary = report.Items.OfType<GroupTable>().Single(t => t.Id == "ControlObservationsSummary");
            Assert.Equal(" 1 (of 6) observations are outside the ±2SD range; these are highlighted.", summary.Row.Single().Col[0].Text[0]);
        }

        [Fact]
        public void LeveyJenningsChartOfEqualResultsKeepsAHeightOnItsAxis()
        {
            var result = AnalyseLeveyJennings(new[] { 10.0, 10.0 }, 10);

            var yAxis = result.GenerateMergedReport().Items.OfType<ReportChart>().Single().Axis.Single(a => a.Id == ReportChartAxisID.y);
            Assert.True(yAxis.Min < 10 && yAxis.Max > 10, yAxis.Min + ".." + yAxis.Max);
        }

        [Fact]
        public void CurrentResultsWithoutTheirReportAreExcludedAndTheObservationReportsTheError()
        {
            var runs = new[] { 4.0, 4.5 }.Select((value, i) =>
                new ResultsQualityMeasurement(null, null, WriteReport("run" + i, value), "Run" + i, new DateTime(2026, 1, i + 1), new assay()));
            var current = ResultsQualityMeasurement.CreateCurrent(null, null, Path.Combine(folder, "missing.report.xml"), "Run3.assay-results", new assay());
            var settings = new QualityControl { Files = new QualityControlFiles(), Observations = new[] { CreateObservation() } };

            var result = new QualityControlAnalysis(new MeasurementList(runs), log).PerformAnalysis(settings, new QcConfiguration(false), current);

            var observation = result.ObservationReports.Single();
            Assert.Equal(ObservationResultType.Error, observation.Result.Type);
            Assert.Equal("The observation expression (/Report/Value) could not be evaluated for some observations. Failed to evaluate XPath expression.", observation.Result.Summary);
            var excluded = result.GenerateMergedReport().Items.OfType<GroupTable>().Single(t => t.Id == "ControlExcludedObservationsTable");
            Assert.Equal(new[] { "(Current)", "Failed to evaluate XPath expression." }, excluded.Row.Single().Col.Take(2).Select(c => c.Text[0]));
        }

        private static ObservationSettings CreateObservation(params ObservationSettingsRule[] rules)
        {
            return new ObservationSettings
            {
                Name = "Control",
                Expression = "/Report/Value",
                IsExpressionXPath = true,
                Output = ObservationOutput.Table,
                Rules = rules
            };
        }

        /// <summary> A ±2SD Levey–Jennings observation over the given earlier runs and the current one. </summary>
        private QualityControlAnalysisResult AnalyseLeveyJennings(double[] earlier, double currentValue)
        {
            var runs = earlier.Select((value, i) =>
                new ResultsQualityMeasurement(null, null, WriteReport("run" + i, value), "Run" + i, new DateTime(2026, 1, i + 1), new assay()));
            var current = ResultsQualityMeasurement.CreateCurrent(null, null, WriteReport("current", currentValue), "Run" + (earlier.Length + 1) + ".assay-results", new assay());
            var observation = CreateObservation();
            observation.Output = ObservationOutput.LeveyJennings;
            observation.SDLimits = 2;
            observation.SDLimitsSpecified = true;
            var settings = new QualityControl { Files = new QualityControlFiles(), Observations = new[] { observation } };

            return new QualityControlAnalysis(new MeasurementList(runs), log).PerformAnalysis(settings, new QcConfiguration(false), current);
        }

        private string WriteReport(string name, double value)
        {
            var path = Path.Combine(folder, name + ".report.xml");
            File.WriteAllText(path, "<Report><Value>" + value.ToString(CultureInfo.InvariantCulture) + "</Value></Report>");
            return path;
        }

        private sealed class MeasurementList : IQualityMeasurementProvider
        {
            private readonly IEnumerable<IQualityMeasurement> measurements;

            public MeasurementList(IEnumerable<IQualityMeasurement> measurements)
            {
                this.measurements = measurements;
            }

            public IEnumerable<IQualityMeasurement> GetMeasurements(QualityControl qualityControl) => measurements;
        }

        private sealed class TestLog : ILog
        {
            public void SetApplicationName(string applicationName = null) { }
            public void Trace(string message, Exception exception = null) { }
            public void Debug(string message, Exception exception = null) { }
            public void Info(string message, Exception exception = null) { }
            public void Warn(string message, Exception exception = null) { }
            public void Error(string message, Exception exception = null) { }
            public void Fatal(string message, Exception exception = null) { }
        }
    }
}
