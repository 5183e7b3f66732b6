namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using NormeRex.Analysis.Context;
    using NormeRex.Analysis.Core;
    using NormeRex.Analysis.Core.Generators;
    using NormeRex.Analysis.Core.Generators.GeneratorBases;
    using NormeRex.Analysis.Core.TransformContentGeneration;
    using NormeRex.Analysis.Core.Transforms;
    using NormeRex.AnalysisPlugins.MatrixTransform;
    using NormeRex.Analysis.Transforms;
    using NormeRex.Data;
    using NormeRex.Data.Analysis;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.CalculationLogging;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Fitting;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Saam;
    using NormeRex.PlugIns.Scripting;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.Data.Report;
    using NormeRex.Data.Helpers;
    using NormeRex.PlugIns.TransformDataCaching;
    using PluginSaamMessageInfo = NormeRex.PlugIns.Saam.PluginSaamMessageInfo;
    using NormeRex.PlugIns.TransformReportItemGeneration;
    using Xunit;

    /// <summary>
    /// What MatrixTransformAnalysisProcessor reaches beyond its transforms: the protocol's
    /// calculation-started script (CalculationStartedScript, created by AnalysisDependencies, run by the script
    /// executor) and the report (ReportGeneratorFactory).
    /// </summary>
    public class AnalysisReportGeneratorsTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "gen068-" + Guid.NewGuid().ToString("N"));

        // A 3 x 2 plate, all six positions samples (type 3), two replicates a group.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"3\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"3\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        public AnalysisReportGeneratorsTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        // The protocol's CalculationStarted script defines a function; the processor runs the script before the transforms,
        // so the Auto Flag expression calls it: readings over its limit (35) are flagged.
        [Fact]
        public void TheCalculationStartedScriptsFunctionIsCalledByTheTransforms()
        {
            var saam = new Saam();
            var dependencies = Dependencies("AddFunction(\"limit\", a => \"35\", false);", saam);
            var processor = Processor("x > limit(0)", dependencies, null, out var data);

            var result = processor.Process();

            Assert.Equal(new[] { 4, 5, 6 }, result.EvaluationResults.Flagged.Points.Select(p => p.PosId));
            Assert.Empty(saam.Messages);
        }

        // A script that does not compile adds no function; the error is shown as a notice, with what failed.
        [Fact]
        public void ACalculationStartedScriptThatDoesNotCompileIsReported()
        {
            var saam = new Saam();
            var dependencies = Dependencies("AddFunction(\"limit\", a => \"45\"", saam);
            var processor = Processor("x > 45", dependencies, null, out _);

            processor.Process();

            var message = Assert.Single(saam.Messages);
            Assert.Equal(MtaKnownNotifications.LocalOnCalculationStartedScriptWarning, message.MessageInfo);
            Assert.StartsWith("CalculationStarted (", message.Message);
            Assert.Contains("Compilation failed:", message.Message);
        }

        // The protocol's report items are made by ReportGeneratorFactory, each by its generator, once a plate: the
        // text with the plate's number put in for its macro.
        [Fact]
        public void TheReportGeneratorFactoryMakesTheProtocolsReportItems()
        {
            var items = new ReportItemBase[] { new TextReport { Title = "Readings", Text = "Plate {PlateNum} read", SheetName = "Run" } };
            var processor = Processor("x > 45", null, items, out _);

            var result = processor.Process();

            var texts = result.Report.Items.Cast<ReportText>().ToArray();
            Assert.Equal(new[] { "Readings:", "Plate 1 read" }, texts.Select(t => string.Join("", t.Text)));
            Assert.Equal(new[] { true, false }, texts.Select(t => t.Bold));
        }

        // A report script item is run by the default report script (through AnalysisDependencies); what the script writes is read as
        // report XML, and output that is not XML is refused: the item is the error, with what the parser found.
        [Fact]
        public void AReportScriptsOutputThatIsNotXmlIsRefused()
        {
            var items = new ReportItemBase[] { new ScriptReport { Id = "S", Code = "Out.WriteXml(\"<Text>Checked\");" } };
            var processor = Processor("x > 45", Dependencies(null, new Saam()), items, out _);

            var result = processor.Process();

            var text = Assert.IsType<ReportText>(Assert.Single(result.Report.Items));
            Assert.Equal("{S - Report.xml document is invalid: The 'Text' start tag on line 2 position 2 does not match the end tag of 'Report'}",
                string.Join("", text.Text));
        }

        // With the electronic signatures switched off (enhanced security off), the signatures table is a red notice saying so.
        [Fact]
        public void TheElectronicSignaturesTableSaysWhenEnhancedSecurityIsOff()
        {
            var processor = Processor("x > 45", null, new ReportItemBase[] { new ElectronicSignatureReport() }, out var data);
            data.Extensions["ElectronicSignaturesDisableReason"] = "EnhancedSecurityDisabled";

            var result = processor.Process();

            var text = result.Report.Items.Cast<ReportText>().Last();
            Assert.Equal("Enhanced Security feature is not enabled.", string.Join("", text.Text));
            Assert.Equal("Red", text.Colour);
        }

        /// <summary>
        /// AnalysisDependencies on the plug-in's container (the protocol's script folder holding the CalculationStarted
        /// script given): they create the calculation-started script.
        /// </summary>
        private IAnalysisDependencies Dependencies(string code, IAnalysisSaamService saam)
        {
            var scriptPath = Path.Combine(root, "CalculationStarted.script.xml");
            if (code != null)
                File.WriteAllText(scriptPath, "<Script xmlns:b=\"http://schemas.example/ScriptBase\"><b:Code>" + code + "</b:Code></Script>");
            var container = new DependencyContainer();
            container.RegisterInstance<IScriptFolderData>(new ScriptFolder(scriptPath));
            container.RegisterInstance((INormeRexDesktopLocations)new FakeProxy(typeof(INormeRexDesktopLocations), root).GetTransparentProxy());
            container.RegisterInstance<ILog>(new Log());
            container.RegisterInstance<IAssayData>(Fake<IAssayData>());
            container.RegisterInstance(new AnalysisLaunchParameters());
            container.RegisterInstance<IAnalysisSaamService>(saam);
            container.RegisterInstance<ICurveLibrary>(Fake<ICurveLibrary>());
            return new AnalysisDependencies(container);
        }

        /// <summary>
        /// The processor on the run's one plate: the protocol's assay (one Auto Flag transform with the expression given)
        /// and the run made here, the processor data and analysis context built by their factories, the transform
        /// inclusion, the run's calculation log by the calculation log service.
        /// </summary>
        private static MatrixTransformAnalysisProcessor Processor(string flagExpression, IAnalysisDependencies dependencies, ReportItemBase[] reportItems, out IProcessorData data)
        {
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" FlagCascade=\"true\" />");
            settings.Item = new TransformSettingsAutoFlag { Value = flagExpression };
            var transform = new Transform
            {
                ClassName = ClassName.AutoFlag,
                Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Out" } } },
                Settings = settings,
            };
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } },
                sections = new assaySection[0],
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms { Transform = new[] { transform } },
                Report = new MatrixTransformAnalysisReport { FontName = "Arial", FontSize = 9, Items = reportItems },
            });
            var run = new AssayRunDetails
            {
                Assay = new AssayRunDetailsAssay
                {
                    UserData = new AssayRunDetailsAssayUserData
                    {
                        Layout = new AssayRunDetailsAssayUserDataLayout { UserLayout = ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout) },
                    },
                },
            };
            var plate = new Matrix1D<double>(new[] { 10.0, 20, 30, 40, 50, 60 }.Select(v => new Position1D<double>(v)));
            data = new ProcessorDataFactory().Create(assay, run, new Containers<double>(new Container<double>(new[] { plate })), null);
            var context = new AnalysisContextFactory().Build(data);
            var logger = new CalculationLogService().Start();
            var generatorContext = new GeneratorContext(context, logger, dependencies ?? Fake<IAnalysisDependencies>());
            var transformContext = new TransformContext(Fake<IAnalysisDependencies>(), Fake<ITransformCurveFitFactory>(),
                Fake<ITransformReportItemGeneratorFactory>(), Fake<IReportConverter>(), logger, context, generatorContext);
            return new MatrixTransformAnalysisProcessor(logger, generatorContext.AnalysisDependencies, context, generatorContext,
                new AutoFlagFactory(transformContext), new TransformInclusionFactory(context, logger), new NoTransformReports(),
                reportItems == null ? (IReportGeneratorFactory)new NoReportItems() : new ReportGeneratorFactory(new AnalysisSessionData(), generatorContext,
                    Fake<ITransformCurveFitFactory>(), NormeRex.Data.ReportConverter.ReportConverter.Instance),
                NormeRex.Data.ReportConverter.ReportConverter.Instance, new AnalysisSessionData());
        }

        /// <summary> The run's generator context: its analysis context and log. </summary>
        private sealed class GeneratorContext : IGeneratorContext
        {
            public GeneratorContext(IAnalysisContext analysisContext, ICalculationLogger logger, IAnalysisDependencies dependencies)
            {
                AnalysisContext = analysisContext;
                Logger = logger;
                AnalysisDependencies = dependencies;
            }

            public IAnalysisDependencies AnalysisDependencies { get; }
            public IAnalysisSaamService SaamService => null;
            public IAnalysisContext AnalysisContext { get; }
            public ICalculationLogger Logger { get; }
            public SampleIdsDataCollection SampleIdsDataCollection => null;
        }

        /// <summary> The notices the run shows. </summary>
        private sealed class Saam : IAnalysisSaamService
        {
            public List<PluginSaamMessageInfo> Messages { get; } = new List<PluginSaamMessageInfo>();

            public event Action<PluginSaamMessageInfo> PluginSaamMessageRequested;

            public void ShowSaam(PluginSaamMessageInfo msgInfo) => Messages.Add(msgInfo);
        }

        /// <summary> The protocol's script folder: the one local script. </summary>
        private sealed class ScriptFolder : IScriptFolderData
        {
            public ScriptFolder(string localScript) => ScriptFilePaths = new[] { localScript };
            public string[] ScriptFilePaths { get; }
            public string[] GlobalScriptFilePaths => new string[0];
            public string LocalEventScriptsFolder => null;
            public string GlobalEventScriptsFolder => null;
            public string LocalAssembliesFolder => Path.GetDirectoryName(ScriptFilePaths[0]);
            public string ScriptLogsFile => null;
            public event EventHandler PathsUpdated;
        }

        /// <summary> Creates the Auto Flag transform as TransformFactory does (created, then Init). </summary>
        private sealed class AutoFlagFactory : ITransformFactory
        {
            private readonly ITransformContext context;

            public AutoFlagFactory(ITransformContext context)
            {
                this.context = context;
            }

            public ITransform Create(Transform transformSettings, int zContainerIndex, int zTransformIndex)
            {
                var transform = new AutoFlag(transformSettings, context);
                transform.Init(zContainerIndex, zTransformIndex, null);
                return transform;
            }
        }

        private sealed class NoTransformReports : ITransformReportGeneratorFactory
        {
            public ITransformReportGenerator Create(int zTransformIndex) => null;
        }

        private sealed class NoReportItems : IReportGeneratorFactory
        {
            public IEnumerable<ReportItemGeneratorBase> Create() => Enumerable.Empty<ReportItemGeneratorBase>();
        }

        private static T Fake<T>()
        {
            return (T)new FakeProxy(typeof(T)).GetTransparentProxy();
        }

        /// <summary> A service the run does not call: every member answers its default, or the answer given of its type. </summary>
        private class FakeProxy : RealProxy
        {
            private readonly object answer;

            public FakeProxy(Type type, object answer = null) : base(type)
            {
                this.answer = answer;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                var result = method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                if (answer != null && method.ReturnType.IsInstanceOfType(answer))
                    result = answer;
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }
    }
}
