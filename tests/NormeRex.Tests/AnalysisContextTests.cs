using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NormeRex.Analysis.Context;
using NormeRex.AnalysisPlugins.MatrixTransform;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using Xunit;

namespace NormeRex.Tests
{
    // What the desktop container registers of the analysis: DiskCurveLibrary (ICurveLibrary),
    // ProcessorDataFactory (IProcessorDataFactory) and AnalysisContextFactory (IAnalysisContextFactory).
    public class AnalysisContextTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "anactx-" + Guid.NewGuid().ToString("N"));

        public AnalysisContextTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void CurveStoredOnDiskIsReadBackByTheCurveLibrary()
        {
            var curvePath = Path.Combine(_root, "Standard.curve");
            Assert.True(ModelSerializer.SerializeToFile(new Curve { TransformSettings = new CurveTransformSettings { Units = "ng/mL" } }, curvePath));
            var stored = File.ReadAllText(curvePath);
            var library = new DiskCurveLibrary(Package(null));

            var error = library.TryGetCurve(curvePath, out ICurveReference curve);

            Assert.Equal(string.Empty, error);
            Assert.Equal("ng/mL", curve.GetCurve().TransformSettings.Units);
            Assert.Equal("Standard.curve", library.GetCurveName(curvePath));
            Assert.Equal(stored, File.ReadAllText(curvePath));
        }

        [Fact]
        public void CurveMovedWithItsPackageIsFoundInTheUnpackedFolder()
        {
            var unpacked = Directory.CreateDirectory(Path.Combine(_root, "unpacked")).FullName;
            Assert.True(ModelSerializer.SerializeToFile(new Curve { TransformSettings = new CurveTransformSettings { Units = "IU" } }, Path.Combine(unpacked, "Old.curve")));
            var library = new DiskCurveLibrary(Package(unpacked));

            var error = library.TryGetCurve(Path.Combine(_root, "gone", "Old.curve"), out ICurveReference curve);

            Assert.Equal(string.Empty, error);
            Assert.Equal("IU", curve.GetCurve().TransformSettings.Units);
        }

        [Fact]
        public void MissingCurveFileIsReportedWithoutACurve()
        {
            var library = new DiskCurveLibrary(Package(_root));
            var missing = Path.Combine(_root, "gone", "None.curve");

            Assert.Equal("The Library Curve File was not found at " + missing, library.TryGetCurve(missing, out ICurveReference curve));
            Assert.Null(curve);
            Assert.Equal("The Library Curve File was not specified.", library.TryGetCurve("", out curve));
        }

        // A 3 x 2 plate: samples (type 3) at 1 and 3, standards (type 2) at 2 and 5, 4 and 6 unused.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"2\" Name=\"Standard\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"4\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"1\" />" +
            "<LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"2\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        [Fact]
        public void ProcessorDataAndAnalysisContextAreBuiltFromAnAssayRun()
        {
            var assay = Assay(new MatrixTransformAnalysisMacro { Name = "Unit", Value = "OD" },
                new MatrixTransformAnalysisMacro { Name = "Factor", Value = "2*3", Evaluate = true });

            var data = new ProcessorDataFactory().Create(assay, Run(), Plate(10, 20, 30, 40, 50, 60), null);

            // The macros are expanded in the transform configuration, the evaluated one calculated.
            Assert.Equal("OD x6", data.MatrixTransformAnalysis.Transforms.Transform[0].Settings.Units);
            Assert.Equal("OD x6", data.MatricesInfo["Scaled"].GetUnits(0));
            Assert.Equal(20.0, Assert.IsType<Matrix1D<double>>(data.GetMatrix("Raw1", 0))[1][0].Value);
            Assert.Equal(new[] { 0 }, data.ActiveContainerIndices);
            // The run's value overrides the protocol's parameter; a transform's own parameter is no scalar.
            Assert.Equal(4.0, data.ScalarProperties["dilution"]);
            Assert.False(data.ScalarProperties.ContainsKey("Cutoff"));

            var context = new AnalysisContextFactory().Build(data);
            Assert.True(string.IsNullOrEmpty(context.GetEvaluator().Evaluate("Dilution * 2", out double result)));
            Assert.Equal(8.0, result);
            ((IDisposable)context).Dispose();
        }

        [Fact]
        public void ConfigurationErrorsStopTheProcessorData()
        {
            var data = new ProcessorDataFactory().Create(Assay(), Run(), Plate(1, 2, 3, 4, 5, 6), null);
            Assert.Equal("The specified matrix ID 'Raw9' is not correct.", Assert.Throws<CommonConfigurationException>(() => data.GetMatrix("Raw9", 0)).Message);

            var badMacro = Assay(new MatrixTransformAnalysisMacro { Name = "Factor", Value = "2*", Evaluate = true });
            var error = Assert.Throws<CommonConfigurationException>(() => new ProcessorDataFactory().Create(badMacro, Run(), Plate(1, 2, 3, 4, 5, 6), null));
            Assert.StartsWith("The data analysis could not be completed because there is a configuration error in the Factor macro:", error.Message);
        }

        [Fact]
        public void ContainerSubsetAndLayoutNumberingAreApplied()
        {
            var assay = Assay();
            var mta = assay.GetMTAConfiguration();
            mta.ContainerSubset = "2";
            assay.SetMTAConfiguration(mta);
            var twoPlates = new Containers<double>(new[] { Plate(1, 2, 3, 4, 5, 6)[0], Plate(7, 8, 9, 10, 11, 12)[0] });

            // Only the second container (1-based "2") is analysed.
            Assert.Equal(new[] { 1 }, new ProcessorDataFactory().Create(assay, Run(), twoPlates, null).ActiveContainerIndices);

            // Samples numbered 1 and 3 (no group 2) are refused.
            var gap = Run();
            gap.Assay.UserData.Layout.UserLayout = ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout.Replace("Id=\"3\" TypeId=\"3\" Group=\"2\"", "Id=\"3\" TypeId=\"3\" Group=\"3\""));
            Assert.Throws<InvalidLayoutException>(() => new ProcessorDataFactory().Create(Assay(), gap, Plate(1, 2, 3, 4, 5, 6), null));
        }

        /// <summary>
        /// A protocol on the plate: one endpoint measurement, a parameter of its own and one of its transform, and a
        /// transform scaling the raw matrix whose units name the macros.
        /// </summary>
        private static assay Assay(params MatrixTransformAnalysisMacro[] macros)
        {
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Absorbance", Type = MatrixType.Endpoint } },
                sections = new[]
                {
                    new assaySection
                    {
                        id = assaySectionID.Parameter,
                        ParamEntry = new[]
                        {
                            new assaySectionParamEntry { id = "Dilution", Data = 2 },
                            new assaySectionParamEntry { id = "Cutoff", Data = 0.5, TransNum = 1, TransNumSpecified = true },
                        },
                    },
                },
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Macros = macros,
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[]
                    {
                        new Transform
                        {
                            ClassName = ClassName.MatrixExpression,
                            Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Scaled" } } },
                            Settings = new TransformSettings { Units = "{Unit} x{Factor}" },
                        },
                    },
                },
            });
            return assay;
        }

        private static AssayRunDetails Run()
        {
            return new AssayRunDetails
            {
                Assay = new AssayRunDetailsAssay
                {
                    UserData = new AssayRunDetailsAssayUserData
                    {
                        Layout = new AssayRunDetailsAssayUserDataLayout { UserLayout = ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout) },
                        Properties = new[] { new AssayRunDetailsAssayUserDataItem { Id = "DILUTION", Value = "4" } },
                    },
                },
            };
        }

        private static Containers<double> Plate(params double[] values)
        {
            return new Containers<double>(new Container<double>(new IMatrix<double>[] { new Matrix1D<double>(values.Select(v => new Position1D<double>(v))) }));
        }

        /// <summary>
        /// The opened package (its protocol unpacked into a folder): the package classes need a package file.
        /// </summary>
        private static IAssayPackageContent Package(string unpackedFolder)
        {
            var protocol = Fake<IAssayPackageProtocol>(("get_UnPackedFolder", _ => unpackedFolder));
            return Fake<IAssayPackageContent>(("get_Protocol", _ => protocol));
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
