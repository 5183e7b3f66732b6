using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.QualityControl;
using NormeRex.Desktop.QualityControl.Wizard;
using NormeRex.Desktop.QualityControl.Wizard.ViewModels;
using NormeRex.Macro;
using NormeRex.Macro.Desktop;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.QualityControl;
using Xunit;

namespace NormeRex.Tests
{
    using QualityControl = NormeRex.Data.Xml.QualityControl;

    // The QC wizard beneath its screens: the QC settings it starts from (its data source), the
    // observation it produces, and QualityControlMacrosReplacer that expands the settings before the QC report runs.
    public class QualityControlWizardTests
    {
        public QualityControlWizardTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void MacrosReplacerExpandsTheFolderAsAPathAndTheTextWithTheCommonMacros()
        {
            var resultsFolder = Path.Combine(Path.GetTempPath(), "qc-results");
            var source = new MacroSource(resultsFolder);
            // A new check set on the results folder, as the Explorer starts the wizard.
            var settings = new QualityControl { Files = QualityControlDataSource.FromFolder(Path.Combine("{ResultsFolder}", "QC"), "[[[Lot]]]*").ToSettings() };
            settings.Observations = new[] { new ObservationSettings { Target = "{Lot}", SheetName = "QC {Lot}/{User}", SpecifiedSD = null } };

            new QualityControlMacrosReplacer(source).ApplyMacros(settings);

            Assert.Equal(Path.Combine(resultsFolder, "QC"), settings.Files.Folder);
            Assert.Equal("L42*", settings.Files.Search);
            Assert.Equal("L42", settings.Observations[0].Target);
            Assert.Equal("QC L42/ana", settings.Observations[0].SheetName);
            Assert.Null(settings.Observations[0].SpecifiedSD);
            // The folder is asked for with the path context only: the lot (metadata) is not among its macros.
            settings.Files.Folder = "{Lot}";
            new QualityControlMacrosReplacer(source).ApplyMacros(settings);
            Assert.Equal("{Lot}", settings.Files.Folder);
        }

        [Fact]
        public void ObservationStepProducesTheObservationWithTheLimitOfItsChart()
        {
            var container = new DependencyContainer();
            container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(new NormeRex.Desktop.Logging.Log());
            var saved = new ObservationSettings { Name = "Blank", Expression = "mean(x)", Matrix = "Raw", Output = ObservationOutput.LeveyJennings, SDLimits = 2, SDLimitsSpecified = true, ChartTitle = "Blank" };

            var observation = new ObservationViewModel(container, saved);

            Assert.Equal(2.0, observation.SelectedStandardDeviationLimit.Value);
            Assert.False(observation.HasErrors);
            // A CUSUM chart takes the free limit, not the picked one; the caller's settings stay as they were.
            observation.SelectedOutputType = ObservationOutput.Cusum;
            observation.Limits = 2.5;
            var produced = observation.GetObservationModel();
            Assert.Equal(ObservationOutput.Cusum, produced.Output);
            Assert.Equal(2.5, produced.SDLimits);
            Assert.Equal("Raw", produced.Matrix);
            Assert.Equal(ObservationOutput.LeveyJennings, saved.Output);
            observation.Expression = "";
            Assert.Equal("* Please provide a valid observation expression.", observation["Expression"]);
        }

        [Fact]
        public void ExistingQcFileKeepsItsFilesAndAFolderlessOneTakesTheDataSourceFolder()
        {
            var source = QualityControlDataSource.FromFolder("results", "run*");
            var listed = new QualityControlFiles { File = new[] { new QualityControlFile { Path = "a.assay-results" } } };
            var own = new QualityControlFiles { Folder = "mine", Search = "*.assay-results" };

            source.SetFolderIfEmpty(listed);
            source.SetFolderIfEmpty(own);

            Assert.Equal("results", listed.Folder);
            Assert.Equal("run*", listed.Search);
            Assert.Equal("*.assay-results", own.Search);
            // Opened from the analysis with no file of its own: the protocol's settings, saved under the default name.
            var context = QualityControlWizardContext.CreateExistingInternal(new QualityControl { Files = own }, null);
            Assert.True(context.IsQCTempPath);
            Assert.False(QualityControlWizardContext.CreateExistingExternal(new QualityControl { Files = own }, "a.qc.xml", null).IsQCTempPath);
            Assert.Empty(QualityControlDataSource.FromFiles(null).ToSettings().File);
        }

        [Fact]
        public void FilesStepValidatesTheFolderOrTheListOfFilesOfItsMode()
        {
            var missing = Path.Combine(Path.GetTempPath(), "qc-" + Guid.NewGuid().ToString("N"));
            var context = QualityControlWizardContext.CreateNew(new QualityControl { Files = QualityControlDataSource.FromFolder(missing, "*.assay-results").ToSettings() });
            var step = new DataSpecificationStepViewModel(StepContainer(context));

            Assert.True(step.IsIncludeFolder);
            Assert.Equal("- Specified folder does not exist. Please provide a valid path.", step["FolderPath"]);
            // A folder written with macros is not looked for on disk.
            step.FolderPath = Path.Combine("<ResultsFolder>", "QC");
            Assert.Null(step["FolderPath"]);
            step.SearchPattern = "";
            Assert.Equal("* Search pattern is empty. Please provide valid search pattern.", step["SearchPattern"]);
            // Specific files: the folder and pattern no longer count, the list must hold files of one format.
            step.IsIncludeSpecificFiles = true;
            Assert.Null(step["SearchPattern"]);
            Assert.Equal("* Files list is empty, please provide valid paths to files.", step["Files"]);
            step.Files = new ObservableCollection<string> { "run1.assay-results", "run2.xml" };
            Assert.Equal("* All files must be of the same format.", step["Files"]);
        }

