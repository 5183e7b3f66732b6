namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Runtime.Serialization;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.Analysis.Package;
    using NormeRex.Desktop.Analysis.ViewModels;
    using NormeRex.Desktop.Dialogs;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.ImportMethod;
    using NormeRex.Desktop.Wizard.Steps;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// Steps of the Analysis program's wizards, which the wizard window shows by their
    /// templates, on a protocol package opened as the program opens it: the export wizard's extension and XSLT steps (what
    /// they offer, what the XSLT step hands on and where its Next leads) and the import wizard's incompatible measurements
    /// step (when it lets the user go on, and where). Steps whose Next goes through the steps' factory are not run: the
    /// factory creates on WPF's dispatcher (Dispatcher.Invoke of a Func, which Mono's WindowsBase lacks). The steps' base takes the data hub, which
    /// these steps do not read: it resolves to nothing here.
    /// </summary>
    public class ImportWizardStepsTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheConfiguredExtensionIsOfferedAndTheXsltStepTakesACustomFileWhereTheProtocolHasNoXslt()
        {
            using (var container = OpenProtocol(false, out var package))
            {
                // A new XSLT export whose extension the default list lacks.
                var export = new ResultsExport { TargetType = ResultsExportTargetType.XSLT, XsltOptions = new ResultsExportXsltOptions { XsltExtention = ".json" } };
                var context = container.Resolve<ExportWizardContext>();
                context.Apply(new ExportConfiguration(export));
                container.RegisterInstance(context);

                var extensionStep = Step("ImportWizard.ExtensionSelectionStep", container);
                Assert.Equal(new[] { ".xml", ".txt", ".csv", ".html", ".json" }, Get<List<string>>(extensionStep, "ExtensionList"));
                Assert.Equal(".json", Get<string>(extensionStep, "SelectedExtension"));

                // The step its Next makes (Next itself does not run under Mono: its method names WPF's message box types).
                var xsltStep = Step("ImportWizard.XsltExportStep", container);
                Assert.False(Get<bool>(xsltStep, "ProtocolContainsXlst"));
                Assert.True(Get<bool>(xsltStep, "IsCustomLocation"));

                var xslt = Path.Combine(folder, "report.xslt");
                File.WriteAllText(xslt, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" />");
                xsltStep.GetType().GetProperty("XsltCustomLocation").SetValue(xsltStep, xslt);
                var summary = Next(xsltStep);
                Assert.Equal("ImportWizard.ExportSummaryStep", summary.GetType().FullName);
                Assert.Equal(ResultsExportXsltOptionsXsltLocation.Custom, context.Configuration.XsltOptions.XsltLocation);
                Assert.Equal(xslt, context.Configuration.XsltOptions.XsltCustomLocation);
                package.Dispose();
            }
        }

        [Fact]
        public void WhereTheProtocolHoldsTheExportsXsltTheStepTakesItAndNextRecordsItInTheConfiguration()
        {
            using (var container = OpenProtocol(true, out var package))
            {
                var context = container.Resolve<ExportWizardContext>();
                context.Apply(new ExportConfiguration(new ResultsExport { TargetType = ResultsExportTargetType.XSLT, XsltOptions = new ResultsExportXsltOptions { XsltLocation = ResultsExportXsltOptionsXsltLocation.ResultsExportXsltInProtocol } }));
                context.CanReuseXslt = true;
                container.RegisterInstance(context);

                var xsltStep = Step("ImportWizard.XsltExportStep", container);
                Assert.True(Get<bool>(xsltStep, "IsXsltInProtocol"));
                Assert.False(Get<bool>(xsltStep, "IsCustomLocation"));

                Assert.Equal("ImportWizard.ExportSummaryStep", Next(xsltStep).GetType().FullName);
                Assert.Equal(ResultsExportXsltOptionsXsltLocation.ResultsExportXsltInProtocol, context.Configuration.XsltOptions.XsltLocation);
                package.Dispose();
            }
        }

        [Fact]
        public void AnIncompatibleMeasurementsFileLetsTheUserGoOnOnlyWhereTheImportAllowsItToTheParseSettingsForATextFile()
        {
            using (var container = OpenProtocol(false, out var package))
            {
                // The import wizard's context (as ShowImportWizard registers it) for a protocol's endpoint measurements
                // target and a text file.
                var endpoint = new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } }, 3, 2);
                var target = Fake<NormeRex.Desktop.DataImport.IImportTarget>(("get_DataType", _ => DataType.Measurements), ("get_Measurements", _ => endpoint), ("get_ImportTargetName", _ => "Absorbance"));
                var file = Path.Combine(folder, "plate.txt");
                File.WriteAllText(file, "0.1 0.2 0.3\n0.4 0.5 0.6\n");
                var log = container.Resolve<NormeRex.PlugIns.Logging.ILog>();
                var contextType = typeof(PackageContent).Assembly.GetType("ImportWizard.ImportWizardContext", true);
                var context = (ImportWizardContextBase)Activator.CreateInstance(contextType, package, Fake<NormeRex.PlugIns.Interfaces.IAssayConfiguration>(), Fake<NormeRex.PlugIns.DataImport.IImportManager>(), log);
                contextType.GetProperty("Target").SetValue(context, target);
                context.FileSelection = new ImportSource(new DiskFileSystem(log).GetFile(file));
                container.RegisterInstance(contextType, context);
                // The import steps' other services: the notifier on the launcher's fakes, the rest (each taking the security
                // client, whose interface names WPF's Window) as instances not built, which these steps do not call.
                container.RegisterInstance(Fake<NormeRex.PlugIns.Notifications.INotificationService>());
                container.RegisterInstance(Fake<NormeRex.PlugIns.Saam.ISaamProvider>());
                container.RegisterInstance(Fake<NormeRex.PlugIns.DataImport.IImportManager>());
                container.RegisterInstance(Fake<NormeRex.PlugIns.DataImport.ISignatureImporter>());
                container.RegisterInstance(typeof(NormeRex.Desktop.DataImport.IntegrityValidationErrorMessages), FormatterServices.GetUninitializedObject(typeof(NormeRex.Desktop.DataImport.IntegrityValidationErrorMessages)));
                var saver = contextType.Assembly.GetType("ImportWizard.ImportResultSaver", true);
                container.RegisterInstance(saver, FormatterServices.GetUninitializedObject(saver));

                // A kinetic file: the import may go on (the plain cells can be read) or not.
                var kinetic = new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Kinetics } }, 3, 2);
                var refused = Step("ImportWizard.IncompatibleMeasurementsStepViewModel", container);
                refused.GetType().GetMethod("UpdateNotification").Invoke(refused, new object[] { new MeasurementsIncompatibleResult("", ImportMethod.Default, kinetic, "Raw", false) });
                Assert.False(refused.IsNextButtonAvailable);
                Assert.Null(Next(refused));

                var allowed = Step("ImportWizard.IncompatibleMeasurementsStepViewModel", container);
                allowed.GetType().GetMethod("UpdateNotification").Invoke(allowed, new object[] { new MeasurementsIncompatibleResult("", ImportMethod.Default, kinetic, "Raw", true) });
                Assert.True(allowed.IsNextButtonAvailable);
                Assert.EndsWith("specify how to import data from the selected measurement file.", Get<string>(allowed, "Notification"));
                Assert.Equal("ImportWizard.ParseCellsSettingsStep", Next(allowed).GetType().FullName);
                package.Dispose();
            }
        }

        private static IWizardStep Step(string type, IDependencyContainer container)
        {
            return (IWizardStep)Activator.CreateInstance(typeof(PackageContent).Assembly.GetType(type, true), container);
        }

        private static T Get<T>(object step, string property)
        {
            return (T)step.GetType().GetProperty(property).GetValue(step);
        }

        /// <summary>The step Next leads to (as the wizard's view model hears it), or null.</summary>
        private static IWizardStep Next(IWizardStep step)
        {
            IWizardStep next = null;
            step.NavigatingTo += (from, to) => next = to;
            step.MoveNext();
            return next;
        }

        /// <summary>
        /// A protocol package (one plain assay, with the first export's XSLT if asked) opened by the package content on the program's container; the launcher's
        /// services naming WPF types (the security client) resolve to nothing.
        /// </summary>
        private IDependencyContainer OpenProtocol(bool withXslt, out PackageContent package)
        {
            var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
            File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), ModelSerializer.SerializeToString(new assay { name = "Elisa", version = "10.0" }));
            if (withXslt)
            {
                // The name ReportingHelper gives the first export's XSLT in a protocol.
                File.WriteAllText(Path.Combine(content, "XlstTransform.xslt"), "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" />");
            }

            var container = new NormeRexAnalysisContainer();
            var log = new Log();
            var fileStorage = new FileStorage(log);
            var sandbox = (ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, "sandbox"));
            var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
            var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
            packages.Pack(content, protocolFile);
            container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(log);
            container.RegisterInstance<IFileStorage>(fileStorage);
            container.RegisterInstance(sandbox);
            container.RegisterInstance<NormeRex.PlugIns.Packages.IAssayPackageManager>(packages);
            container.RegisterInstance((IProtectedFileOperations)Activator.CreateInstance(typeof(IProtectedFileOperations).Assembly.GetType("NormeRex.PlugIns.IO.TransparentFileOperations", true), true));
            container.RegisterInstance<IFileSystem>(new DiskFileSystem(log));
            container.RegisterInstance(Fake<IRecentItems>());
            container.RegisterInstance(Fake<IAssayData>(("get_SettingsFolderPath", _ => folder)));
            container.RegisterFactory<NormeRex.Desktop.Security.ISecurityManagerClient>(_ => null);
            container.RegisterFactory<AssayProtocolDataHub>(_ => null);

            package = new PackageContent(container, protocolFile);
            container.RegisterInstance(package);
            container.RegisterInstance<NormeRex.PlugIns.Packages.IAssayPackageContent>(package);
            return container;
        }
    }
}
