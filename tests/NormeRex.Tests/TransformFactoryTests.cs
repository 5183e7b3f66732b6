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
    using NormeRex.Data.Helpers;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Report;
    using NormeRex.PlugIns.Fitting;
    using NormeRex.PlugIns.TransformDataCaching;
    using NormeRex.PlugIns.TransformReportItemGeneration;
    using Xunit;

    /// <summary>
    /// TransformFactory (NormeRex.Analysis.Core): the transforms of a protocol, created by their ClassName, as
    /// MatrixTransformAnalysisProcessor runs them.
    /// </summary>
    public class TransformFactoryTests
    {
        // A 3 x 2 plate, all six positions samples (type 3).
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"3\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"3\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        // A protocol of two transforms, a Matrix Expression doubling the readings and an Auto Flag flagging doubled
        // readings over 90, run by the processor with the factory creating each: the doubled readings over 90 are flagged.
        [Fact]
        public void TheProcessorRunsTheTransformsTheFactoryCreates()
        {
            var processor = Processor(out var data);

            var result = processor.Process();

            var doubled = Assert.IsType<Matrix1D<double>>(data.GetMatrix("Doubled", 0));
            Assert.Equal(new[] { 20.0, 40, 60, 80, 100, 120 }, Enumerable.Range(0, 6).Select(i => doubled[i][0].Value));
            var output = data.GetMatrix("Out", 0);
            Assert.Equal(new[] { false, false, false, false, true, true }, Enumerable.Range(0, 6).Select(i => output[i][0].IsFlagged));
            Assert.Equal(new[] { 5, 6 }, result.EvaluationResults.Flagged.Points.Select(p => p.PosId));
        }

        private static Transform Transform(ClassName className, object settingsItem, string input, string output)
        {
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" FlagCascade=\"true\" />");
            settings.Item = settingsItem;
            return new Transform
            {
                ClassName = className,
                Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = input } }, Output = new[] { new OutputMatrix { Id = output } } },
                Settings = settings,
            };
        }

        /// <summary>
        /// The processor on the run's one plate, with TransformFactory; the processor data and analysis context built
        /// by their factories, the run's calculation log by the calculation log service.
        /// </summary>
        private static MatrixTransformAnalysisProcessor Processor(out IProcessorData data)
        {
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } },
                sections = new assaySection[0],
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[]
                    {
                        Transform(ClassName.MatrixExpression, new TransformSettingsMatrixExpression { Expression = "x*2" }, "Raw1", "Doubled"),
                        Transform(ClassName.AutoFlag, new TransformSettingsAutoFlag { Value = "x > 90" }, "Doubled", "Out"),
                    },
                },
                Report = new MatrixTransformAnalysisReport { FontName = "Arial", FontSize = 9 },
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
            var generatorContext = new GeneratorContext(context, logger, Fake<IAnalysisDependencies>());
            var transformContext = new TransformContext(Fake<IAnalysisDependencies>(), Fake<ITransformCurveFitFactory>(),
                Fake<ITransformReportItemGeneratorFactory>(), Fake<IReportConverter>(), logger, context, generatorContext);
            var sessionData = new AnalysisSessionData();
            return new MatrixTransformAnalysisProcessor(logger, generatorContext.AnalysisDependencies, context, generatorContext,
                new TransformFactory(sessionData, transformContext), new TransformInclusionFactory(context, logger), new NoTransformReports(),
                new NoReportItems(), NormeRex.Data.ReportConverter.ReportConverter.Instance, sessionData);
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

        /// <summary> A service the run does not call (no curve fits): every member answers its default. </summary>
        private class FakeProxy : RealProxy
        {
            public FakeProxy(Type type) : base(type)
            {
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                var result = method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }
    }
}
