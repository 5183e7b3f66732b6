namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using log4net;
    using log4net.Appender;
    using NormeRex.CommandLine.Desktop;
    using NormeRex.DataCertification;
    using NormeRex.Desktop.Analysis.Launcher;
    using NormeRex.Desktop.Analysis.Launcher.ViewModels;
    using NormeRex.Desktop.DataCertification;
    using NormeRex.Desktop.DataCertification.Validator.ViewModels;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Notifications;
    using NormeRex.PlugIns.Packages;
    using Xunit;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// The desktop programs' jobs beneath their screens. Their Apps start on NormeRexDesktopContainer,
    /// whose WPF-bound services do not load under Mono: each test begins where the App goes on once its licence check
    /// has passed, with the registrations the App and that container make for the job.
    /// </summary>
    [Collection("log4net")]
    public class DesktopProgramsTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly DependencyContainer container = new DependencyContainer();

        public DesktopProgramsTests()
        {
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
            container.RegisterSingleton<ILog, Log>();
        }

        public void Dispose()
        {
            container.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ValidatorValidatesACertifiedFileAndRefusesAChangedOne()
        {
            var viewModel = StartValidator();
            var data = WriteData("plate.csv", "A1;1.25\r\nA2;3.50\r\n");
            container.Resolve<ICertificateGenerator>().GenerateCertificate(data);

            Validate(viewModel, data, requireThisPc: true);
            Assert.True(viewModel.IsValidated);
            Assert.True(viewModel.IsValid);
            Assert.Equal(new[]
            {
                "File to validate: " + data,
                "Certificate file: " + data + ".normerexcert.xml",
                "NormeRex Desktop certification method is used.",
                "The file was validated successfully against its certificate file."
            }, viewModel.ValidationOutput);

            var bytes = File.ReadAllBytes(data);
            bytes[3] ^= 0x01;
            File.WriteAllBytes(data, bytes);
            Validate(viewModel, data, requireThisPc: false);
            Assert.False(viewModel.IsValid);
            Assert.DoesNotContain("The file was validated successfully against its certificate file.", viewModel.ValidationOutput);
            Assert.True(viewModel.ValidationOutput.Count() > 3);
        }

        [Fact]
        public void ValidatorRefusesAFileWithoutOrWithTwoCertificatesAndOriginChecksOnAnInstrumentHash()
        {
            var viewModel = StartValidator();
            var data = WriteData("export.xlsx", "Nivo export");

            Validate(viewModel, data, requireThisPc: false);
            Assert.False(viewModel.IsValid);
            Assert.Equal("No certificate file found.", viewModel.ValidationOutput.Last());

            // The instrument writes an MD5 hash beside its export: it validates, but cannot tell where the data came from.
            var md5 = System.Security.Cryptography.MD5.Create().ComputeHash(File.ReadAllBytes(data));
            File.WriteAllText(data + ".md5", BitConverter.ToString(md5).Replace("-", "").ToLowerInvariant());
            Validate(viewModel, data, requireThisPc: false);
            Assert.True(viewModel.IsValid);
            Validate(viewModel, data, requireThisPc: true);
            Assert.False(viewModel.IsValid);
            Assert.Equal("MD5 Hash Code (Nivo) certification method does not support validation of origin of data.", viewModel.ValidationOutput.Last());

            container.Resolve<ICertificateGenerator>().GenerateCertificate(data);
            Validate(viewModel, data, requireThisPc: false);
            Assert.False(viewModel.IsValid);
            Assert.Equal("More than one certificate file was found. The validation has failed due to ambiguity.", viewModel.ValidationOutput.Last());
        }

        [Fact]
        public void AnalysisLauncherBuildsItsCommandLineFromTheEditedParameters()
        {
            // The screen's services (main window, message boxes, security client, file dialog) name WPF types, which
            // Mono cannot load: they are left empty here. Copying to the clipboard, launching and saving to a file run
            // through them (the save dialog has the main window as its owner), so only the command line they are given
            // is built here.
            container.RegisterFactory<IMainWindow>(_ => null);
            container.RegisterFactory<IMessageBoxManager>(_ => null);
            container.RegisterFactory<ISecurityManagerClient>(_ => null);
            container.RegisterFactory<IFileDialog>(_ => null);
            container.RegisterInstance(Fake<INotificationService>());
            container.RegisterInstance(Fake<IAssayPackageManager>());
            container.RegisterInstance(Fake<INormeRexDesktopLocations>(("get_AnalysisAppPath", _ => @"C:\NormeRex\NormeRex.Desktop.Analysis.exe")));
            // As NormeRexDesktopContainer registers it.
            container.RegisterSingleton<AnalysisArgumentsOperations>();

            // As the App starts it: the launch parameters hold only the protocol given on the command line.
            var parameters = new AnalysisLaunchParameters();
            var viewModel = new MainViewModel(container, parameters);
            Assert.Equal("\"C:\\NormeRex\\NormeRex.Desktop.Analysis.exe\" ", viewModel.CommandLine);
            Assert.False(viewModel.LaunchProcessCommand.CanExecute(null));

            // The editors set the switches on the same parameters.
            parameters.AssayPackageFilePath = @"C:\Data\my plate.assay-package";
            parameters.Calculate = true;
            parameters.Exit = true;
            Assert.Equal("\"C:\\NormeRex\\NormeRex.Desktop.Analysis.exe\" \"C:\\Data\\my plate.assay-package\" /calc /exit", viewModel.CommandLine);
            Assert.True(viewModel.LaunchProcessCommand.CanExecute(null));
            Assert.IsType<AnalysisLauncherAssayGateway>(container.Resolve<IAssayGateway>());

            // An editor's error makes the command line invalid, with the editor's message, once the command line
            // changes (here as the parameters are handed back).
            Assert.False(viewModel.HasErrors);
            viewModel.EditorError = "The raw data file does not exist.";
            viewModel.AnalysisLaunchParameters = parameters;
            Assert.True(viewModel.HasErrors);
            Assert.Equal("The raw data file does not exist.", viewModel.Error);
            Assert.False(viewModel.IsCommandLineStringTooLong);
            parameters.AssayPackageFilePath = @"C:\Data\" + new string('p', 240) + ".assay-package";
            Assert.EndsWith(".assay-package\" /calc /exit", viewModel.CommandLine);
            Assert.True(viewModel.IsCommandLineStringTooLong);
        }

        [Fact]
        public void SecurityConfigurationIsBackedUpToDocumentsAndImportedOnlyWithTheBackupPassword()
        {
            var exported = Directory.CreateDirectory(Path.Combine(folder, "Export")).FullName;
            File.WriteAllText(Path.Combine(exported, "Security.config"), "<configuration/>");
            File.WriteAllText(Path.Combine(exported, "Users.xml"), "<users/>");

            RegistryDomain.Run(Path.Combine(folder, "registry"), (SecurityBackup backup) =>
            {
                Assert.Null(backup.Create(Path.Combine(folder, "none")));
                var file = backup.Create(exported);
                try
                {
                    Assert.Equal(backup.Documents, Path.GetDirectoryName(file));
                    Assert.Matches(@"^ES Backup \d\d-\d\d-\d\d_\d\d-\d\d-\d\d\.bak$", Path.GetFileName(file));
                    Assert.DoesNotContain("<users/>", File.ReadAllText(file));
                    Assert.Equal(new[] { "<users/>", "<configuration/>" }, backup.Import(file, "Users.xml", "Security.config"));

                    // Made without a backup password (its fallback key), it cannot be imported once a password is set.
                    backup.SetPassword("changed");
                    Assert.Equal("Unable to extract files from the given backup.", Assert.Throws<ArgumentException>(() => backup.Import(file)).Message);
                    return file;
                }
                finally
                {
                    File.Delete(file);
                }
            });
        }

        /// <summary>
        /// What the Security Backup calls once the configuration is exported: ConfigurationBackup, as
        /// RegisterSecurityTypes registers it on NormeRexDesktopContainer (its desktop IO), with the security Registry on the
        /// test's machine registry.
        /// </summary>
        public class SecurityBackup : MarshalByRefObject
        {
            private readonly IDependencyContainer container = new Desktop.Shared.NormeRexDesktopContainer().RegisterSecurityTypes();

            private IFileSystem FileSystem => container.Resolve<IFileSystem>();

            public string Documents => FileSystem.KnownFolders.Documents.Path;

            public string Create(string exported) => container.Resolve<IConfigurationBackup>().Create(FileSystem.GetFolder(exported))?.Path;

            public void SetPassword(string password) => container.Resolve<IRegistrySettings>().BackupPassword = password;

            /// <summary>The texts of the named files the backup holds.</summary>
            public string[] Import(string file, params string[] names)
            {
                using (var imported = container.Resolve<IConfigurationBackup>().Import(FileSystem.GetFile(file)))
                {
                    return names.Select(name => File.ReadAllText(Path.Combine(imported.Path, name))).ToArray();
                }
            }
        }

        /// <summary>
        /// As the Validator's App goes on once the licence check and the DesktopRsa feature check have passed: the
        /// certification types of NormeRexDesktopContainer, then the App's own three singletons, then the main view model.
        /// </summary>
        private MainWindowViewModel StartValidator()
        {
            container.RegisterSingleton<IPrimitiveStorage, MemoryStorage>();
            container.RegisterInstance(FileOperations.Default);
            container.RegisterInstance<ICertificateValidationSettings>(new CertificateSettings());
            ((IDependencyContainer)container).RegisterCertificationTypes();
            container.RegisterSingleton<ICertificateGenerator, NormeRexCertificateGenerator>();
            container.Resolve<IPrimitiveStorage>().Machine["Common"].SetString("PCFingerPrint", "PC-1");

            // The App's singletons are internal to the Validator's code.
            foreach (var name in new[] { "CertificateFileValidationService", "CertificateValidatorFactory", "ValidationLog" })
            {
                var type = typeof(MainWindowViewModel).Assembly.GetType("CertificateValidation." + name, true);
                typeof(IDependencyContainer).GetMethods()
                    .Single(m => m.Name == nameof(IDependencyContainer.RegisterSingleton) && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0)
                    .MakeGenericMethod(type).Invoke(container, null);
            }

            return container.Resolve<MainWindowViewModel>();
        }

        /// <summary>
        /// Chooses the file and presses Validate. The path goes to the view model's field: the FilePath setter
        /// re-queries WPF's CommandManager, which Mono does not have.
        /// </summary>
        private static void Validate(MainWindowViewModel viewModel, string path, bool requireThisPc)
        {
            typeof(MainWindowViewModel).GetField("_filePath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(viewModel, path);
            viewModel.RequireCurrentMachineCertificate = requireThisPc;
            Assert.True(viewModel.ValidateCommand.CanExecute(null));
            viewModel.ValidateCommand.Execute(null);
        }

        private string WriteData(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// A stand-in for a service of the screens (their interfaces name WPF types, which Mono cannot load): members
        /// answer their type's default unless given.
        /// </summary>
        private static T Fake<T>(params (string Method, Func<object[], object> Answer)[] answers)
        {
            return (T)new FakeProxy(typeof(T), answers.ToDictionary(a => a.Method, a => a.Answer)).GetTransparentProxy();
        }

        private class FakeProxy : RealProxy
        {
            private readonly Dictionary<string, Func<object[], object>> answers;

            public FakeProxy(Type type, Dictionary<string, Func<object[], object>> answers) : base(type)
            {
                this.answers = answers;
            }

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

        private class CertificateSettings : ICertificateValidationSettings
        {
            public bool IsLocalCertificateRequired { get; set; }
        }
    }
}
