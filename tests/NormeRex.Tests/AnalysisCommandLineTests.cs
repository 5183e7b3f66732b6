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
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.ImportMethod;
    using NormeRex.PlugIns.IO;
    using Xunit;
    using ImportMethod = NormeRex.Data.Xml.ImportMethod;

    /// <summary>
    /// The Analysis program's (028) import of a protocol's measurement file as its import runners do it (issue 14, helper
    /// imp028): 131's ImporterBase, the base of the runners the command line's and the protocol's imports go through,
    /// turns the protocol's import configuration into the import manager's configuration.
    /// </summary>
    public class AnalysisCommandLineTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AnOlderProtocolsSingleCellsReferenceIsImportedAsItsRangeWithoutTheWorkbooksName()
        {
            ImportConfiguration given = null;
            var runner = Runner((source, configuration) => { given = configuration; return new ImportResult(ImportMethod.Cells, DataType.Measurements); });
            var config = new Import { Method = ImportMethod.Cells, CellsReference = "[plate1.xlsx]Sheet1!A1:H12" };

            var result = runner.PerformImport(ImportSetout.Valid(Target(), config, tryAllOnError: true), Source("plate1.xlsx"));

            Assert.True(result.Result.Success);
            Assert.Equal(ImportMethod.Cells, given.ImportMethod);
            Assert.Equal("Sheet1!A1:H12", given.Settings.CellsRange);
            Assert.True(given.TryAllOnError);
        }

        [Fact]
        public void AProtocolsImportScriptIsRunFromACopyOfItsFolderAndTheResultNamesTheProtocolsScript()
        {
            // The unpacked protocol holds its import script beside a file the script reads.
            var scripts = Directory.CreateDirectory(Path.Combine(folder, "protocol", "Scripts")).FullName;
            File.WriteAllText(Path.Combine(scripts, "import.qs"), "// script");
            File.WriteAllText(Path.Combine(scripts, "wells.txt"), "A1");
            string scriptRun = null;
            bool besideIt = false;
            var runner = Runner((source, configuration) =>
            {
                scriptRun = configuration.Settings.MISConfig.ImportScriptFilePath;
                besideIt = File.Exists(Path.Combine(Path.GetDirectoryName(scriptRun), "wells.txt"));
                return new ImportResult(ImportMethod.MIS, DataType.Measurements);
            });

            var result = runner.PerformImport(ImportSetout.Valid(Target(), new Import { Method = ImportMethod.MIS, ScriptFilePath = Path.Combine("Scripts", "import.qs") }), Source("plate1.csv"));

            Assert.NotEqual(Path.Combine(scripts, "import.qs"), scriptRun);
            Assert.Equal("import.qs", Path.GetFileName(scriptRun));
            Assert.True(besideIt);
            // The copy lived only for the import.
            Assert.False(File.Exists(scriptRun));
            Assert.Equal(Path.Combine("Scripts", "import.qs"), ((ImportResult)result.Result).ScriptFilePath);
        }

        /// <summary>
        /// A runner of the protocol's import as the program's standard runner is (028's StandardImportRunner, which builds
        /// with the data hub): the import, with no signature metadata.
        /// </summary>
        private class StandardRunner : ImporterBase
        {
            public StandardRunner(IDependencyContainer container) : base(container)
            {
            }

            public override AutomaticImportResult PerformImport(ImportSetout importSetout, ImportSource importSource)
            {
                return new AutomaticImportResult(importSource.File, importSetout.ImportTarget, DoImport(importSetout, importSource), null);
            }
        }

        private StandardRunner Runner(Func<ImportSource, ImportConfiguration, IImportResult> import)
        {
            var log = new Log();
            var container = new DependencyContainer();
            container.RegisterInstance<IImportManager>(Fake<IImportManager>(("Import", a => import((ImportSource)a[0], (ImportConfiguration)a[1]))));
            container.RegisterInstance<IImportConfigProvider>(Fake<IImportConfigProvider>(("get_ProtocolUnPackedFolder", _ => Path.Combine(folder, "protocol"))));
            container.RegisterInstance<INormeRexDesktopLocations>(Fake<INormeRexDesktopLocations>(("get_WocFolder", _ => folder)));
            container.RegisterInstance((ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), new FileStorage(log), log, Path.Combine(folder, "sandbox")));
            container.RegisterInstance(new AnalysisLaunchParameters());
            return new StandardRunner(container);
        }

        private ImportSource Source(string name)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, "A1,0.25\n");
            return new ImportSource(new DiskFileSystem(new Log()).GetFile(path));
        }

        private static IImportTarget Target()
        {
            return Fake<IImportTarget>(("get_ImportTargetName", _ => "Measurements"), ("get_DataType", _ => DataType.Measurements));
        }

        /// <summary>
        /// A stand-in for the import manager and the protocol's services: members answer their type's default unless given.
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
    }
}
