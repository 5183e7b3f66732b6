using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using NormeRex.Data;
using NormeRex.Data.Import;
using Matrix = NormeRex.Data.Xml.Matrix;
using MatrixType = NormeRex.Data.Xml.MatrixType;
using NormeRex.Desktop;
using NormeRex.Desktop.Configuration;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.Security;
using NormeRex.Factory;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using Xunit;
using ImportMethod = NormeRex.Data.Xml.ImportMethod;
using EventDestinationType = NormeRex.Data.Roslyn.EventDestinationType;
using PlugInFactory = NormeRex.Factory.PlugInFactory;

namespace NormeRex.Tests
{
    /// <summary>
    /// The import manager, as NormeRexDesktopContainer registers it with its validation, scenario
    /// enumerator factory, method provider, executor and context factory: a plate reader's text file imported through
    /// the methods found in the ImportMethods folder of the installation (run in the import host's own domain), the
    /// scenarios tried in turn, the imports the validation and the licence refuse, and the settings of the script scenario.
    /// </summary>
    public class ImportManagerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nrx-manager-" + Guid.NewGuid().ToString("N"));
        private readonly DependencyContainer _container = new DependencyContainer();
        private readonly Security _security = new Security();
        private readonly ValidationSettings _settings = new ValidationSettings();
        private readonly HashSet<Features> _features = new HashSet<Features>();
        private bool _hostOpen = true;
        private SupportedMeasurements _measurements = Plate();

        public ImportManagerTests()
        {
            Directory.CreateDirectory(_dir);
            var storage = new MemoryStorage();
            ((IPrimitiveLocation)storage.Machine.MAD).SetString("InstallLocation", Path.Combine(_dir, "install"));
            var log = new TestLog();
            _container.RegisterInstance<ILog>(log);
            _container.RegisterInstance<IPrimitiveStorage>(storage);
            _container.RegisterInstance<INormeRexDesktopLocations>(new MADLocations(storage));
            _container.RegisterInstance<IProxyFactory>(new ProxyFactory(log));
            _container.RegisterInstance<IPlugInFactory>(new PlugInFactory());
            _container.RegisterInstance(FileOperations.Default);
            _container.RegisterSingleton<IFileStorage, NormeRex.Desktop.IO.FileStorage>();
            _container.RegisterSingleton<ISandboxBuilder, NormeRex.Desktop.IO.SandboxBuilder>();
            _container.RegisterInstance<IAuthorizedOperations>(_security);
            _container.RegisterInstance<IImportValidationSettings>(_settings);
            _container.RegisterInstance(Fake<PlugIns.Interfaces.ICertificateValidator>(("ValidateFiles", _ => new string[0])));
            _container.RegisterInstance(Fake<ILicenseFeatures>(("HasFeature", a => a[0] is Features f && _features.Contains(f))));
            _container.RegisterInstance(Fake<IAssayConfiguration>(("get_SupportedMeasurements", _ => _measurements)));
            _container.RegisterInstance(Fake<ICommonSettings>());
            _container.RegisterInstance(Fake<IHostState>(("get_IsOpen", _ => _hostOpen)));
            _container.RegisterInstance(Fake<IScriptImportSettingsProvider>());

            // Data Import Support, as NormeRexDesktopContainer registers it
            _container.RegisterSingleton<IImportValidation, ImportValidation>();
            _container.RegisterSingleton<IImportMethodProvider, ImportMethodProvider>();
            _container.RegisterSingleton<IImportMethodExecutor, ImportMethodExecutor>();
            _container.RegisterType<IImportContextFactory, ImportContextFactory>();
            _container.RegisterFactory<IImportScenarioEnumeratorFactory>(ScenarioEnumeratorFactory);
            _container.RegisterType<IImportManager, ImportManager>(TypeLifetimes.Hierarchy);
        }

        /// <summary>
        /// The container's ImportScenarioEnumeratorFactory, made without its constructor: its screen services (the main
        /// window and the message boxes the script scenario asks through) name WPF types, which Mono cannot load, not
        /// even in a stand-in. Its other services are the container's.
        /// </summary>
        private static IImportScenarioEnumeratorFactory ScenarioEnumeratorFactory(IDependencyContainer container)
        {
            var factory = FormatterServices.GetUninitializedObject(typeof(ImportScenarioEnumeratorFactory));
            void Set(string property, object value) => typeof(ImportScenarioEnumeratorFactory)
                .GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(factory, value);
            Set("Provider", container.Resolve<IImportMethodProvider>());
            Set("LicenseFeatures", container.Resolve<ILicenseFeatures>());
            Set("ScriptImportSettingsProvider", container.Resolve<IScriptImportSettingsProvider>());
            Set("Log", container.Resolve<ILog>());
            return (IImportScenarioEnumeratorFactory)factory;
        }

