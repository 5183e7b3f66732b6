namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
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
    using NormeRex.Analysis.Transforms;
    using NormeRex.Data;
    using NormeRex.Data.Analysis;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.CalculationLogging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.Expressions;
    using NormeRex.PlugIns.Scripting;
    using NormeRex.Data.Helpers;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Report;
    using NormeRex.PlugIns.Fitting;
    using NormeRex.PlugIns.TransformDataCaching;
    using NormeRex.PlugIns.TransformReportItemGeneration;
    using Xunit;

    /// <summary>
    /// MatrixTransformAnalysisProcessor (NormeRex.Analysis.Core), the run of a protocol's analysis: on the run's data
    /// (its processor data and analysis context), it runs the transforms on every container, then writes the CSV
    /// report, the report and the evaluation results.
    /// </summary>
    public class AnalysisProcessorTests
    {
        // A 3 x 2 plate, all six positions samples (type 3).
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"3\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"3\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        // A protocol with one Auto Flag transform run on one plate: the flagged readings are in the evaluation results,
        // the readings in the CSV report, and with no report items the report says it is empty.
        [Fact]
        public void TheProcessorRunsTheProtocolsTransformsAndWritesItsResults()
        {
            var processor = Processor(null, null, out var data);

            var result = processor.Process();

            var output = data.GetMatrix("Out", 0);
            Assert.Equal(new[] { false, false, false, false, true, true }, Enumerable.Range(0, 6).Select(i => output[i][0].IsFlagged));
            Assert.Equal(new[] { 5, 6 }, result.EvaluationResults.Flagged.Points.Select(p => p.PosId));
            Assert.Contains("60", result.FormattedPmc);
            var text = Assert.IsType<ReportText>(Assert.Single(result.Report.Items));
            Assert.Equal(new[] { "(The report is empty.)" }, text.Text);
        }

        // Two macros of one name stop the run before any transform runs.
        [Fact]
        public void TheProcessorRefusesMacrosOfOneName()
        {
            var macros = new[]
            {
                new MatrixTransformAnalysisMacro { Name = "Dose", Value = "1" },
                new MatrixTransformAnalysisMacro { Name = "Dose", Value = "2" },
            };
            var processor = Processor(macros, null, out var data);

            var error = Assert.Throws<InvalidMacrosConfigurationException>(() => processor.Process());

            Assert.Equal("All macros names should be unique.", error.Message);
            Assert.Single(data.Containers[0]);
        }

        // The protocol's start-up script reads a sample's cell through the processor's evaluator facade (the cell
        // evaluators): with the sample table's replicates to be verified equal, the group's two readings are listed (in the
        // matrix's default formatting, four decimals) and, as they differ, the cell is marked red.
        [Fact]
        public void TheStartUpScriptReadsASamplesCellAndDifferingReplicatesAreMarked()
        {
            var script = new CellReadingScript();
            var processor = Processor(null, script, out _);

            processor.Process();

            Assert.Equal(new[] { "10.0000", "20.0000" }, script.Cell.Reps.Select(r => r.Value));
            Assert.Equal("Red", script.Cell.CellBackgroundColor);
        }

        [Fact]
        public void EachContainerOfAMatrixHasItsOwnCellEvaluator()
        {
            var settings = new MatrixSettings { ReportContents = new MatrixReportContents() };
            var matrix = AnswerFakes.Fake<IMatrixFacade>(("get_Id", _ => "Raw1"), ("get_Type", _ => MatrixType.Endpoint), ("GetSettings", _ => settings));
            var context = new NormeRex.Analysis.CellEvaluation.CellEvaluatorContext(Fake<IGeneratorContext>(), Fake<ICalculationLoggerBase>(), default, default);

            var second = context.GetCellEvaluator(matrix, 1);

            Assert.NotSame(context.GetCellEvaluator(matrix, 0), second);
            Assert.Same(second, context.GetCellEvaluator(matrix, 1));
        }

        /// <summary>
        /// The processor on the run's one plate: the protocol's assay (one Auto Flag transform, flagging readings over 45)
        /// and the run made here, the processor data and analysis context built by their factories, the transform
        /// inclusion, the run's calculation log by the calculation log service.
        /// </summary>
        private static MatrixTransformAnalysisProcessor Processor(MatrixTransformAnalysisMacro[] macros, CellReadingScript script, out IProcessorData data)
        {
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" FlagCascade=\"true\" />");
            settings.Item = new TransformSettingsAutoFlag { Value = "x > 45" };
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
                Macros = macros,
                Report = new MatrixTransformAnalysisReport { FontName = "Arial", FontSize = 9 },
                Matrices = new[]
                {
                    new MatrixSettings
                    {
                        Id = "Raw1",
                        ReportContents = new MatrixReportContents { SampleTableReplicates = MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.VerifyAllEqual },
                    },
                },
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
            var generatorContext = new GeneratorContext(context, logger, (IAnalysisDependencies)new FakeProxy(typeof(IAnalysisDependencies), script).GetTransparentProxy());
            var transformContext = new TransformContext(Fake<IAnalysisDependencies>(), Fake<ITransformCurveFitFactory>(),
                Fake<ITransformReportItemGeneratorFactory>(), Fake<IReportConverter>(), logger, context, generatorContext);
            return new MatrixTransformAnalysisProcessor(logger, generatorContext.AnalysisDependencies, context, generatorContext,
                new AutoFlagFactory(transformContext), new TransformInclusionFactory(context, logger), new NoTransformReports(),
                new NoReportItems(), NormeRex.Data.ReportConverter.ReportConverter.Instance, new AnalysisSessionData());
        }

        /// <summary> The run's generator context: its analysis context and log; no notices are shown. </summary>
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

        /// <summary> A start-up script that reads the cell of the first sample group of the raw matrix. </summary>
        private sealed class CellReadingScript : ICalculationStartedScript
        {
            public Cell Cell { get; private set; }

            public bool CanExecute() => true;

            public CustomFunctionDefinition[] Execute(IProcessorData processorData, IEvaluatorFacade evaluatorFacade, ICalculationLoggerBase logNode)
            {
                Cell = evaluatorFacade.CalculateCellValue(new LayoutDetails.SampleInfo(3, 1), 0, processorData.MatricesInfo["Raw1"]);
                return new CustomFunctionDefinition[0];
            }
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

        /// <summary> A protocol whose transforms write no summary report. </summary>
        private sealed class NoTransformReports : ITransformReportGeneratorFactory
        {
            public ITransformReportGenerator Create(int zTransformIndex) => null;
        }

        /// <summary> A protocol whose report has no items. </summary>
        private sealed class NoReportItems : IReportGeneratorFactory
        {
            public IEnumerable<ReportItemGeneratorBase> Create() => Enumerable.Empty<ReportItemGeneratorBase>();
        }

        private static T Fake<T>()
        {
            return (T)new FakeProxy(typeof(T)).GetTransparentProxy();
        }

        /// <summary> A service the run does not call (no curve fits): every member answers its default, or the answer given of its type. </summary>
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
