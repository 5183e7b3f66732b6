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
    using NormeRex.Desktop.Analysis.Helpers;
    using NormeRex.Desktop.Analysis.Models;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Macro;
    using NormeRex.Macro.Desktop;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Notifications;
    using NormeRex.PlugIns.Packages;
    using NormeRex.PlugIns.Saam;
    using Xunit;

    /// <summary>
    /// The Analysis program's data hub and what it stands on.
    /// The calculation runner asks the protocol version guard first: a protocol made by a newer
    /// version of the program is not calculated; once the report is built, the protocol's report extras give it its
    /// header and footer. The hub's configuration auditor (ConfigurationAuditor) is: when the protocol is saved it takes
    /// the matrix transform configuration out of the assay XML read at the snapshot and of the saved one, and writes
    /// their difference to the audit trail. The auditor resolves the security client, whose interface names WPF types,
    /// so the comparison it makes is run here as it makes it.
    /// </summary>
    public class AnalysisDataHubRunTests
    {
        private const string Assay = "<assay name=\"Elisa\"><PlugIn><MatrixTransformAnalysis xmlns=\"http://www.vendor.example/matrixtransformanalysis\" Title=\"{0}\"><Transform Id=\"T1\"><Input>Raw1</Input></Transform>{1}</MatrixTransformAnalysis></PlugIn></assay>";

        [Fact]
        public void TheAuditTrailEntryOfAProtocolSaveNamesTheChangedAndAddedSettings()
        {
            Assert.True(MatrixTransformXmlHelper.TryGetMatrixTransformXmlFromAssay(string.Format(Assay, "Blanked", ""), out string before));
            Assert.True(MatrixTransformXmlHelper.TryGetMatrixTransformXmlFromAssay(string.Format(Assay, "Normalized", "<Transform Id=\"T2\" />"), out string after));

            string entry = new XmlDifferenceHelper().GetXmlDiff(before, after).ToString();

            Assert.Equal(
                "Attribute Changed: /MatrixTransformAnalysis/@Title\r\nBefore: Title=\"Blanked\"\r\nAfter: Title=\"Normalized\"\r\n\r\n" +
                "Element or Value Added: /MatrixTransformAnalysis\r\nAfter: <Transform Id=\"T2\" xmlns=\"http://www.vendor.example/matrixtransformanalysis\" />",
                entry.Replace("\n", "\r\n").Replace("\r\r", "\r"));
        }

        [Fact]
        public void AChangedValueIsAuditedWithTheValueItHadBefore()
        {
            string entry = new XmlDifferenceHelper().GetXmlDiff("<Transform Id=\"T1\"><Input>Raw1</Input></Transform>", "<Transform Id=\"T1\"><Input>Raw2</Input></Transform>").ToString();

            Assert.Equal("Element Name Changed: /Transform/Input\nBefore: Raw1\nAfter: Raw2", entry.Replace("\r", ""));
        }

        [Fact]
        public void AnUnchangedConfigurationGivesNoAuditTrailEntry()
        {
            Assert.True(MatrixTransformXmlHelper.TryGetMatrixTransformXmlFromAssay(string.Format(Assay, "Blanked", ""), out string saved));

            Assert.Equal(string.Empty, new XmlDifferenceHelper().GetXmlDiff(saved, saved).ToString());
        }

        [Fact]
        public void AProtocolOfANewerVersionIsNotCalculated()
        {
            Version app = typeof(ConfigSectionBase).Assembly.GetName().Version;

            var shown = new List<string>();
            Assert.True(ValidateCalculation(app, shown));
            Assert.Empty(shown);

            Assert.False(ValidateCalculation(new Version(app.Major + 1, 0), shown));
            Assert.Equal(new[]
            {
                "Calculation Canceled: Incorrect version installed.",
                "Warning: This protocol cannot be calculated because it was created with a newer version of the software than the currently installed version. Please upgrade to the newest version of the software to safely work with this file.",
            }, shown);
        }

        [Fact]
        public void TheCalculatedReportTakesTheHeaderOfTheProtocolsReportExtrasWithItsMacrosReplaced()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var extrasPath = Path.Combine(folder, "extras.report.xml");
                ModelSerializer.SerializeToFile(new Report { Items = new BaseReportElement[] { new ReportHeader { Text = new[] { "Protocol [[[Protocol]]]" } } } }, extrasPath);
                var reportPath = Path.Combine(folder, "report.xml");
                ModelSerializer.SerializeToFile(new Report { Items = new BaseReportElement[] { new ReportFooter { Text = new[] { "Page 1" } } } }, reportPath);

                var protocol = Fake<IAssayPackageProtocol>(("get_ReportExtrasPath", _ => extrasPath));
                var package = Fake<IAssayPackageContent>(("get_Protocol", _ => protocol));
                var customizer = Create("ImportWizard.ReportHeaderFooterCustomizer", package, new ProtocolMacros(), new Log());
                customizer.GetType().GetMethod("Customize").Invoke(customizer, new object[] { reportPath });

                var items = ModelSerializer.DeserializeFile<Report>(reportPath).Items;
                Assert.Equal(new[] { "ReportFooter: Page 1", "ReportHeader: Protocol Elisa" }, items.Select(i => i.GetType().Name + ": " + string.Join(" ", i.Text)));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private class ProtocolMacros : IRootMacroSource
        {
            public IMacroBundle GetMacros(MacroContext context) => new FixedMacroBundle(context.Style, new FixedMacro("Protocol", "Protocol", "Elisa"));
        }

        /// <summary>The guard's calculation check on a protocol package of that version, as the calculation runner makes it.</summary>
        private static bool ValidateCalculation(Version version, List<string> shown)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
                var assay = new assay
                {
                    name = "Elisa",
                    version = version.ToString(),
                    Layouts = new assayLayouts { Width = 3, Height = 2, Items = new object[] { new SimpleLayout { Value = "1,1,1,2,5,1,5,1,5,2,5,3" } } },
                    Measurements = new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } },
                };
                File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), ModelSerializer.SerializeToString(assay));
                var log = new Log();
                var fileStorage = new FileStorage(log);
                var sandbox = (NormeRex.PlugIns.IO.ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, "sandbox"));
                var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
                var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
                packages.Pack(content, protocolFile);

                var container = new DependencyContainer();
                container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(log);
                container.RegisterInstance<NormeRex.PlugIns.IO.IFileStorage>(fileStorage);
                container.RegisterInstance(sandbox);
                container.RegisterInstance<IAssayPackageManager>(packages);
                container.RegisterInstance((NormeRex.PlugIns.IO.IProtectedFileOperations)Activator.CreateInstance(typeof(NormeRex.PlugIns.IO.IProtectedFileOperations).Assembly.GetType("NormeRex.PlugIns.IO.TransparentFileOperations", true), true));
                container.RegisterInstance<NormeRex.PlugIns.IO.IFileSystem>(new DiskFileSystem(log));
                container.RegisterInstance(Fake<NormeRex.PlugIns.Configuration.IRecentItems>());
                container.RegisterInstance(Fake<NormeRex.PlugIns.Configuration.IAssayData>());
                container.RegisterFactory<NormeRex.Desktop.Security.ISecurityManagerClient>(_ => null);

                using (var opened = new NormeRex.Desktop.Analysis.Package.PackageContent(container, protocolFile))
                {
                    var loader = Create("ImportWizard.AssayConfigLoader", opened, log);
                    var notifications = Fake<INotificationService>(("Show", a => { shown.Add(a[1] + ": " + a[0]); return null; }));
                    var saam = Fake<ISaamProvider>(("Display", a => { shown.Add(a[1] + ": " + a[4]); return null; }));
                    var guard = Create("ImportWizard.ProtocolVersionGuard", notifications, saam, log, loader);
                    return (bool)guard.GetType().GetMethod("ValidateCalculation").Invoke(guard, null);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static object Create(string typeName, params object[] args)
        {
            return Activator.CreateInstance(typeof(ConfigSectionBase).Assembly.GetType(typeName, true), args);
        }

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