        public void Dispose()
        {
            _container.Dispose();
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// One endpoint read of a plate of 3 x 2 wells.
        /// </summary>
        private static SupportedMeasurements Plate()
            => new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } }, 3, 2);

        /// <summary>
        /// The plate reader's text export.
        /// </summary>
        private ImportSource ReaderFile(string folder = null)
        {
            folder = folder ?? _dir;
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "reader.txt");
            File.WriteAllText(path, "Plate 1\r\nAbsorbance\r\n0.125 0.25 0.5\r\n1 2 2.75\r\n");
            return new ImportSource(new NormeRex.Desktop.IO.DiskFileSystem(new TestLog()).GetFile(path));
        }

        /// <summary>
        /// Measurements imported without the script scenario (its retry asks through a WPF message box).
        /// </summary>
        private IImportResult Import(ImportSource source, ImportConfiguration configuration)
            => _container.Resolve<IImportManager>().Import(source, configuration, DataType.Measurements, skipScript: true);

        private static double Value(IImportResult result, int position)
            => ((NormeRex.Data.Pmc.Point1D<double>)result.ImportedData[0][0][position][0]).Value;

        [Fact]
        public void Plate_reader_text_file_is_imported_through_the_built_in_method_the_program_finds()
        {
            var source = ReaderFile();

            var result = Import(source, new ImportConfiguration(null, ImportMethodSettings.Default));

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(ImportMethod.Direct, result.ImportedMethod);
            Assert.Equal(new[] { 0.125, 0.25, 0.5, 1, 2, 2.75 }, Enumerable.Range(0, 6).Select(p => Value(result, p)));
            Assert.Equal(new[] { "DataImport/ImportMeasurement: Imported Measurements from " + source.File }, _security.Audit);
        }

        [Fact]
        public void Instrument_format_csv_file_is_imported_through_the_custom_method_under_the_name_the_protocol_gives()
        {
            _measurements = new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Type = MatrixType.Endpoint }, new Matrix { Id = "Raw2", Type = MatrixType.Endpoint } }, 12, 8, false, false);
            var path = Path.Combine(_dir, "selvovan.csv");
            IEnumerable<string> SelvovanPlate(string channel, double offset) => new[] { channel, "", "Row 1-12" }
                .Concat("ABCDEFGH".Select(row => row + " " + string.Join(",", Enumerable.Range(1, 12).Select(c => (offset + (row - 'A') * 12 + c).ToString()))))
                .Concat(new[] { "" });
            File.WriteAllLines(path, new[] { "SELVOVAN", "Plate 1", "", "No. of Channels / Multichromatics: 2", "No. of Cycles: 1" }
                .Concat(SelvovanPlate("Wavelength: 450nm", 0)).Concat(SelvovanPlate("Wavelength: 600nm", 1000)));
            var source = new ImportSource(new NormeRex.Desktop.IO.DiskFileSystem(new TestLog()).GetFile(path));

            var result = Import(source, new ImportConfiguration(ImportMethod.Custom, ImportMethodSettings.Custom("SELVOVAN.dll")));

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(ImportMethod.Custom, result.ImportedMethod);
            Assert.Equal(96, Value(result, 95));
            Assert.Equal(1013, ((NormeRex.Data.Pmc.Point1D<double>)result.ImportedData[0][1][12][0]).Value);

            // Another format's name: its method does not take the file
            Assert.False(Import(source, new ImportConfiguration(ImportMethod.Custom, ImportMethodSettings.Custom("Tecan.dll"))).Success);
        }

        [Fact]
        public void A_MIS_protocol_runs_the_legacy_import_scripts_method_the_program_finds_among_its_own()
        {
            var script = Path.Combine(_dir, "reader.mis");
            File.WriteAllText(script, "Sub Import\nEnd Sub");
            var provider = _container.Resolve<IImportMethodProvider>();
            var context = _container.Resolve<IImportContextFactory>().Create(DataType.Measurements, ImportMethodSettings.MIS(new MISConfig(script)));

            var result = provider.Create(provider[ImportMethod.MIS]).Import(new ProtectedImportFile(ReaderFile().File, FileOperations.Default), context);

            // The legacy software's scripts are not run here, so the protocol's script finds the file incompatible
            Assert.False(result.Success);
            Assert.Equal(ImportMethod.MIS, result.ImportedMethod);
            Assert.Equal($"No ImportScript found to match file: {Path.Combine(_dir, "reader.txt")} with type: Measurements.", result.ErrorMessage.ToString());
        }

        [Fact]
        public void A_configured_method_that_fails_is_followed_by_the_others_only_when_asked()
        {

            var alone = Import(ReaderFile(), new ImportConfiguration(ImportMethod.Cells, ImportMethodSettings.Default));
            Assert.False(alone.Success);
            Assert.Empty(_security.Audit);

            var tryAll = Import(ReaderFile(), new ImportConfiguration(ImportMethod.Cells, ImportMethodSettings.Default, tryAllOnError: true));
            Assert.True(tryAll.Success, tryAll.ErrorMessage?.ToString());
            Assert.Equal(ImportMethod.Direct, tryAll.ImportedMethod);
        }

        [Fact]
        public void An_import_ends_without_its_result_once_the_host_is_closed()
        {
            _hostOpen = false;

            var result = Import(ReaderFile(), new ImportConfiguration(null, ImportMethodSettings.Default));

            Assert.IsType<InterruptedImportResult>(result);
            Assert.Equal("Import process aborted: the host was closed.", result.ErrorMessage.ToString());
            Assert.Empty(_security.Audit);
        }

        [Fact]
        public void A_missing_file_is_refused()
        {
            var path = Path.Combine(_dir, "gone.txt");
            var missing = Import(new ImportSource(new NormeRex.Desktop.IO.DiskFileSystem(new TestLog()).GetFile(path)),
                new ImportConfiguration(null, ImportMethodSettings.Default));
            Assert.False(missing.Success);
            Assert.Equal($"File does not exist at {path}. Please provide a valid path.", missing.ErrorMessage.ToString());
        }

        [Fact]
        public void With_enhanced_security_a_file_outside_the_approved_folder_is_blocked()
        {
            _settings.HasSecurityFeature = true;
            _settings.ApprovedFolderPath = Path.Combine(_dir, "approved");
            _security.Allowed.Add(Operations.ImportFromApprovedFolder);
            _security.Allowed.Add(Operations.ImportMeasurement);
            var validation = _container.Resolve<IImportValidation>();
            Assert.Equal(ImportPermissionLevel.ApprovedOnly, validation.GetImportSecurityUserLevel(false, out _));

            var outside = Import(ReaderFile(), new ImportConfiguration(null, ImportMethodSettings.Default));
            Assert.IsType<SecurityBlockedImportResult>(outside);
            Assert.Equal("Import is blocked because file is not in Approved Folder.", outside.ErrorMessage.ToString());
            Assert.Contains("BlockDataImport: Import blocked. Reason: Import is blocked because file is not in Approved Folder.", _security.Audit);

            var inside = Import(ReaderFile(_settings.ApprovedFolderPath), new ImportConfiguration(null, ImportMethodSettings.Default));
            Assert.True(inside.Success, inside.ErrorMessage?.ToString());
        }

        [Fact]
        public void Permission_levels_follow_the_user_rights_and_the_approved_folder()
        {
            var validation = _container.Resolve<IImportValidation>();
            Assert.Equal(ImportPermissionLevel.Unrestricted, validation.GetImportSecurityUserLevel(false, out _));

            _settings.HasSecurityFeature = true;
            Assert.Equal(ImportPermissionLevel.Forbidden, validation.GetImportSecurityUserLevel(false, out var denied));
            Assert.Equal("Import is blocked because the User does not have permission to import. Please contact the administrator.", denied.ToString());
            var refused = Import(ReaderFile(), new ImportConfiguration(null, ImportMethodSettings.Default));
            Assert.IsType<SecurityBlockedImportResult>(refused);

            _security.Allowed.Add(Operations.ImportFromApprovedFolder);
            Assert.Equal(ImportPermissionLevel.Forbidden, validation.GetImportSecurityUserLevel(false, out var unset));
            Assert.Equal("Import is blocked because the Approved Folder for import has not been specified. Please contact the administrator.", unset.ToString());

            _security.Allowed.Add(Operations.ImportFromAnyFolder);
            Assert.Equal(ImportPermissionLevel.Unrestricted, validation.GetImportSecurityUserLevel(false, out _));
            var notAllowed = validation.ValidateImportPermissions(ReaderFile(), DataType.Measurements, false);
            Assert.Equal("Measurements import is not allowed.", notAllowed.ErrorMessage.ToString());
        }

        [Fact]
        public void Under_a_Nivo_GxP_licence_only_the_Nivo_plug_in_may_import_measurements()
        {
            _features.Add(Features.NivoGxP);

            var direct = Import(ReaderFile(), new ImportConfiguration(ImportMethod.Direct, ImportMethodSettings.Default));
            Assert.IsType<IncompatibleFileForRestrictedImportResult>(direct);
            Assert.StartsWith("Your product is licensed for Nivo GxP", direct.ErrorMessage.ToString());

            // Only the Victor Nivo format (VictorNivoXlsx.dll, in the library) is tried: a plate reader's text is not its workbook
            var any = Import(ReaderFile(), new ImportConfiguration(null, ImportMethodSettings.Default));
            Assert.False(any.Success);
            Assert.Equal("No compatible import methods were found.", any.ErrorMessage.ToString());
        }

        [Fact]
        public void Script_settings_come_from_the_package_folders_only_for_a_user_who_may_run_scripts()
        {
            var log = new TestLog();
            var folders = Fake<IScriptFolderData>(
                ("get_ScriptLogsFile", _ => "import.script.log"), ("get_GlobalEventScriptsFolder", _ => "Global"),
                ("get_LocalEventScriptsFolder", _ => "Local"), ("get_LocalAssembliesFolder", _ => "Assemblies"));
            var provider = new PackageScriptImportSettingsProvider(_security, folders, log);

            Assert.Null(provider.GetSettings(EventDestinationType.Local));
            Assert.Equal(new[] { "DataImport: Event import failed. User do not have permission to execute scripts." }, log.Lines);

            _security.Allowed.Add(Operations.ExecuteScripts);
            var config = provider.GetSettings(EventDestinationType.Global).EventConfig;
            Assert.Equal(EventDestinationType.Global, config.Type);
            Assert.Equal(new[] { "import.script.log", "Global", "Local", "Assemblies" },
                new[] { config.LogsFile, config.GlobalScriptsFolder, config.LocalScriptsFolder, config.LocalAssembliesFolder });
        }

        private class Security : IAuthorizedOperations
        {
            public readonly HashSet<Operation> Allowed = new HashSet<Operation>();
            public readonly List<string> Audit = new List<string>();
            public bool IsEnabled => true;
            public bool CanPerformOperation(Operation operation, bool addToAuditTrail = false, bool showNotifications = false) => Allowed.Contains(operation);
            public void AddAuditTrailEntryOperation(string type, string description) => Audit.Add(type + ": " + description);
            public void AddAuditTrailEntryOperation(Operation op) => Audit.Add(op.Def + "/" + op.Op);
            public void AddAuditTrailEntryOperation(Operation op, string description) => Audit.Add(op.Def + "/" + op.Op + ": " + description);
        }

        private class ValidationSettings : IImportValidationSettings
        {
            public bool HasSecurityFeature { get; set; }
            public string ApprovedFolderPath { get; set; }
            public double ImportFileSizeLimitMB => 0;
            public int IgnoredFileModificationDuration => 0;
        }

        /// <summary>
        /// Passed to the import host in its own domain, so it is called back across domains.
        /// </summary>
        private class TestLog : MarshalByRefObject, ILog
        {
            public readonly List<string> Lines = new List<string>();
            public void SetApplicationName(string applicationName = null) { }
            public void Trace(string message, Exception exception = null) { }
            public void Debug(string message, Exception exception = null) { }
            public void Info(string message, Exception exception = null) { }
            public void Warn(string message, Exception exception = null) => Lines.Add(message);
            public void Error(string message, Exception exception = null) { }
            public void Fatal(string message, Exception exception = null) { }
        }

        /// <summary>
        /// A service whose members answer their type's default unless given.
        /// </summary>
        private static T Fake<T>(params (string Method, Func<object[], object> Answer)[] answers)
            => (T)new FakeProxy(typeof(T), answers.ToDictionary(a => a.Method, a => a.Answer)).GetTransparentProxy();

        private class FakeProxy : RealProxy
        {
            private readonly Dictionary<string, Func<object[], object>> answers;

            public FakeProxy(Type type, Dictionary<string, Func<object[], object>> answers) : base(type) => this.answers = answers;

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                var args = call.Args.ToArray();
                var result = answers.TryGetValue(method.Name, out var answer)
                    ? answer(args)
                    : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
        }
    }
}
