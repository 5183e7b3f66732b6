namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Xml;
    using NormeRex.Analysis.Context;
    using NormeRex.Analysis.Core;
    using NormeRex.Analysis.Core.Generators;
    using NormeRex.Analysis.Core.Generators.GeneratorBases;
    using NormeRex.Analysis.Core.TransformContentGeneration;
    using NormeRex.Analysis.Core.Transforms;
    using NormeRex.Analysis.Transforms;
    using NormeRex.Data;
    using NormeRex.Data.Analysis;
    using NormeRex.Data.Helpers;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.CalculationLogging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.Fitting;
    using NormeRex.PlugIns.TransformDataCaching;
    using NormeRex.PlugIns.TransformReportItemGeneration;
    using Xunit;

    /// <summary>
    /// A protocol's transform settings as the protocol file holds them (the MTA XML of the assay's plug-in), read by the
    /// run's processor data (ProcessorDataFactory, NormeRex.Data's deserializer) and run by the processor with the
    /// transform its TransformFactory creates (of NormeRex.Analysis.Transforms): the settings element the XML names
    /// reaches the transform as the class it reads.
    /// </summary>
    public class ProtocolTransformSettingsTests
    {
        // A 3 x 2 plate of samples (type 3): group 1 at 1 to 3, group 2 at 4 to 6.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"1\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        // Group 1 doubled, group 2 by 4: by the dilution factors listed group by group, or by each group's expression.
        [Theory]
        [InlineData("DilutionFactors", "<DilutionFactors Types=\"3\" Factors=\"2,4\" />")]
        [InlineData("ExpressionBySampleGroup", "<ExpressionBySampleGroup Types=\"3\"><Expression SampleGroup=\"Sample1\">x*2</Expression><Expression SampleGroup=\"Sample2\">x*4</Expression></ExpressionBySampleGroup>")]
        public void AProtocolsTransformSettingsReadFromItsXmlReachTheTransform(string className, string settings)
        {
            var processor = Processor(className, settings, out var data);

            processor.Process();

            var output = Assert.IsType<Matrix1D<double>>(data.GetMatrix("Out", 0));
            Assert.Equal(new[] { 20.0, 40, 60, 160, 200, 240 }, Enumerable.Range(0, 6).Select(i => output[i][0].Value));
        }

        /// <summary>
        /// The processor on the run's one plate (10 to 60), the protocol's MTA XML as the assay's plug-in holds it; the
        /// processor data and analysis context by their factories, the transforms by TransformFactory.
        /// </summary>
        private static MatrixTransformAnalysisProcessor Processor(string className, string settings, out IProcessorData data)
        {
            var mta = new XmlDocument();
            mta.LoadXml(
                "<MatrixTransformAnalysis xmlns=\"http://www.normerex.com/matrixtransformanalysis\">" +
                "<Raw><Matrix Id=\"Raw1\" Type=\"Endpoint\" /></Raw>" +
                "<Transforms><Transform ClassName=\"" + className + "\">" +
                "<Matrices><Input><Matrix Id=\"Raw1\" /></Input><Output><Matrix Id=\"Out\" /></Output></Matrices>" +
                "<Settings Types=\"3\">" + settings + "</Settings>" +
                "</Transform></Transforms>" +
                "<Report FontName=\"Arial\" FontSize=\"9\" />" +
                "</MatrixTransformAnalysis>");
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } },
                sections = new assaySection[0],
                PlugIn = new assayPlugIn { Type = assayPlugInType.MatrixTransformAnalysis, Any = mta.DocumentElement },
            };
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

        /// <summary> A service the run does not call: every member answers its default. </summary>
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
