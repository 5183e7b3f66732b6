namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using NormeRex.Analysis.Context;
    using NormeRex.Analysis.SampleTable;
    using NormeRex.Analysis.Core;
    using NormeRex.Analysis.Core.Generators;
    using NormeRex.Analysis.Core.Generators.GeneratorBases;
    using NormeRex.Analysis.Transforms;
    using NormeRex.Analysis.Transforms.XYZInputTransforms;
    using NormeRex.Data;
    using NormeRex.Data.Analysis;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.CalculationLogging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Fitting;
    using NormeRex.PlugIns.TransformReportItemGeneration;
    using Xunit;

    public class AnalysisCoreTests
    {
        // Weight methods as the fit reports label them (WeightsParser), and the error path of a method it has no label for.
        [Fact]
        public void WeightMethodLabels()
        {
            Assert.Equal("1/x\u00b2", CurveFitWeightMethod.OneOverXSquared.GetWeightsMethodFriendlyName());
            Assert.Equal(string.Empty, CurveFitWeightMethod.None.GetWeightsMethodFriendlyName());
            Assert.Throws<KeyNotFoundException>(() => CurveFitWeightMethod.Response.GetWeightsMethodFriendlyName());
        }

        // A 3 x 2 plate, all six positions samples (type 3).
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"3\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"3\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        // The Auto Flag transform of a protocol, run on the plate as the engine runs it (the run's processor data and
        // analysis context built by their factories): the readings for which the expression is true are flagged, kept.
        [Fact]
        public void AutoFlagFlagsTheReadingsForWhichTheExpressionIsTrue()
        {
            var transform = Transform(ClassName.AutoFlag, new TransformSettingsAutoFlag { Value = "x > 25" });
            var plate = new Matrix1D<double>(new[] { 10.0, 20, 30, 40, 50, 60 }.Select(v => new Position1D<double>(v)));

            var output = Assert.IsType<Matrix1D<double>>(Execute(transform, plate));

            Assert.Equal(new[] { false, false, true, true, true, true }, Enumerable.Range(0, 6).Select(i => output[i][0].IsFlagged));
            Assert.Equal(new[] { 10.0, 20, 30, 40, 50, 60 }, Enumerable.Range(0, 6).Select(i => output[i][0].Value));
        }

        // A reading the expression cannot be evaluated on is flagged (the transform goes on); no expression stops the transform.
        [Fact]
        public void AutoFlagFlagsWhatItCannotEvaluateAndRefusesNoExpression()
        {
            var plate = new Matrix1D<double>(new[] { 10.0, 20, 30, 40, 50, 60 }.Select(v => new Position1D<double>(v)));

            var bad = Transform(ClassName.AutoFlag, new TransformSettingsAutoFlag { Value = "x >" });
            var output = Assert.IsType<Matrix1D<double>>(Execute(bad, plate));
            Assert.All(Enumerable.Range(0, 6), i => Assert.True(output[i][0].IsFlagged));

            var none = Transform(ClassName.AutoFlag, new TransformSettingsAutoFlag());
            Assert.Throws<InvalidTransformConfigurationException>(() => Execute(none, plate));
        }

        // XYZFlag: the scan points flagged by an expression of x, y and z; an empty point counts as flagged
        // (with the flags cascading, it comes out flagged without being evaluated).
        [Fact]
        public void ScanFlagFlagsThePointsOnXYAndZAndAnEmptyPoint()
        {
            var transform = Transform(ClassName.ScanFlag, new TransformSettingsScanFlag { Value = "x >= 2 && z > 26" });
            // Six positions of three points at x = 1, 2, 3, z = 10 x + the position number; the first point of the last position empty.
            var scan = new Matrix3D<double>(Enumerable.Range(1, 6).Select(p => new Position3D<double>(new[] { 1.0, 2.0, 3.0 }.Select(x =>
                p == 6 && x == 1 ? Point3D<double>.CreateEmpty(x, 0) : new Point3D<double>(x, 0, 10 * x + p)))), 3, 2);

            var output = Assert.IsType<Matrix3D<double>>(Execute(transform, scan));

            // Position 1: z = 11, 21, 31, only the third is flagged; position 6: empty, 26, 36: the empty point and the 36.
            Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => output[0][i].IsFlagged));
            Assert.Equal(new[] { true, false, true }, Enumerable.Range(0, 3).Select(i => output[5][i].IsFlagged));
            Assert.Equal(31.0, output[0][2].Z);
        }

        // The evaluation results of a run (what the analysis saves for later evaluation): the flags of the calculated
        // matrices (1-based container, matrix, position and point numbers), the measurements as pad text, the protocol.
        [Fact]
        public void EvaluationResultsHoldTheRunsFlagsDataAndProtocol()
        {
            var transform = Transform(ClassName.AutoFlag, new TransformSettingsAutoFlag { Value = "x > 45" });
            var plate = new Matrix1D<double>(new[] { 10.0, 20, 30, 40, 50, 60 }.Select(v => new Position1D<double>(v)));
            var data = Run(transform, plate, out var context);

            var results = EvaluationResultsHelper.GetEvaluationResults(data, context.TransformOutputs);

            Assert.Equal(new[] { 5, 6 }, results.Flagged.Points.Select(p => p.PosId));
            Assert.All(results.Flagged.Points, p => Assert.Equal((2, true, "1"), (p.Matrix, p.MatrixSpecified, p.Points)));
            Assert.Empty(results.Flagged.Positions);
            Assert.Contains("60", results.RawData);
            Assert.Same(data.Assay, results.Assay);
            Assert.Empty(results.UncalculatedExpressions);
        }

        // A transform the protocol leaves out (Include false) is not run: its input stands in for its output, under the input's name.
        [Fact]
        public void ATransformLeftOutPassesItsInputOn()
        {
            var transform = Transform(ClassName.AutoFlag, new TransformSettingsAutoFlag { Value = "x > 25" });
            transform.Include = false;
            var plate = new Matrix1D<double>(new[] { 10.0, 20, 30, 40, 50, 60 }.Select(v => new Position1D<double>(v)));

            var data = Run(transform, plate, out var context);

            Assert.Same(plate, data.GetMatrix("Out", 0));
            Assert.Equal(data.MatricesInfo["Raw1"].GetName(0), data.MatricesInfo["Out"].GetName(0));
            Assert.True(data.MatricesInfo["Out"].IsExcluded(0));
        }

        // The report generator: a report with no items says it is empty, and takes the protocol's font, print scaling
        // and the Word template references to remove.
        [Fact]
        public void AnEmptyReportSaysSoAndTakesTheProtocolsPrintSettings()
        {
            var transform = Transform(ClassName.AutoFlag, new TransformSettingsAutoFlag { Value = "x > 25" });
            var plate = new Matrix1D<double>(new[] { 10.0, 20, 30, 40, 50, 60 }.Select(v => new Position1D<double>(v)));
            var data = Run(transform, plate, out _);
            data.MatrixTransformAnalysis.Report = new MatrixTransformAnalysisReport
            {
                FontName = "Arial", FontSize = 9, SheetPrintScaling = SheetPrintScaling.Width, WordTemplateRemoveReferences = "A,B,,A",
            };

            var report = new AnalysisReportGenerator(data, new NoReportItems(), NormeRex.Data.ReportConverter.ReportConverter.Instance).GenerateReport().Report;

            var text = Assert.IsType<ReportText>(Assert.Single(report.Items));
            Assert.Equal(new[] { "(The report is empty.)" }, text.Text);
            Assert.Equal(("Arial", 9.0, true), (report.FontName, report.FontSize, report.FontSizeSpecified));
            Assert.Equal((SheetPrintScaling.Width, true), (report.SheetPrintScaling, report.SheetPrintScalingSpecified));
            Assert.Equal("A,B", report.WordTemplateRemoveReferences);
            Assert.False(report.WordTemplateRemoveUnusedReferencesSpecified);
        }

        // The row background of the sample table: a sample passes when its %CV is under the precision limit and its
        // accuracy (average / expected * 100) strictly within the accuracy limit around 100; pass green, fail red, none uncoloured.
        [Fact]
        public void SampleRowsAreColouredByPrecisionAndAccuracy()
        {
            var values = new Dictionary<string, ISampleValues>
            {
                ["CV"] = new SampleValues(100, 95, 105),
                ["Acc"] = new SampleValues(100, 95, 105),
                ["Edge"] = new SampleValues(100, 115, 125),
            };
            RowBackgroundStrategy.SampleEvaluationFunc read = (sample, matrixId) => values[matrixId];

            Assert.Equal("#EBF1DE", RowBackgroundStrategy.PrecisionAndAccuracy(new RangeLimitSettings("CV", 10), new RangeLimitSettings("Acc", 15)).GetRowBackground(null, read));
            // %CV 7.07 is not under 5.
            Assert.Equal("#F2DCDB", RowBackgroundStrategy.PrecisionAndAccuracy(new RangeLimitSettings("CV", 5), new RangeLimitSettings("Acc", 15)).GetRowBackground(null, read));
            // An accuracy of 120 is outside the limit of 15.
            Assert.Equal("#F2DCDB", RowBackgroundStrategy.Accuracy(new RangeLimitSettings("Edge", 15)).GetRowBackground(null, read));
            Assert.Equal(string.Empty, RowBackgroundStrategy.None.GetRowBackground(null, read));
        }

        /// <summary> A sample's readings and its expected value. </summary>
        private sealed class SampleValues : List<IPositionValue>, ISampleValues
        {
            public SampleValues(double parameter, params double[] readings) : base(readings.Select(r => (IPositionValue)PositionValue.FromFixedValue(r)))
            {
                Parameter = parameter;
            }

            public double Parameter { get; }
        }

        /// <summary> A protocol whose report has no items. </summary>
        private sealed class NoReportItems : IReportGeneratorFactory
        {
            public IEnumerable<ReportItemGeneratorBase> Create() => Enumerable.Empty<ReportItemGeneratorBase>();
        }

        /// <summary> The output matrix of the transform run on the plate (see Run). </summary>
        private static IMatrix<double> Execute(Transform transform, IMatrix<double> plate)
        {
            var data = Run(transform, plate, out var context);
            ((IDisposable)context).Dispose();
            return data.GetMatrix("Out", 0);
        }

        /// <summary>
        /// The transform on the run's one plate: the protocol's assay and the run made here, the processor data and the
        /// analysis context built by their factories, the run's calculation log by the calculation log service.
        /// </summary>
        private static IProcessorData Run(Transform transform, IMatrix<double> plate, out IAnalysisContext analysisContext)
        {
            var scan = transform.ClassName == ClassName.ScanFlag;
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Reading", Type = scan ? MatrixType.Scan : MatrixType.Endpoint } },
                sections = new assaySection[0],
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = scan ? RawMatrixType.Scan : RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms { Transform = new[] { transform } },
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
            var data = new ProcessorDataFactory().Create(assay, run, new Containers<double>(new Container<double>(new[] { plate })), null);
            var context = new AnalysisContextFactory().Build(data);
            var logger = new CalculationLogService().Start();
            var protocolTransform = data.MatrixTransformAnalysis.Transforms.Transform[0];
            // A transform the protocol leaves out is not run: the transform inclusion copies its input instead.
            var inclusion = new TransformInclusionFactory(context, logger).Create(protocolTransform, 0, 0);
            if (!inclusion.IsIncluded())
            {
                inclusion.CopyMatrix();
                analysisContext = context;
                return data;
            }

            var transformContext = new TransformContext(Fake<IAnalysisDependencies>(), Fake<ITransformCurveFitFactory>(),
                Fake<ITransformReportItemGeneratorFactory>(), Fake<IReportConverter>(), logger, context, Fake<IGeneratorContext>());
            // Created as TransformFactory creates them.
            TransformBase evaluator = scan ? (TransformBase)new XYZFlag(protocolTransform, transformContext) : new AutoFlag(protocolTransform, transformContext);
            evaluator.Init(0, 0, null);
            evaluator.Execute();
            analysisContext = context;
            return data;
        }

        /// <summary> The transform as a protocol holds it: the raw matrix in, on the samples, flags cascading. </summary>
        private static Transform Transform(ClassName className, object item)
        {
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" FlagCascade=\"true\" />");
            settings.Item = item;
            return new Transform
            {
                ClassName = className,
                Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Out" } } },
                Settings = settings,
            };
        }

        private static T Fake<T>()
        {
            return (T)new FakeProxy(typeof(T)).GetTransparentProxy();
        }

        /// <summary> A service the flag transforms do not call: every member answers its default. </summary>
        private class FakeProxy : RealProxy
        {
            public FakeProxy(Type type) : base(type) { }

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
