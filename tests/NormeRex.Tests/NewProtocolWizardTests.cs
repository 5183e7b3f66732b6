namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using NormeRex.Data;
    using NormeRex.Data.Import;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Wizard.Steps;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.ImportMethod;
    using NormeRex.PlugIns.Licensing;
    using NormeRex.PlugIns.Logging;
    using Xunit;
    using DataType = NormeRex.Data.DataType;
    using ImportMethod = NormeRex.Data.Xml.ImportMethod;
    using MetaData = NormeRex.PlugIns.ImportMethod.MetaData;

    /// <summary>
    /// The New Protocol Wizard (the dialog NormeRexDesktopContainer registers) beneath its screens: the measurement file the
    /// wizard's ImportService imports into its context (ProtocolWizardStep), the import configuration the context packs
    /// into the new protocol (its ".import.xml" and script), the measurement types its data type step offers, and when
    /// its data review step lets the user go on.
    /// The context is made without its constructor: its security client names WPF types, which Mono cannot load.
    /// </summary>
    public class NewProtocolWizardTests : IDisposable
    {
        private static readonly Assembly Library = typeof(assay).Assembly;
        private static readonly Type StepType = Library.GetType("ImportWizard.ProtocolWizardStep", true);
        private static readonly Type ServiceType = Library.GetType("ImportWizard.ImportService", true);
        private static readonly Type ExportSettingsType = Library.GetType("ImportWizard.ExportSettings", true);

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nrx-newprotocol-" + Guid.NewGuid().ToString("N"));

        public NewProtocolWizardTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void ImportedFileAndItsScriptGoIntoTheNewProtocol()
        {
            var script = Write("Reader v2.mis", "Sub Import\nEnd Sub");
            var step = Step(Write("plate.txt", "1\t2\t3"));
            var signature = new[] { new MetaDataData { ShortName = "Sig", Value = "signed" } };
            var manager = new Manager(new ImportResult(ImportMethod.Script, DataType.Measurements)
            {
                Measurements = new SupportedMeasurements(new[] { new Matrix { Id = "Raw", Type = MatrixType.Endpoint } }, 12, 8),
                ImportedData = ContainersFactory.CreateSingleContainerSingleMatrixSinglePoint(Enumerable.Range(0, 96).Select(i => (double)i)),
                MetaData = new[] { new MetaData("Operator", "Op", "Ann") },
                ImportedMethodDescription = "Reader text export",
                ImportedMethodImplementation = "ReaderScript",
                ScriptFilePath = script,
            });

            var result = Import(manager, step, signature);

            Assert.True(result.Success);
            Assert.Equal(DataType.Measurements, manager.DataType);
            Assert.Null(manager.Configuration.ImportMethod); // not a fallback import: the manager finds the method
            Assert.Equal(new[] { "Raw" }, Get<MatrixWithDetectionTechnology[]>(Get<object>(step, "Builder"), "Measurements").Select(m => m.Matrix.Id));
            Assert.Equal(12, Get<int>(step, "Width"));
            Assert.Equal(8, Get<int>(step, "Height"));
            Assert.Equal("Ann", Get<MetaData[]>(step, "BaseMetaData").Single().Value);
            Assert.Same(signature, Get<MetaDataData[]>(step, "CertificationMetaData"));

            // The protocol package gets the import configuration and the script, which it then names by its place in the package
            var package = Path.Combine(_dir, "package");
            Directory.CreateDirectory(package);
            StepType.GetMethod("AddExternalConfiguration", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(step, new object[] { package });

            var import = Read(Path.Combine(package, "Measurements.import.xml"));
            Assert.Equal(ImportMethod.Script, import.Method);
            Assert.Equal("Reader text export", import.Description);
            Assert.Equal("ReaderScript", import.Implementation);
            Assert.Equal(Path.Combine("MIS", "Reader v2.mis"), import.ScriptFilePath);
            Assert.Null(import.CellsMeta);
            Assert.Equal("Sub Import\nEnd Sub", File.ReadAllText(Path.Combine(package, "MIS", "Reader v2.mis")));
        }

        [Fact]
        public void FallbackImportOfAWorkbookTakesTheChosenCellsAndKeepsThemForTheProtocol()
        {
            var step = Step(Write("plate.xlsx", "not read here"));
            var references = new CellsReferences { Containers = new ContainerCellsReferences[0] };
            var meta = new[] { new ImportMeta() };
            Set(step, "IsFallbackImport", true);
            Set(step, "CellsReferences", references);
            Set(step, "CellsMetaSettings", meta);
            var manager = new Manager(new ImportResult(ImportMethod.Cells, DataType.Measurements)
            {
                Measurements = new SupportedMeasurements(new[] { new Matrix { Id = "Raw", Type = MatrixType.Endpoint } }, 3, 1),
                ImportedData = ContainersFactory.CreateSingleContainerSingleMatrixSinglePoint(new[] { 1.0, 2.0, 3.0 }),
            });

            Import(manager, step, null);

            Assert.Equal(ImportMethod.Cells, manager.Configuration.ImportMethod);
            Assert.Same(references, manager.Configuration.Settings.CellsReferences);
            Assert.Same(meta, manager.Configuration.Settings.ImportMetaSettings);
            var import = Get<Import>(step, "ImportConfig");
            Assert.Same(references, import.CellsReferences);
            Assert.Same(meta, import.CellsMeta);
            Assert.Empty(Get<MetaData[]>(step, "BaseMetaData")); // no metadata imported: an empty list, not null
        }

        [Fact]
        public void FailedOrIncompleteImportLeavesTheContextAlone()
        {
            var step = Step(Write("plate.txt", "x"));
            var failure = ImportResult.CreateError("The file is not a plate export.");

            Assert.Same(failure, Import(new Manager(failure), step, null));

            // Measurements without their data: the import counts as not recognized
            var incomplete = Import(new Manager(new ImportResult(ImportMethod.Direct, DataType.Measurements)
            {
                Measurements = new SupportedMeasurements(new[] { new Matrix { Id = "Raw" } }, 1, 1),
            }), step, null);

            Assert.False(incomplete.Success);
            Assert.Equal("The imported data was incomplete or not recognized.", incomplete.ErrorMessage.ToString());
            Assert.Null(Get<object>(Get<object>(step, "Builder"), "Measurements"));
            Assert.Null(Get<Import>(step, "ImportConfig"));
            Assert.Equal(0, Get<int>(step, "Width"));
        }

        [Fact]
        public void DataTypeStepOffersOnlyEndpointForWorkbooksAndTakesUnitsFromTheTechnology()
        {
            var absorbance = new ProtocolWizardSettingsTechnology { Name = "Absorbance (OD)", Precision = 2 };

            var workbook = new DataTypeSelectionViewModel(true, new[] { absorbance });
            var other = new DataTypeSelectionViewModel(false, new[] { absorbance });

            Assert.Equal(new[] { "Endpoint", "Other/Combination" }, workbook.MeasurementTypes.Select(t => t.Description));
            Assert.Equal(
                new[] { "Endpoint", "Dual Endpoint", "Kinetic (no time values)", "Kinetic (with time values)", "Spectral", "Other/Combination" },
                other.MeasurementTypes.Select(t => t.Description));

            var kinetics = MeasurementsBuilder.Build(other.MeasurementTypes.ElementAt(3), absorbance).Single().Matrix;
            Assert.Equal(MatrixType.Kinetics, kinetics.Type);
            Assert.Equal(AxisType.Time, kinetics.XAxisType);
            Assert.Equal("OD", kinetics.Units);
            Assert.Equal(2, kinetics.NumericalFormatting.Precision);
            Assert.Null(other.MeasurementTypes.ElementAt(3).Measurements[0].Units); // the offered types stay as they are

            // The combination entry has no measurements of its own: the grid step defines them
            Assert.Null(MeasurementsBuilder.Build(other.MeasurementTypes.Last(), absorbance).Single().Matrix);
        }

        [Fact]
        public void ExampleDataForAProtocolWithoutFilesKeepsTheGivenCalibratorsAndLeavesUnusedWellsEmpty()
        {
            // The wizard's "example data" origin: measurements made up for the chosen layout, for an endpoint and a kinetic reading
            var standard = new SampleType { Id = 10, Name = "Std", InherentType = InherentType.Calibrator, InherentTypeSpecified = true };
            var unknown = new SampleType { Id = 11, Name = "Unknown", InherentType = InherentType.Unknown, InherentTypeSpecified = true };
            var unused = new SampleType { Id = LayoutDetails.UnusedType, Name = "Unused" };
            var std1 = new LayoutDetails.SampleInfo(10, 1);
            var std2 = new LayoutDetails.SampleInfo(10, 2);
            var wells = new[] { std1, std1, std2, new LayoutDetails.SampleInfo(11, 1), new LayoutDetails.SampleInfo(LayoutDetails.UnusedType, 1), new LayoutDetails.SampleInfo(LayoutDetails.UnusedType, 1) };
            var step = Step(Write("none.txt", ""));
            StepType.GetField("wizardSettings", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(step, new ProtocolWizardSettings());
            Set(step, "ExampleMeasurements", new Dictionary<LayoutDetails.SampleInfo, double> { [std1] = 2.0, [std2] = 4.0 });
            var builder = Get<object>(step, "Builder");
            var technology = new ProtocolWizardSettingsTechnology { Name = "Absorbance (OD)", Min = 0, Max = 5, Precision = 3 };
            Set(builder, "Layout", new LayoutDetails.Layout(new[] { unused, standard, unknown }, 3, 2, new[] { new LayoutDetails.Container(wells) }));
            Set(builder, "Measurements", new[]
            {
                new MatrixWithDetectionTechnology { Matrix = new Matrix { Id = "Raw1", Name = "OD", Type = MatrixType.Endpoint }, Technology = technology },
                new MatrixWithDetectionTechnology { Matrix = new Matrix { Id = "Raw2", Type = MatrixType.Kinetics, XAxisTypeSpecified = true, XAxisType = AxisType.Time }, Technology = technology },
            });
            var simulator = Library.GetType("ImportWizard.SimulatedMeasurementBuilder", true);

            var containers = (Containers<double>)simulator.GetMethod("CreateContainers")
                .Invoke(Activator.CreateInstance(simulator, step, new TestLog()), null);

            var container = containers.Single();
            Assert.Equal(new[] { "OD", "Raw2" }, containers.NamesOfMatrices);
            var endpoint = container[0].AsEnumerable().Select(p => ((Point1D<double>)p.AsEnumerable().Single()).Value).ToArray();
            Assert.Equal(2.0, endpoint[0]);
            Assert.InRange(endpoint[1], 1.9, 2.1); // a replicate: within 5% of the first
            Assert.Equal(4.0, endpoint[2]);
            Assert.Equal(new[] { 0.0, 0.0 }, endpoint.Skip(4));
            var kinetics = container[1].AsEnumerable().Select(p => p.NumPoints).ToArray();
            Assert.Equal(new[] { 10, 10, 10, 10, 0, 0 }, kinetics); // ten readings a used well, none in an unused one
        }

        [Fact]
        public void DataThatIsNoNumberInAFieldMatrixKeepsTheReviewStepFromGoingOn()
        {
            // The review step made without the wizard's context (its constructor stops there): Next reads only the
            // errors its editor reports, as the editor's binding sets them.
            var container = new NormeRex.Desktop.Analysis.Core.NormeRexAnalysisContainer();
            container.RegisterInstance(AnswerFakes.Fake<NormeRex.Desktop.Dialogs.IWizardStepFactory>());
            var step = (NormeRex.Desktop.Dialogs.WizardStepViewModelBase)Activator.CreateInstance(Library.GetType("ImportWizard.DataReviewStep", true), container);
            Assert.True(step.NextCommand.CanExecute(null));

            try
            {
                Set(step, "HasFieldErrors", true);
            }
            catch (TargetInvocationException e) when (e.InnerException is FileNotFoundException missing && missing.Message.Contains("PresentationCore"))
            {
                // The setter ends by refreshing the Next button (WPF's CommandManager), which Mono does not have.
            }

            Assert.False(step.NextCommand.CanExecute(null));
        }

        private string Write(string name, string text)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static object Step(string file)
        {
            var step = FormatterServices.GetUninitializedObject(StepType);
            StepType.GetField("builder", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(step, Activator.CreateInstance(ExportSettingsType, new object[] { new NoFeatures() }));
            Set(step, "FileSelection", new ImportSource(new DiskFileSystem(new TestLog()).GetFile(file)));
            return step;
        }

        private static IImportResult Import(IImportManager manager, object step, MetaDataData[] signature)
        {
            var service = Activator.CreateInstance(ServiceType, manager, new Signatures(signature), step, new TestLog());
            return (IImportResult)ServiceType.GetMethod("Import", Type.EmptyTypes).Invoke(service, null);
        }

        private static Import Read(string path)
        {
            using (var stream = File.OpenRead(path))
                return (Import)new XmlSerializer(typeof(Import)).Deserialize(stream);
        }

        private static T Get<T>(object target, string property) => (T)target.GetType().GetProperty(property).GetValue(target);

        private static void Set(object target, string property, object value) => target.GetType().GetProperty(property).SetValue(target, value);

        private sealed class Manager : IImportManager
        {
            private readonly IImportResult _result;

            public Manager(IImportResult result) => _result = result;

            public ImportConfiguration Configuration { get; private set; }

            public DataType DataType { get; private set; }

            public IImportResult Import(ImportSource source, ImportConfiguration configuration, DataType dataType, bool skipScript = false, bool suppressNotifications = false)
            {
                Configuration = configuration;
                DataType = dataType;
                return _result;
            }
        }

        private sealed class Signatures : ISignatureImporter
        {
            private readonly MetaDataData[] _signature;

            public Signatures(MetaDataData[] signature) => _signature = signature;

            public MetaDataData[] Import(ImportSource source) => _signature;
        }

        private sealed class NoFeatures : ILicenseFeatures
        {
            public bool HasFeature(Features featureId) => false;

            public bool HasFeature(string featureName) => false;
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