        [Fact]
        public void FinishStepAsksForAnAbsoluteQcFileOnlyWhenSaving()
        {
            var context = QualityControlWizardContext.CreateExistingExternal(new QualityControl { Files = new QualityControlFiles() }, "control.xml", null);
            var step = new FinishStepViewModel(StepContainer(context));

            // An external QC file is saved back to its path by default.
            Assert.True(step.SaveToFile);
            Assert.Equal("* Please specify a file with '.qc.xml' extension.", step["QCFilePath"]);
            step.QCFilePath = "control.qc.xml";
            Assert.Equal("Relative path is not allowed.", step["QCFilePath"]);
            step.SaveToFile = false;
            Assert.Null(step["QCFilePath"]);
            Assert.False(step.IsAddToReportAvailable);
        }

        [Fact]
        public void ObservationStepRebuildsTheGridInTheModeOfTheMeasurementsTheEditedXmlSelects()
        {
            var context = QualityControlWizardContext.CreateNew(new QualityControl { Files = QualityControlDataSource.FromFolder("results", "*.assay-results").ToSettings() });
            var container = StepContainer(context);
            container.RegisterInstance<IQualityMeasurementProvider>(new MeasurementsBySearch());
            var step = new ObservationStepViewModel(container);
            Assert.True(step.IsInMTAMode);

            // The XML tab now searches report files, whose observations are XPaths.
            step.XmlSource = step.XmlSource.Replace("*.assay-results", "*.report.xml");
            Assert.True(step.ValidateAndApplyXmlSource(true));

            Assert.False(step.IsInMTAMode);
            var observation = Assert.Single(step.Observations).GetObservationModel();
            Assert.True(observation.IsExpressionXPath);
            // Report files offer no matrices to pick, so the typed matrix is kept, not a position.
            Assert.Null(observation.Matrix);
        }

        private static IDependencyContainer StepContainer(QualityControlWizardContext context)
        {
            var container = new DependencyContainer();
            container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(new NormeRex.Desktop.Logging.Log());
            container.RegisterInstance<IWizardStepFactory>(new StepFactory());
            container.RegisterInstance<IProtectedFileOperations>(FileOperations.Default);
            container.RegisterInstance<IRootMacroSource>(new MacroSource(Path.GetTempPath()));
            container.RegisterInstance(context);
            return container;
        }

        // The steps tested create no further steps.
        private class StepFactory : IWizardStepFactory
        {
            public T Create<T>() where T : IWizardStep => throw new NotSupportedException();
            public T Create<T>(Action<T> initializer) where T : IWizardStep => throw new NotSupportedException();
            public T Create<T>(Func<T> factory) where T : IWizardStep => throw new NotSupportedException();
            public IProgressStep CreateProgress(WizardOperationProcessor processor) => throw new NotSupportedException();
            public IFailureStep CreateFailure(ErrorDetails errorDetails) => throw new NotSupportedException();
            public IWarningStep CreateWarning(RichTextMessage message, Func<IWizardStep> nextStepFunc) => throw new NotSupportedException();
        }

        // Results files are those of an MTA assay, which take expressions; any other search finds report files, read by XPath.
        private class MeasurementsBySearch : IQualityMeasurementProvider
        {
            public IEnumerable<IQualityMeasurement> GetMeasurements(QualityControl qualityControl)
            {
                var assay = new assay();
                if (qualityControl.Files.Search == "*.assay-results")
                {
                    var mta = new System.Xml.XmlDocument();
                    mta.LoadXml("<MatrixTransformAnalysis xmlns=\"http://www.normerex.com/matrixtransformanalysis\"><Raw><Matrix Id=\"Raw\" Type=\"Endpoint\" /></Raw><Matrices /></MatrixTransformAnalysis>");
                    assay.PlugIn = new assayPlugIn { Type = assayPlugInType.MatrixTransformAnalysis, Any = mta.DocumentElement };
                }
                yield return new ResultsQualityMeasurement(null, null, "Run1.report.xml", "Run1", new DateTime(2026, 1, 1), assay);
            }
        }

        private class MacroSource : IRootMacroSource
        {
            private readonly string resultsFolder;

            public MacroSource(string resultsFolder)
            {
                this.resultsFolder = resultsFolder;
            }

            public IMacroBundle GetMacros(MacroContext context)
            {
                var macros = new List<IMacro>();
                if ((context.Types & MacroContextTypes.ResultsPackagePath) != 0)
                {
                    macros.Add(new FixedMacro("ResultsFolder", "Results folder", resultsFolder, isPath: true));
                }
                if ((context.Types & MacroContextTypes.Metadata) != 0)
                {
                    macros.Add(new FixedMacro("Lot", "Lot", "L42"));
                }
                if ((context.Types & MacroContextTypes.Application) != 0)
                {
                    macros.Add(new FixedMacro("User", "User", "ana"));
                }
                return new FixedMacroBundle(context.Style, macros);
            }
        }
    }
}
