namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Xml;
    using log4net;
    using log4net.Appender;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.QuickProtocolEditor.Core;
    using NormeRex.Desktop.QuickProtocolEditor.Helpers;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.IO;
    using Xunit;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// The Quick Protocol Editor on a protocol whose only editable values are a standard curve fit's
    /// concentrations, opened as the editor's workflow opens it. The editor's main view model goes no further here: its
    /// constructor reads the permissions from the security client, and its transform selection reads the sample types'
    /// colours (WPF types, which Mono cannot load).
    /// </summary>
    [Collection("log4net")]
    public class ExplorerQuickEditorLayoutViewsTests : IDisposable
    {
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"4\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"2\" Name=\"Standard\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"8\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"2\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"1\" />" +
            "<LayoutPos Id=\"3\" TypeId=\"2\" Group=\"2\" /><LayoutPos Id=\"4\" TypeId=\"2\" Group=\"2\" />" +
            "<LayoutPos Id=\"5\" TypeId=\"2\" Group=\"3\" /><LayoutPos Id=\"6\" TypeId=\"2\" Group=\"3\" />" +
            "<LayoutPos Id=\"7\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"8\" TypeId=\"3\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public ExplorerQuickEditorLayoutViewsTests()
        {
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AProtocolWithAStandardCurveFitAndNoMacrosOpensInTheQuickEditorWithItsConcentrations()
        {
            var protocolFile = Protocol("1,2,4");
            using (var container = QuickProtocolEditorContainer())
            {
                // The workflow opens the editor once the data hub is made and registered; the editor's concentrations tab
                // shows the standard curve fits the hub's configuration indexes, with their concentrations.
                Assert.True(QuiPeDataHubHelper.TryInitializeDataHub(container, protocolFile, out var message), message);

                var hub = container.Resolve<QuickProtocolEditorDataHub>();
                Assert.Empty(hub.GetMtaConfig().GetMtaMacros());
                var curve = Assert.Single(hub.GetMtaConfig().GetIndexedScf());
                Assert.Equal(1, curve.Key);
                Assert.Equal("1,2,4", Assert.IsType<StandardCurveFitSettings>(curve.Value.Settings.Item).Concentrations);

                hub.Dispose();
            }
        }

        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>
        /// A protocol package: an endpoint plate of standards and samples, its matrix transform analysis holding one
        /// standard curve fit of the standards with the given concentrations, and no macros.
        /// </summary>
        private string Protocol(string concentrations)
        {
            var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
            var layout = ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout);
            var mta = new XmlDocument();
            mta.LoadXml(
                "<MatrixTransformAnalysis xmlns=\"http://www.normerex.com/matrixtransformanalysis\">" +
                "<Raw><Matrix Id=\"Raw1\" Type=\"Endpoint\" /></Raw>" +
                "<Transforms><Transform ClassName=\"StandardCurveFit\">" +
                "<Matrices><Input><Matrix Id=\"Raw1\" /></Input><Output><Matrix Id=\"Conc\" /></Output></Matrices>" +
                "<Settings Types=\"3\"><StandardCurveFit StandardType=\"2\" Concentrations=\"" + concentrations + "\" /></Settings>" +
                "</Transform></Transforms>" +
                "</MatrixTransformAnalysis>");
            var assayXml = ModelSerializer.SerializeToString(new assay
            {
                name = "Elisa",
                version = "10.0",
                Layouts = new assayLayouts { Width = 4, Height = 2, SampleTypes = layout.SampleTypes, Items = new object[] { layout } },
                Measurements = new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } },
                sections = new assaySection[0],
                PlugIn = new assayPlugIn { Type = assayPlugInType.MatrixTransformAnalysis, Any = mta.DocumentElement },
            });
            File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), assayXml.Replace("<UserLayout>", "<UserLayout RawData=\"rawData/default.txt\">"));
            Directory.CreateDirectory(Path.Combine(content, "rawData"));
            File.WriteAllText(Path.Combine(content, "rawData", "default.txt"), "Plate 1\nAbsorbance\n0.1 0.2 0.3 0.4\n0.5 0.6 0.7 0.8\n");

            var log = new Log();
            var fileStorage = new FileStorage(log);
            var sandbox = (ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, "sandbox"));
            var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
            new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log).Pack(content, protocolFile);
            return protocolFile;
        }

        /// <summary>
        /// As the editor's App makes it (the class is internal to the library). Its layout manager takes the security
        /// client, whose interface names WPF types that Mono cannot load: it is made without it (the client audits a
        /// change from one layout to another, which opening a protocol does not make).
        /// </summary>
        private static IDependencyContainer QuickProtocolEditorContainer()
        {
            var container = (IDependencyContainer)Activator.CreateInstance(
                typeof(LayoutManager).Assembly.GetType("Conversions.QuickProtocolEditorContainer", true), true);
            var layoutManager = FormatterServices.GetUninitializedObject(typeof(LayoutManager));
            Set(layoutManager, "_log", container.Resolve<ILog>());
            container.RegisterInstance((LayoutManager)layoutManager);
            return container;
        }
    }
}
