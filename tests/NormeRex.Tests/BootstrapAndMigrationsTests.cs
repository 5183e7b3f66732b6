namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using NormeRex.DataCertification;
    using NormeRex.DataCertification.Common.Util;
    using NormeRex.DataCertification.Gateways;
    using NormeRex.Desktop.Configuration;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Reporting;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Packages;
    using Xunit;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// The FingerPrint bootstrapper run from its start, apps/FingerPrintBootstrapper, as the README runs it;
    /// the fingerprint it leaves in the registry is read by data certification's gateway. ReportingHelper
    /// finds a results export's XSL transform and export plug-in in a protocol package.
    /// </summary>
    [Collection("log4net")]
    public class BootstrapAndMigrationsTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public BootstrapAndMigrationsTests()
        {
            // Keeps Log's fallback from writing into the machine's shared application data.
            var repository = log4net.LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new log4net.Appender.MemoryAppender());
        }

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

        [Fact]
        public void ResultsExportFindsItsNumberedTransformAndPlugInInTheProtocolPackage()
        {
            var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
            foreach (var name in new[] { "XlstTransform.xslt", "Export2.XslTransform.xslt", "ExportPlugin.dll", "Export2.ExportPlugin.dll" })
                File.WriteAllText(Path.Combine(content, name), name);
            File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), "<assay version=\"10.4\" />");
            var manager = new NormeRex.Packages.AssayPackageManager(new Storage(), new Sandbox(Path.Combine(folder, "sandbox")), new Log());
            var packagePath = Path.Combine(folder, "assay.assay-protocol");
            manager.Pack(content, packagePath);

            using (var protocol = (IAssayPackageProtocol)manager.UnPack(packagePath))
            {
                Assert.Equal("Export2.XslTransform.xslt", Path.GetFileName(protocol.GetInProtocolXslTransformPath("Export2.ResultsExport.xml")));
                Assert.Equal("Export2.ExportPlugin.dll", Path.GetFileName(protocol.GetInProtocolExportPluginPath("EXPORT2.resultsexport.xml")));
                Assert.Equal("XlstTransform.xslt", Path.GetFileName(protocol.GetInProtocolXslTransformPath("Export1.ResultsExport.xml")));
                Assert.Null(protocol.GetInProtocolXslTransformPath("Export3.ResultsExport.xml"));
            }
        }

        [Theory]
        [InlineData("Export0.ResultsExport.xml")]
        [InlineData("Export.ResultsExport.xml")]
        [InlineData("Export4.ResultsExport.xml.bak")]
        [InlineData(null)]
        public void ExportWithoutAValidNumberUsesThePlainNames(string exportConfigName)
        {
            Assert.Equal("XlstTransform.xslt", ReportingHelper.GetXsltName(exportConfigName));
            Assert.Equal("ExportPlugin.dll", ReportingHelper.GetExportPluginName(exportConfigName));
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
            return RegistryDomain.Run(Path.Combine(folder, "registry"), read);
        }

        /// <summary>
        /// The data certification's registry gateway as the bootstrapper's container joins it: the registry storage and the log.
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

        private sealed class Sandbox : ISandbox
        {
            public Sandbox(string root) { Root = root; Directory.CreateDirectory(root); }
            public string Root { get; }
            public string Path => Root;
            public string Name => System.IO.Path.GetFileName(Root);
            public ISandbox CreateNested(string name = null) => new Sandbox(System.IO.Path.Combine(Root, name ?? Guid.NewGuid().ToString("N")));
            public string GeneratePath(string fileExtension, string subDirectory = null) => System.IO.Path.Combine(Root, Guid.NewGuid().ToString("N") + fileExtension);
            public bool Exists() => Directory.Exists(Root);
            public void Create() => Directory.CreateDirectory(Root);
            public void Delete(bool recursive) => Directory.Delete(Root, recursive);
            public void Dispose() { }
            public IEnumerable<IFolder> EnumerateFolders() => throw new NotSupportedException();
            public IReadOnlyList<IFile> GetFiles(string pattern = "*", bool recursive = false) => throw new NotSupportedException();
            public IEnumerable<IFile> EnumerateFiles(string pattern = "*", bool recursive = false) => throw new NotSupportedException();
            public IFolder GetSubFolder(string folderName) => throw new NotSupportedException();
            public IFile GetFile(string fileName) => throw new NotSupportedException();
            public IFile GetUniqueFile(string fileNameCore, string ext, bool allowNonIndexed = false) => throw new NotSupportedException();
        }

        private sealed class Storage : IFileStorage
        {
            public bool FileExists(string path) => File.Exists(path);
            public bool IsReadOnly(string path) => false;
            public string ReadAllText(string path) => File.ReadAllText(path);
            public bool TryMakeReadOnly(string path) => false;
            public bool TryMakeWriteable(string path) => true;
            public void DeleteFile(string path) => File.Delete(path);
            public void DeleteFolder(string path) => Directory.Delete(path, true);
            public void CreateFolder(string path, bool overwrite = false) => Directory.CreateDirectory(path);
        }
    }
}
