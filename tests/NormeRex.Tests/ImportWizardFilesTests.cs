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
    using NormeRex.Desktop.Dialogs;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Wizard.Steps;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.IO;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// The import wizard's files step (ImportFilesStep), which the wizard window shows by a
    /// template of its selector (DataFilesSelectorViewModel), on a protocol package opened by the package content:
    /// for a list target, a single CSV file chosen in the selector offers the protocol's saved import configuration of
    /// the target (checked), other files do not, and a launch's predefined import settings take its place unless the
    /// wizard keeps the existing configuration. The step's Next goes through the steps' factory, which creates on WPF's
    /// dispatcher (Dispatcher.Invoke of a Func, which Mono's WindowsBase lacks): it is not run. The selector's services
    /// naming WPF types (the security client, the message box manager, the file dialog) resolve to nothing.
    /// </summary>
    public class ImportWizardFilesTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ASingleCsvFileForAListTargetOffersTheProtocolsSavedImportConfiguration()
        {
            using (var container = OpenProtocol(out var package))
            {
                var context = RegisterContext(container, package);
                var step = (IWizardStep)Activator.CreateInstance(typeof(PackageContent).Assembly.GetType("ImportWizard.ImportFilesStep", true), container);
                var selector = (DataFilesSelectorViewModel)step.GetType().GetProperty("Selector").GetValue(step);
                Assert.False(selector.ImportConfigExists);

                selector.Filename = File(".csv");
                Assert.True(selector.ImportConfigExists);
                Assert.True(selector.UseExistingImportConfig);
                Assert.Equal("Use existing Samples import configuration for CSV files", selector.ImportConfigText);

                selector.Filename = File(".txt");
                Assert.False(selector.ImportConfigExists);
                Assert.False(selector.UseExistingImportConfig);

                // Settings the launch gives take the saved configuration's place, unless the wizard keeps it.
                context.GetType().GetProperty("PredefinedImportSettings").SetValue(context, new Import());
                selector.Filename = File(".csv");
                Assert.False(selector.ImportConfigExists);
                context.GetType().GetProperty("KeepExistingConfiguration").SetValue(context, true);
                selector.Filename = File(".csv");
                Assert.True(selector.UseExistingImportConfig);
                package.Dispose();
            }
        }

        private string File(string extension)
        {
            var file = Path.Combine(folder, "samples" + extension);
            System.IO.File.WriteAllText(file, "S1,S2\n");
            return file;
        }

        /// <summary>The import wizard's context (as ShowImportWizard registers it) for the protocol's list target "Samples".</summary>
        private static ImportWizardContextBase RegisterContext(IDependencyContainer container, PackageContent package)
        {
            var log = container.Resolve<NormeRex.PlugIns.Logging.ILog>();
            var target = Fake<NormeRex.Desktop.DataImport.IImportTarget>(("get_DataType", _ => DataType.ListText), ("get_ImportTargetName", _ => "Samples"));
            var contextType = typeof(PackageContent).Assembly.GetType("ImportWizard.ImportWizardContext", true);
            var context = (ImportWizardContextBase)Activator.CreateInstance(contextType, package, Fake<NormeRex.PlugIns.Interfaces.IAssayConfiguration>(), Fake<IImportManager>(), log);
            contextType.GetProperty("Target").SetValue(context, target);
            container.RegisterInstance(contextType, context);
            return context;
        }

        /// <summary>
        /// A protocol package holding the import configuration of its target "Samples", opened by the package content on
        /// the program's container, with the services the files step and its selector take.
        /// </summary>
        private IDependencyContainer OpenProtocol(out PackageContent package)
        {
            var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
            System.IO.File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), ModelSerializer.SerializeToString(new assay { name = "Elisa", version = "10.0" }));
            System.IO.File.WriteAllText(Path.Combine(content, "Samples.import.xml"), ModelSerializer.SerializeToString(new Import()));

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
            container.RegisterFactory<NormeRex.PlugIns.Desktop.IMessageBoxManager>(_ => null);
            container.RegisterFactory<NormeRex.PlugIns.Desktop.IFileDialog>(_ => null);
            container.RegisterInstance(Fake<NormeRex.PlugIns.Licensing.ILicenseFeatures>());
            container.RegisterInstance(Fake<IImportValidation>(("ValidateImportSource", _ => NormeRex.PlugIns.Validation.ValidationResult.Success())));
            // The data hub, of which the step reads only the layout's multiple-container mode (off).
            var hub = (AssayProtocolDataHub)FormatterServices.GetUninitializedObject(typeof(AssayProtocolDataHub));
            typeof(AssayProtocolDataHub).GetField("layout", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(hub, FormatterServices.GetUninitializedObject(typeof(LayoutManager)));
            container.RegisterInstance(hub);
            // The integrity base's other services, as instances not built (each takes the security client), which this step
            // does not call before its Next.
            container.RegisterInstance(Fake<NormeRex.PlugIns.Notifications.INotificationService>());
            container.RegisterInstance(Fake<NormeRex.PlugIns.Saam.ISaamProvider>());
            container.RegisterInstance(Fake<IImportManager>());
            container.RegisterInstance(Fake<ISignatureImporter>());
            container.RegisterInstance(typeof(NormeRex.Desktop.DataImport.IntegrityValidationErrorMessages), FormatterServices.GetUninitializedObject(typeof(NormeRex.Desktop.DataImport.IntegrityValidationErrorMessages)));
            var saver = typeof(PackageContent).Assembly.GetType("ImportWizard.ImportResultSaver", true);
            container.RegisterInstance(saver, FormatterServices.GetUninitializedObject(saver));

            package = new PackageContent(container, protocolFile);
            container.RegisterInstance(package);
            container.RegisterInstance<NormeRex.PlugIns.Packages.IAssayPackageContent>(package);
            return container;
        }
    }
}
