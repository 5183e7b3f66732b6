namespace NormeRex.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using NormeRex.DataCertification;
    using NormeRex.DataCertification.Common.Util;
    using NormeRex.DataCertification.Gateways;
    using NormeRex.Desktop.Configuration;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using Xunit;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// The FingerPrint bootstrapper (012) run from its start, apps/FingerPrintBootstrapper, as the README runs it;
    /// the fingerprint it leaves in the registry is read by data certification's gateway (221).
    /// </summary>
    [Collection("log4net")]
    public class BootstrapAndMigrationsTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void BootstrapperRunOnceWritesTheFingerPrintThatCertificationReads()
        {
            Assert.Equal(0, RunBootstrapper());

            Assert.Equal(PcFingerPrint.Get(), InRegistry(reader => reader.LoadPcFingerPrint()));
        }

        [Fact]
        public void BootstrapperKeepsAFingerPrintAlreadyStored()
        {
            InRegistry(reader => reader.Store("PC-7"));

            Assert.Equal(0, RunBootstrapper());

            Assert.Equal("PC-7", InRegistry(reader => reader.LoadPcFingerPrint()));
        }

        /// <summary>
        /// Runs the built program under Mono (as the README's command does) with the machine registry in the test's
        /// folder.
        /// </summary>
        private int RunBootstrapper()
        {
            var testFolder = new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(BootstrapAndMigrationsTests).Assembly.CodeBase).LocalPath));
            var root = testFolder.Parent.Parent.Parent.Parent.Parent.FullName;
            var program = Path.Combine(root, "apps", "FingerPrintBootstrapper", "bin", testFolder.Parent.Name, testFolder.Name, "FingerPrintBootstrapper.exe");
            Assert.True(File.Exists(program), program + " is not built");

            var start = new ProcessStartInfo("mono", "\"" + program + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = folder,
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(folder, "registry");
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEndAsync();
                var errors = process.StandardError.ReadToEndAsync();
                Assert.True(process.WaitForExit(120000), "the bootstrapper did not end");
                Assert.DoesNotContain("Unhandled Exception", errors.Result);
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Mono reads the registry's folder once a domain first uses the registry: the gateway is built in a domain
        /// of its own, which reads the registry the program wrote.
        /// </summary>
        private string InRegistry(Func<RegistryReader, string> read)
        {
            var registry = Path.Combine(folder, "registry");
            var previous = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            var domain = AppDomain.CreateDomain("registry", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var reader = (RegistryReader)domain.CreateInstanceAndUnwrap(typeof(RegistryReader).Assembly.FullName, typeof(RegistryReader).FullName);
                return read(reader);
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", previous);
            }
        }

        /// <summary>
        /// 221's registry gateway as the bootstrapper's container joins it: the registry storage (211) and the log (033).
        /// </summary>
        public class RegistryReader : MarshalByRefObject
        {
            private readonly DependencyContainer container = new DependencyContainer();

            public RegistryReader()
            {
                container.RegisterSingleton<IPrimitiveStorage, RegistryStorage>();
                container.RegisterSingleton<ILog, Log>();
                ((IDependencyContainer)container).RegisterCertificationTypes();
            }

            public string LoadPcFingerPrint()
            {
                return container.Resolve<IRegistryGateway>().LoadPcFingerPrint();
            }

            public string Store(string fingerPrint)
            {
                container.Resolve<IPrimitiveStorage>().Machine["Common"].SetString("PCFingerPrint", fingerPrint);
                return fingerPrint;
            }
        }
    }
}
