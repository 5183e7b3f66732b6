namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using log4net;
    using log4net.Appender;
    using NormeRex.Data.Cells;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Impersonation;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Wizard.Steps;
    using NormeRex.Macro;
    using NormeRex.Macro.Desktop;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.DataImport;
    using Xunit;
    using DataType = NormeRex.Data.DataType;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// The New Protocol Wizard's steps beneath their screens: the measurements a new protocol gets.
    /// </summary>
    [Collection("log4net")]
    public class ProtocolWizardTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pw-" + Guid.NewGuid().ToString("N"))).FullName;

        public ProtocolWizardTests()
        {
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static readonly ProtocolWizardSettingsTechnology[] Technologies =
        {
            new ProtocolWizardSettingsTechnology { Name = "Absorbance (OD)", Formatting = ProtocolWizardSettingsTechnologyFormatting.DecimalPlaces, Precision = 3 },
            new ProtocolWizardSettingsTechnology { Name = "Counts", Formatting = ProtocolWizardSettingsTechnologyFormatting.SignificantFigures, Precision = 4 },
        };

        [Fact]
        public void WizardBuildsTheNewProtocolsMeasurementsWithTheirTechnologies()
        {
            var first = MeasurementsBuilder.BuildMatrix(MatrixType.Endpoint, Technologies[0], new MatrixDetails[0]);
            var second = MeasurementsBuilder.BuildMatrix(MatrixType.Kinetics, Technologies[1], new[] { first });

            Assert.Equal(new[] { "Raw1", "Raw2" }, new[] { first.Id, second.Id });
            Assert.Equal(new[] { "Endpoint 1", "Kinetic 1" }, new[] { first.Name, second.Name });
            Assert.Equal(MatrixNumericalFormattingType.DecimalPlaces, first.NumericalFormatting.Type);
            Assert.Equal(3, first.NumericalFormatting.Precision);

            var built = MeasurementsBuilder.Build(new[] { first, second }, new MeasurementsBuildOptions { KineticsIncludeTimeStamp = true }, Technologies).ToList();

            // Units come from the technology's name: the parenthesised suffix, or "Counts" itself.
            Assert.Equal(new[] { "OD", "Counts" }, built.Select(b => b.Matrix.Units));
            Assert.Same(Technologies[1], built[1].Technology);
            Assert.True(second.XAxisTypeSpecified);
            Assert.Equal(AxisType.Time, second.XAxisType);
            Assert.False(first.XAxisTypeSpecified);
        }

        [Fact]
        public void FieldMatricesAreCountedApartAndNamesContinueFromTheHighestNumber()
        {
            var existing = new[]
            {
                new MatrixDetails { Id = "Raw1", Name = "Endpoint 2", Type = MatrixType.Endpoint },
                new MatrixDetails { Id = "Raw2", Name = "Endpoint 5", Type = MatrixType.Endpoint },
                new MatrixDetails { Id = "Field1", Name = "Field 1", Type = MatrixType.Field },
            };

            var endpoint = MeasurementsBuilder.BuildMatrix(MatrixType.Endpoint, Technologies[0], existing);
            var field = MeasurementsBuilder.BuildMatrix(MatrixType.Field, Technologies[0], existing);

            Assert.Equal("Raw3", endpoint.Id);
            Assert.Equal("Endpoint 6", endpoint.Name);
            Assert.Equal("Field2", field.Id);
            Assert.Equal("Field 2", field.Name);

            // With Raw1 deleted the count gives Raw2, which is still in use: the next free Id is taken.
            var afterDeletion = MeasurementsBuilder.BuildMatrix(MatrixType.Endpoint, Technologies[0], existing.Skip(1).ToArray());
            Assert.Equal("Raw3", afterDeletion.Id);
        }

        [Fact]
        public void OtherTechnologyKeepsTheUnitsTheMatrixHas()
        {
            var matrix = new MatrixDetails { Id = "Raw1", Name = "Endpoint 1", Type = MatrixType.Endpoint, Units = "RFU", DetectionTechnologyName = "Other" };

            var built = MeasurementsBuilder.Build(new[] { matrix }, new MeasurementsBuildOptions(), Technologies).Single();

            Assert.Equal("RFU", built.Matrix.Units);
            Assert.Null(built.Technology);
        }
    
        [Fact]
        public void TextImportStepReadsTheRawFileAndOffersItsDelimiters()
        {
            // A raw measurement file as a plate reader writes it, chosen on the data files step.
            var path = Path.Combine(folder, "Plate1.csv");
            File.WriteAllText(path, "Well,OD\nA1,0.123\nA2,0.456\n");
            var log = new Log();
            var operations = new ImpersonatedFileOperations(new SecurityConfiguration(), new NativeImpersonation(), log);
            var selection = new ImportSource(new DiskFileSystem(log).GetFile(path));
            var context = new TextImportContext { FileSelection = selection };
            var previewBuilder = new PreviewBuilder(operations, log, new ParseCellsConverter());
            context.PreviewFile = previewBuilder.CreatePreview(selection);
            var container = new DependencyContainer();
            container.RegisterInstance<ILog>(log);
            var updates = 0;

            var step = new ExcelTextImportConfigurationViewModel(container);
            step.Init(context, () => updates++);

            Assert.Equal(File.ReadAllText(path), step.Content);
            Assert.False(step.IsInMultipleFilesMode);
            Assert.False(context.IsExcelFileImport);
            // A .csv file starts with the comma alone; the step is valid.
            Assert.Equal(new[] { "Comma" }, step.Delimiters.Where(d => d.IsSelected).Select(d => d.Name));
            Assert.True(step.Validate());
            step.IsRowsSkipEnabled = true;
            step.RowsToSkip = 1;
            var settings = step.GetSettings();
            Assert.Equal("%2C", settings.Delimiters);
            Assert.Equal(1, settings.SkipRows);

            // As the step moves on: the file is parsed into the spreadsheet the cells steps read.
            var spreadsheet = previewBuilder.CreateSpreadsheet(selection, settings);
            using (var reader = new ExcelReader(spreadsheet.OpenRead()))
                Assert.Equal(new[] { "A1", "0.123", "A2", "0.456" }, reader.ReadCellsData("A1:B2"));

            // With no delimiter left the step does not validate; each change is reported to the step.
            step.Delimiters.Single(d => d.IsSelected).IsSelected = false;
            Assert.False(step.Validate());
            step.OtherDelimiters.IsSelected = true;
            Assert.True(step.Validate());
            Assert.Equal(2, updates);
        }

        [Fact]
        public void TextFilesOtherThanCsvStartWithTabAndSpace()
        {
            var path = Path.Combine(folder, "Plate1.txt");
            File.WriteAllText(path, "A1\t0.123\n");
            var log = new Log();
            var selection = new ImportSource(new DiskFileSystem(log).GetFile(path));
            var context = new TextImportContext { FileSelection = selection };
            context.PreviewFile = new PreviewBuilder(new ImpersonatedFileOperations(new SecurityConfiguration(), new NativeImpersonation(), log), log, new ParseCellsConverter()).CreatePreview(selection);
            var container = new DependencyContainer();
            container.RegisterInstance<ILog>(log);

            var step = new ExcelTextImportConfigurationViewModel(container);
            step.Init(context, () => { });
            step.RowsToSkip = 3;

            Assert.Equal(new[] { "Tab", "Space" }, step.Delimiters.Where(d => d.IsSelected).Select(d => d.Name));
            var settings = step.GetSettings();
            Assert.Equal("%09%20", settings.Delimiters);
            // Rows are skipped only when the option is on.
            Assert.Equal(0, settings.SkipRows);
        }

        [Fact]
        public void DestinationStepValidatesTheFolderAndFileNameTemplates()
        {
            var log = new Log();
            var container = new DependencyContainer();
            container.RegisterInstance<ILog>(log);
            container.RegisterInstance<IProtectedFileOperations>(new ImpersonatedFileOperations(new SecurityConfiguration(), new NativeImpersonation(), log));
            container.RegisterInstance<IRootMacroSource>(new MacroSource(folder));
            var step = new FilePathMacroSelectionViewModel(container);

            step.Init(false, Path.Combine("[[[MyResultsFolder]]]", "Plates"), "[[[ProtocolName]]] results", false);

            Assert.False(step.HasErrors);
            // Validating the folder probes it on disk and removes what it created.
            Assert.False(Directory.Exists(Path.Combine(folder, "Plates")));

            step.Folder = "";
            Assert.Equal("The folder name cannot be empty", step["Folder"]);
            // A marker left in the expanded path is refused.
            step.Folder = Path.Combine("[[[MyResultsFolder]]]", "<Plate>");
            Assert.Equal("The string contains [1] not replaced macros.", step["Folder"]);
            // The length is that of the expanded name: "Assay1" and 250 more fit, 257 letters do not.
            step.Filename = "[[[ProtocolName]]]" + new string('x', 250);
            Assert.Null(step["Filename"]);
            step.Filename = new string('x', 257);
            Assert.Equal("The file name length can not be greater than 256 symbols.", step["Filename"]);
            Assert.True(step.HasErrors);
        }

        [Fact]
        public void ProbingADestinationFileThatExistsKeepsIt()
        {
            var manager = new TargetPathManager(new ImpersonatedFileOperations(new SecurityConfiguration(), new NativeImpersonation(), new Log()));
            var path = Path.Combine(folder, "Assay1 results.assay-results");
            File.WriteAllText(path, "results");

            manager.CheckFileCreation(path);

            Assert.Equal("results", File.ReadAllText(path));
        }

        private class MacroSource : IRootMacroSource
        {
            private readonly string resultsFolder;

            public MacroSource(string resultsFolder)
            {
                this.resultsFolder = resultsFolder;
            }

            public IMacroBundle GetMacros(MacroContext context) => new FixedMacroBundle(KnownMacroStyles.TriBrackets, new IMacro[]
            {
                new FixedMacro("MyResultsFolder", "Results folder", resultsFolder, isPath: true),
                new FixedMacro("ProtocolName", "Protocol name", "Assay1"),
            });
        }

        private class TextImportContext : ImportWizardContextBase
        {
            public override DataType TargetDataType => DataType.Measurements;
            public override NormeRex.Data.SupportedMeasurements Measurements => null;
        }
    }
}
