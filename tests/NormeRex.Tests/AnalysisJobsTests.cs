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
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Package;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Packages;
    using Xunit;

    /// <summary>
    /// Jobs of the Analysis program beneath the data hub, through the classes the hub hands them to: the
    /// flags the hub sets on the run details (AssayFlagsService), a results package opened, and the package's results
    /// versions and the run's notes as the calculation and the hub's save of the version settings keep them in the opened
    /// package (PackageContent).
    /// The hub itself is not made here (its construction stops at the protocol's analysis plug-in proxy, README), and
    /// whatever writes to the audit trail goes through the security client, whose interface names WPF types.
    /// </summary>
    public class AnalysisJobsTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        private ISandbox sandbox;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FlagsSetOnTheRunDetailsAreTheFlaggedPositionsAndPointsTheRecalculationReads()
        {
            var runDetails = new AssayRunDetails();
            // As the hub's SetFlagged applies each reference.
            var flags = Activator.CreateInstance(typeof(ImporterBase).Assembly.GetType("ImportWizard.AssayFlagsService", true), runDetails);
            var apply = flags.GetType().GetMethod("ApplyFlag");
            void Flag(FlagReference reference) => apply.Invoke(flags, new object[] { reference });

            Flag(new FlagReference(1, 0, 4, true));
            Flag(new FlagReference(0, 1, 2, 3, true));
            Flag(new FlagReference(0, 1, 2, 3, true));
            Flag(new FlagReference(1, 0, 6, true));
            Flag(new FlagReference(1, 0, 4, false));

            // The run details as the hub saves them in the current version folder and the analysis reads them back.
            var saved = ModelSerializer.SerializeToString(runDetails).DeserializeString<AssayRunDetails>();
            Assert.Equal(new[] { new DataPointReference(0, 1, 2, 3), new DataPointReference(1, 0, 6) }, saved.GetFlaggedPointsAndPositions().ToArray());
            Assert.Equal(new[] { 7 }, saved.GetFlaggedPositions(2, 1));
            Assert.Empty(saved.GetFlaggedPositions(1, 1));
        }

        [Fact]
        public void EachCalculationAppendsAVersionAndSwitchingBackBringsTheEarlierVersionIntoTheCurrentFolder()
        {
            using (var package = OpenProtocol())
            {
                // The first calculation's results start unversioned, as CalculationRunner has the hub initialise them.
                var runDetails = RunDetails("first");
                package.InitResultsPackageForProtocol(runDetails);
                Assert.True(package.Results.NUV.Exists);
                Assert.Equal(0u, package.Results.NumberVersions);

                package.AppendCalculatedVersion(Report("one"), null);
                runDetails.Assay.UserData.RunNotes.Notes = "second";
                package.UpdateCurrentVersionFolder(runDetails, true);
                package.AppendCalculatedVersion(Report("two"), null);

                Assert.False(package.Results.NUV.Exists);
                Assert.Equal(2u, package.Results.NumberVersions);
                Assert.Equal("two", File.ReadAllText(package.Results.Latest.ReportFilePath));
                Assert.Equal(package.Results.Latest.AssayRunDetailsFilePath, package.GetActualRunDetailsPath());

                // The package's steps of the hub's version switch (VersionSwitcher) to the first version.
                var first = package.Results.Versions.First();
                package.DeleteNUVFolder();
                package.PopulateVersionFolder(package.CurrentVersionFolder, first);
                package.LoadCurrentVersionProtocol();

                Assert.Equal("first", Notes(Path.Combine(package.CurrentVersionFolder, "default.assayRunDetails.xml")));
                Assert.True(File.Exists(Path.Combine(package.CurrentVersionFolder, "default.assay-protocol")));
                Assert.Equal(package.CurrentVersionFolder, Path.GetDirectoryName(package.Protocol.SourceFilePath));
            }
        }

        [Fact]
        public void RunNotesSavedWithTheVersionSettingsGoIntoTheNextCalculatedVersionOnly()
        {
            using (var package = OpenProtocol())
            {
                var runDetails = RunDetails(null);
                package.InitResultsPackageForProtocol(runDetails);
                package.AppendCalculatedVersion(Report("one"), null);

                // As the hub's UpdateRunDetailsNotes writes the notes and pushes the version settings (PersistVersionSettings).
                runDetails.Assay.UserData.RunNotes = new AssayRunDetailsAssayUserDataRunNotes { Notes = "Plate 2 read twice" };
                package.UpdateCurrentVersionFolder(runDetails, true);
                Assert.Null(Notes(package.Results.Latest.AssayRunDetailsFilePath));

                package.AppendCalculatedVersion(Report("two"), null);

                var versions = package.Results.Versions.ToArray();
                Assert.Null(Notes(versions[0].AssayRunDetailsFilePath));
                Assert.Equal("Plate 2 read twice", Notes(versions[1].AssayRunDetailsFilePath));
                Assert.Equal("Elisa.assay-protocol", versions[1].AssayRunDetailsFilePath.DeserializeFile<AssayRunDetails>().Assay.ProtocolOriginalFileName);
            }
        }

        [Fact]
        public void AResultsPackageOpensWithItsVersionsAndTheProtocolOfItsUnsavedVersion()
        {
            var results = Directory.CreateDirectory(Path.Combine(folder, "results")).FullName;
            foreach (var (version, name) in new[] { ("1", "Elisa"), ("2", "Elisa"), ("nuv", "Edited") })
            {
                var versionFolder = Directory.CreateDirectory(Path.Combine(results, version)).FullName;
                Pack(Protocol(name), Path.Combine(versionFolder, "Elisa.assay-protocol"));
                ModelSerializer.SerializeToFile(RunDetails(version), Path.Combine(versionFolder, "default.assayRunDetails.xml"));
            }
            var resultsFile = Path.Combine(folder, "Elisa.assay-results");
            Pack(results, resultsFile);

            using (var package = new PackageContent(Container(), resultsFile))
            {
                Assert.False(package.IsOpenedAsProtocol);
                Assert.Equal(resultsFile, package.OriginalResultsPath);
                Assert.Equal(2u, package.Results.NumberVersions);
                // The unsaved version's protocol is the one worked on; the run details are the unsaved version's too.
                Assert.Equal("Edited", package.Protocol.AssayXmlFilePath.DeserializeFile<assay>().name);
                Assert.Equal("nuv", Notes(package.GetActualRunDetailsPath()));
                Assert.Equal("Elisa.assay-protocol", package.ProtocolName);
            }
        }

        private static string Notes(string runDetailsFile)
        {
            return runDetailsFile.DeserializeFile<AssayRunDetails>().Assay.UserData.RunNotes?.Notes;
        }

        private static AssayRunDetails RunDetails(string notes)
        {
            return new AssayRunDetails
            {
                Assay = new AssayRunDetailsAssay
                {
                    ArrayTransNums = "",
                    UserData = new AssayRunDetailsAssayUserData
                    {
                        RunNotes = notes == null ? null : new AssayRunDetailsAssayUserDataRunNotes { Notes = notes },
                    },
                },
            };
        }

        private string Report(string text)
        {
            var path = Path.Combine(folder, "Elisa.report.xml");
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>A protocol package made for the test, opened as the program's launcher opens it.</summary>
        private PackageContent OpenProtocol()
        {
            var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
            Pack(Protocol("Elisa"), protocolFile);
            return new PackageContent(Container(), protocolFile);
        }

        private string Protocol(string name)
        {
            var content = Directory.CreateDirectory(Path.Combine(folder, name)).FullName;
            File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), "<assay version=\"9.5\" name=\"" + name + "\"><Measurements><Matrix Type=\"Endpoint\" /></Measurements></assay>");
            return content;
        }

        private void Pack(string content, string file)
        {
            var log = new Log();
            new NormeRex.Packages.AssayPackageManager(new FileStorage(log), Sandbox(), log).Pack(content, file);
        }

        /// <summary>The one sandbox of the test (a sandbox let go deletes its folder).</summary>
        private ISandbox Sandbox()
        {
            var log = new Log();
            return sandbox ?? (sandbox = (ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), new FileStorage(log), log, Path.Combine(folder, "sandbox")));
        }

        /// <summary>What the package content resolves, as the program's container holds it.</summary>
        private IDependencyContainer Container()
        {
            var log = new Log();
            var fileStorage = new FileStorage(log);
            var container = new DependencyContainer();
            container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(log);
            container.RegisterInstance<IFileStorage>(fileStorage);
            container.RegisterInstance(Sandbox());
            container.RegisterInstance<IAssayPackageManager>(new NormeRex.Packages.AssayPackageManager(fileStorage, Sandbox(), log));
            container.RegisterInstance((IProtectedFileOperations)Activator.CreateInstance(typeof(IProtectedFileOperations).Assembly.GetType("NormeRex.PlugIns.IO.TransparentFileOperations", true), true));
            container.RegisterInstance<IFileSystem>(new DiskFileSystem(log));
            container.RegisterInstance(Fake<NormeRex.PlugIns.Configuration.IRecentItems>());
            container.RegisterInstance(Fake<NormeRex.PlugIns.Configuration.IAssayData>());
            container.RegisterFactory<NormeRex.Desktop.Security.ISecurityManagerClient>(_ => null);
            return container;
        }

        /// <summary>A stand-in for the user's recent items and data folders: members answer their type's default.</summary>
        private static T Fake<T>()
        {
            return (T)new FakeProxy(typeof(T)).GetTransparentProxy();
        }

        private class FakeProxy : RealProxy
        {
            public FakeProxy(Type type) : base(type)
            {
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                var result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }
    }
}
