namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using log4net;
    using log4net.Appender;
    using NormeRex.CommandLine.Desktop;
    using NormeRex.Desktop.Controls.CommandLine;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using Xunit;
    using ILog = NormeRex.PlugIns.Logging.ILog;
    using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;

    /// <summary>
    /// The launch parameters editor beneath its screen: each switch's editor writes the Analysis program's launch
    /// parameters, which are written back as the command line App.LaunchArguments parses; and the editors' validation rules.
    /// </summary>
    public class LaunchParametersEditorTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly DependencyContainer container = new DependencyContainer();

        public LaunchParametersEditorTests()
        {
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
            container.RegisterSingleton<ILog, Log>();
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void EditedLaunchParametersAreWrittenBackAsTheCommandLineTheAnalysisProgramParses()
        {
            var rawFile = Path.Combine(folder, "plate 1.csv");
            File.WriteAllText(rawFile, "A1,0.25\n");
            var xsltFile = Path.Combine(folder, "report.xslt");
            File.WriteAllText(xsltFile, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" />");
            var parameters = new AnalysisLaunchParameters();

            new ImportRawParameterEditor(container, parameters) { IsIncluded = true, ImportedRawDataPath = rawFile };
            new CalculateParameterEditor(container, parameters) { IsIncluded = true };
            var export = new ExportParameterEditor(container, parameters);
            export.Update();
            export.IsIncluded = true;
            export.SelectedFileType = "XSLT";
            export.XsltFilePath = xsltFile;
            export.SelectedXsltExtension = ".html";
            export.IsLaunchExportedReport = false;
            new ExitParameterEditor(container, parameters) { IsIncluded = true };

            // As the launcher writes its command file and the Analysis program reads it ("@file").
            var operations = new AnalysisArgumentsOperations();
            var commandFile = Path.Combine(folder, "launch.cmd");
            File.WriteAllText(commandFile, operations.Serialize(parameters));
            var parsed = operations.Parse(new[] { "@" + commandFile });

            Assert.Equal(rawFile, parsed.RawDataFilePath);
            Assert.True(parsed.Calculate);
            Assert.Equal(ReportFormat.XSLT, parsed.ReportFormat);
            Assert.Equal(xsltFile, parsed.XsltFilePath);
            Assert.Equal(".html", parsed.XsltOutputExtension);
            Assert.True(parsed.ReportNoLaunch);
            Assert.True(parsed.Exit);
        }

        [Fact]
        public void TheExportEditorOffersTheFormatsTheCommandLineKnowsAndReadsThemBack()
        {
            var parameters = new AnalysisArgumentsOperations().Parse(new[] { "/calc", "/export-report:docx" });

            var export = new ExportParameterEditor(container, parameters);

            Assert.Equal(new[] { "XLSX", "DOCX", "PDF", "XSLT" }, export.ExportReportFileTypes);
            Assert.True(export.IsIncluded);
            Assert.Equal("DOCX", export.SelectedFileType);
            export.SelectedFileType = "XLSX";
            Assert.Equal(ReportFormat.XLSX, parameters.ReportFormat);
        }

        [Fact]
        public void AnIncludedImportNeedsAnExistingFile()
        {
            var editor = new ImportSampleIdsParameterEditor(container, new AnalysisLaunchParameters());
            Assert.Null(editor[nameof(editor.ImportedSampleIDsPath)]);

            editor.IsIncluded = true;
            Assert.Equal("* Please select a file with Sample IDs to launch NormeRex Analysis application with.", editor[nameof(editor.ImportedSampleIDsPath)]);

            editor.ImportedSampleIDsPath = Path.Combine(folder, "missing.txt");
            Assert.Equal("* Please select a valid file with Sample IDs to launch NormeRex Analysis application with.", editor[nameof(editor.ImportedSampleIDsPath)]);

            var idsFile = Path.Combine(folder, "ids.txt");
            File.WriteAllText(idsFile, "S1\n");
            editor.ImportedSampleIDsPath = idsFile;
            Assert.False(editor.HasErrors);
        }

        [Fact]
        public void AnXsltExportNeedsAnXsltFileAndStopsWhenCalculationIsSwitchedOff()
        {
            var parameters = new AnalysisLaunchParameters { Calculate = true };
            var export = new ExportParameterEditor(container, parameters) { IsIncluded = true };
            Assert.False(export.HasErrors);

            export.SelectedFileType = "XSLT";
            Assert.Equal("* Please select an XSLT file to export report with.", export[nameof(export.XsltFilePath)]);

            parameters.Calculate = false;
            export.Update();
            Assert.False(export.IsIncluded);
            Assert.Equal(ReportFormat.None, parameters.ReportFormat);
            Assert.False(export.HasErrors);
        }

        [Fact]
        public void TheTabIndexMustBeANonNegativeNumber()
        {
            var parameters = new AnalysisLaunchParameters();
            var editor = new TabIndexParameterEditor(container, parameters) { IsIncluded = true, TabIndex = "-1" };
            Assert.Equal("* Please specify non-negative number for tab index.", editor[nameof(editor.TabIndex)]);

            editor.TabIndex = "2";
            Assert.Null(editor[nameof(editor.TabIndex)]);
            Assert.Equal(2, parameters.InitialTab);
        }

        [Fact]
        public void TheFieldDataIndexIsOneBasedOrLetters()
        {
            var editor = new ImportFieldParameterEditor(container, new AnalysisLaunchParameters()) { IsIncluded = true, ImportedFieldDataIndex = "0" };
            Assert.Equal("* Please specify a 1-based or character-based index of Field Data Matrix.", editor[nameof(editor.ImportedFieldDataIndex)]);

            editor.ImportedFieldDataIndex = "B";
            Assert.Null(editor[nameof(editor.ImportedFieldDataIndex)]);
        }
    }
}
