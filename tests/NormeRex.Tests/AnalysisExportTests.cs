namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.Analysis.Helpers;
    using NormeRex.Desktop.Reporting;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Interfaces.Desktop;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Signatures;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// The Analysis program's report export: what the command line's
    /// /export-report: and /export-all ask of the export (PackageLauncher, on the program's container with the
    /// launch parsed as the App registers it), and the export plug-ins the plug-in strategy runs (the container's
    /// ExportPluginManager and the proxy it runs them through in their own application domain). The strategies
    /// themselves are not built here: their base (ExportStrategyBase) takes the desktop's Reporting, which takes the security
    /// client and the security configurator, whose interfaces name WPF's Window (README).
    /// </summary>
    public class AnalysisExportTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheCommandLinesXsltExportIsAskedWithTheStyleSheetAndExtensionItGives()
        {
            var styleSheet = Path.Combine(folder, "plate.xsl");
            File.WriteAllText(styleSheet, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" />");
            var report = Path.Combine(folder, "report.xml");
            using (var container = new NormeRexAnalysisContainer())
            {
                var launcher = Launcher(container, new[] { "/calc", "/export-report:xslt1:.html:" + styleSheet + ":nolaunch" });

                var request = Call(launcher, "PrepareExportContentForCalculationExport", report);

                // The XSLT strategy reads the style sheet of a custom location, the one the command line gives.
                var configuration = (ResultsExport)Get(request, "Configuration");
                Assert.Equal(ResultsExportTargetType.XSLT, configuration.TargetType);
                Assert.Equal(ResultsExportXsltOptionsXsltLocation.Custom, configuration.XsltOptions.XsltLocation);
                Assert.Equal(styleSheet, configuration.XsltOptions.XsltCustomLocation);
                Assert.Equal(".html", configuration.GetExportResultsExtension());
                Assert.Equal(report, Get(request, "ReportFilePath"));
                Assert.False(configuration.OpenReport);
                // With no export of its own in the protocol, the report goes to the reports folder under the protocol's name.
                Assert.Equal("Elisa", configuration.Destination.FileName);
            }
        }

        [Fact]
        public void TheCommandLinesExportGoesWhereTheProtocolsOwnExportOfThatFormatGoes()
        {
            var pdf = Path.Combine(folder, "Export1.resultsexport.xml");
            var workbook = Path.Combine(folder, "Export2.resultsexport.xml");
            Assert.True(ModelSerializer.SerializeToFile(new ResultsExport { TargetType = ResultsExportTargetType.PDF, Destination = new FilePath { Folder = folder, FileName = "printed" } }, pdf));
            Assert.True(ModelSerializer.SerializeToFile(new ResultsExport { TargetType = ResultsExportTargetType.XlsxWorkbook, Destination = new FilePath { Folder = folder, FileName = "plates" } }, workbook));
            using (var container = new NormeRexAnalysisContainer())
            {
                var launcher = Launcher(container, new[] { "/export-report:xlsx" }, pdf, workbook);

                var configuration = (ResultsExport)Get(Call(launcher, "PrepareExportContentForCalculationExport", Path.Combine(folder, "report.xml")), "Configuration");

                Assert.Equal(ResultsExportTargetType.XlsxWorkbook, configuration.TargetType);
                Assert.Equal("plates", configuration.Destination.FileName);
                Assert.True(configuration.OpenReport);
            }
        }

        [Fact]
        public void ExportAllAloneMakesTheLauncherExport()
        {
            using (var container = new NormeRexAnalysisContainer())
            {
                var launcher = Launcher(container, new[] { "/export-all" });

                Assert.True((bool)Call(launcher, "ShouldExportReport", true));
            }
        }

        [Fact]
        public void AnUnknownReportFormatAsksForNoExport()
        {
            var asked = false;
            using (var container = new NormeRexAnalysisContainer())
            {
                var launcher = Launcher(container, new[] { "/export-report:rtf" }, signatures: Fake<IElectronicSignatures>(("GetIsAuthenticatedOrHasResultsAuthorshipPermission", _ => { asked = true; return true; })));

                Assert.Equal(NormeRex.PlugIns.Reporting.ReportFormat.None, container.Resolve<AnalysisLaunchParameters>().ReportFormat);
                Assert.False((bool)Call(launcher, "ShouldExportReport", false));
                Assert.False(asked);
            }
        }

        [Fact]
        public void WithoutResultsAuthorshipTheLaunchsExportIsRefusedAndTheUserToldUnlessMessagesAreSuppressed()
        {
            var told = 0;
            using (var container = new NormeRexAnalysisContainer())
            {
                var signatures = Fake<IElectronicSignatures>(("GetIsAuthenticatedOrHasResultsAuthorshipPermission", _ => false), ("DisplayForbiddenAutoLoginOperationMessage", _ => { told++; return null; }));
                var launcher = Launcher(container, new[] { "/export-report:pdf" }, signatures: signatures);

                Assert.False((bool)Call(launcher, "ShouldExportReport", true));
                Assert.Equal(0, told);
                Assert.False((bool)Call(launcher, "ShouldExportReport", false));
                Assert.Equal(1, told);
            }
        }

        [Fact]
        public void TheExportPlugInIsFoundByItsTypeAndRunInItsOwnDomainOnTheReport()
        {
            var plugIn = CompilePlugIn("PlateCsv", "IExportReportPlugin");
            var report = Path.Combine(folder, "report.xml");
            File.WriteAllText(report, "<Report />");
            using (var container = new NormeRexAnalysisContainer())
            {
                // As PluginExportStrategy matches an installed plug-in to the configured one.
                var manager = container.Resolve<ExportPluginManager>();
                Assert.Equal("PlateCsv", manager.GetPluginName(plugIn));

                // As the manager runs it past its integrity check (below).
                var results = (ExportReportResults)RunInProxy(container, "ExportReport", plugIn, new PLAExportReportData(report, Path.Combine(folder, "plates")), false, null);

                Assert.True(results.IsSuccess);
                Assert.Equal(Path.Combine(folder, "plates.csv"), results.Result);
                Assert.Equal("<Report />", File.ReadAllText(results.Result));
            }
        }

        [Fact]
        public void ThePristimaExportMethodIsFoundInTheExportMethodsFolderSignedWithTheKeyOfThePlugInInterfaces()
        {
            // The installation is the program's output folder, where the build lays out ExportMethods (the tests' output
            // is laid out the same way)
            var storage = new NormeRex.PlugIns.Configuration.MemoryStorage();
            ((NormeRex.PlugIns.Configuration.IPrimitiveLocation)storage.Machine.MAD).SetString("InstallLocation", Path.GetDirectoryName(new Uri(typeof(AnalysisExportTests).Assembly.CodeBase).LocalPath));
            var locations = new NormeRex.Desktop.Configuration.MADLocations(storage);
            using (var container = new NormeRexAnalysisContainer())
            {
                // As PluginExportStrategy matches the configured plug-in to the folder's by its name
                var manager = container.Resolve<ExportPluginManager>();
                var pristima = Assert.Single(Directory.EnumerateFiles(locations.ExportMethodsFolderPath), p => manager.GetPluginName(p) == "Pristima");

                // The token the manager's integrity check compares (its strong-name verification is Windows' own)
                var token = (byte[])RunInProxy(container, "GetAssemblyPublicKeyToken", pristima);
                Assert.Equal(8, token.Length);
                Assert.Equal(typeof(IExportReportPlugin).Assembly.GetName().GetPublicKeyToken(), token);
            }
        }

        [Fact]
        public void AnExportPlugInThatFailsTheIntegrityCheckIsNotRun()
        {
            // The plug-in made here is not strong-name signed with the key of the program's plug-in interfaces (and under
            // Mono the check's strong-name verification, mscoree.dll's, is not there: every plug-in is refused).
            var plugIn = CompilePlugIn("PlateCsv", "IExportReportPlugin");
            var report = Path.Combine(folder, "report.xml");
            File.WriteAllText(report, "<Report />");
            using (var container = new NormeRexAnalysisContainer())
            {
                Assert.Empty((byte[])RunInProxy(container, "GetAssemblyPublicKeyToken", plugIn));
                var results = container.Resolve<ExportPluginManager>().ExecuteExportPlugin(plugIn, new PLAExportReportData(report, Path.Combine(folder, "plates")), false, null);

                Assert.Null(results);
                Assert.False(File.Exists(Path.Combine(folder, "plates.csv")));
            }
        }

        [Fact]
        public void AMatrixTransformExportPlugInRefusesOtherResultsAndDoesNotFallBackToThePlainOne()
        {
            var plugIn = CompilePlugIn("PlateCsv", "IExportReportPlugin", "MatrixCsv", "ICustomExportReportMTA");
            using (var container = new NormeRexAnalysisContainer())
            {
                Assert.Equal("MatrixCsv", container.Resolve<ExportPluginManager>().GetPluginName(plugIn));

                var results = (ExportReportResults)RunInProxy(container, "ExportReport", plugIn, new PLAExportReportData(Path.Combine(folder, "report.xml"), Path.Combine(folder, "plates")), false, null);

                Assert.False(results.IsSuccess);
                Assert.Equal("Selected export plug-in is not supported for non-MTA results", results.ErrorMessage);
                Assert.False(File.Exists(Path.Combine(folder, "plates.csv")));
            }
        }

        /// <summary>
        /// The program's launcher on its container, with the launch parsed as the App registers it and the opened
        /// protocol's exports (the given export configurations, the protocol named Elisa).
        /// </summary>
        private static object Launcher(NormeRexAnalysisContainer container, string[] arguments, string exportA = null, string exportB = null, IElectronicSignatures signatures = null)
        {
            container.RegisterInstance(container.Resolve<NormeRex.CommandLine.Desktop.AnalysisArgumentsOperations>().Parse(arguments));
            var exports = new[] { exportA, exportB }.Where(e => e != null).ToArray();
            container.RegisterInstance(Fake<IAssayPackageExports>(("GetResultsExportConfigPaths", _ => exports), ("GetProtocolFileNameBase", _ => "Elisa")));
            container.RegisterInstance((IProtectedFileOperations)Activator.CreateInstance(typeof(IProtectedFileOperations).Assembly.GetType("NormeRex.PlugIns.IO.TransparentFileOperations", true), true));
            container.RegisterInstance(signatures ?? Fake<IElectronicSignatures>(("GetIsAuthenticatedOrHasResultsAuthorshipPermission", _ => true)));
            return Activator.CreateInstance(typeof(NormeRexAnalysisContainer).Assembly.GetType("ImportWizard.PackageLauncher", true), container);
        }

        /// <summary>
        /// An export plug-in assembly made for the test: each type named writes the report's text to the output base
        /// with ".csv" and answers that file.
        /// </summary>
        private string CompilePlugIn(params string[] typesAndInterfaces)
        {
            var source = string.Concat(Enumerable.Range(0, typesAndInterfaces.Length / 2).Select(i =>
                $"public class {typesAndInterfaces[2 * i]} : NormeRex.PlugIns.Interfaces.Desktop.{typesAndInterfaces[2 * i + 1]} {{ " +
                "public NormeRex.PlugIns.ExportReportResults Export(NormeRex.PlugIns.Interfaces.Desktop.IExportReportData data) { " +
                "var path = data.OutputFilePathBase + \".csv\"; System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(data.ReportPath)); " +
                "return new NormeRex.PlugIns.ExportReportResults(path); } }"));
            var library = new Uri(typeof(ExportPluginManager).Assembly.CodeBase).LocalPath;
            var compilation = Microsoft.CodeAnalysis.CSharp.CSharpCompilation.Create(
                "ExportPlugIn" + Guid.NewGuid().ToString("N"),
                new[] { Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(source) },
                new[] { typeof(object).Assembly.Location, library }.Select(r => Microsoft.CodeAnalysis.MetadataReference.CreateFromFile(r)),
                new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(Microsoft.CodeAnalysis.OutputKind.DynamicallyLinkedLibrary));
            var plugIn = Path.Combine(folder, "ExportPlugin.dll");
            using (var stream = File.Create(plugIn))
            {
                var emitted = compilation.Emit(stream);
                Assert.True(emitted.Success, string.Join("\n", emitted.Diagnostics));
            }

            return plugIn;
        }

        /// <summary>
        /// Calls the export plug-in proxy (ExportPluginProxy, internal) made as ExportPluginManager makes it: by the
        /// container's proxy factory, in its own application domain, with the plug-in factory and the log.
        /// </summary>
        private static object RunInProxy(NormeRexAnalysisContainer container, string method, params object[] args)
        {
            var proxyType = typeof(ExportPluginManager).Assembly.GetType("ImportWizard.ExportPluginProxy", true);
            var create = typeof(IProxyFactory).GetMethod("Create").MakeGenericMethod(proxyType);
            using (var proxy = (IDisposable)create.Invoke(container.Resolve<IProxyFactory>(), new object[] { "ExportPluginProxy", new object[] { container.Resolve<IPlugInFactory>(), container.Resolve<NormeRex.PlugIns.Logging.ILog>() } }))
            {
                return Call(proxy.GetType().GetProperty("Instance").GetValue(proxy), method, args);
            }
        }

        /// <summary>Calls a method of a class internal to the library (public or not), with its exception.</summary>
        private static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static object Get(object target, string property)
        {
            return target.GetType().GetProperty(property).GetValue(target);
        }
    }
}
