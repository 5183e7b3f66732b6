namespace NormeRex.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Analysis.Transforms;
    using NormeRex.Data;
    using NormeRex.Data.Analysis;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.Expressions;
    using NormeRex.PlugIns.Fitting;
    using NormeRex.PlugIns.TransformReportItemGeneration;
    using Xunit;

    /// <summary>
    /// A transform of the analysis engine (NormeRex.Analysis.Transforms) run as the engine runs it: its catalogue
    /// entry (TransformsInformation, read from the embedded TransformData.xml) checks the input matrices, names the
    /// transform, and the output matrix is added to the plate's container.
    /// </summary>
    public class AnalysisTransformRunTests
    {
        // A 3 x 2 plate: samples (type 3) at 1 and 3, standards (type 2) at 2 and 5, 4 and 6 unused.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"2\" Name=\"Standard\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"4\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"1\" />" +
            "<LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"2\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        [Fact]
        public void MatrixDifferenceSubtractsTheSecondPlateMatrixFromTheFirst()
        {
            var left = Endpoint(10, 20, 30, 40, 50, 60);
            var right = Endpoint(1, 2, 3, 4, 5, 6);
            var run = new Run(left, right);

            var transform = MatrixDifference(run);
            transform.Init(0, 0, null);
            transform.Execute();

            // The output is the container's third matrix, under the output id.
            Assert.Equal(3, run.Containers[0].Count);
            Assert.Contains("Difference", run.Containers.NamesOfMatrices);
            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][2]);
            // The samples (positions 1 and 3) are calculated.
            Assert.Equal(9.0, output[0][0].Value);
            Assert.Equal(27.0, output[2][0].Value);
            // The standards, not included (and no ExcludedResults given), and the unused positions come out flagged.
            Assert.True(output[1][0].IsFlagged);
            Assert.True(output[3][0].IsFlagged);
            Assert.Contains(run.Logger.Lines, l => l.Contains("'1. Matrix Difference'"));
        }

        [Fact]
        public void MatrixDifferenceRefusesAKineticsMatrix()
        {
            var kinetics = new Matrix2D<double>(Enumerable.Range(1, 6).Select(v => new Position2D<double>(0.0, v)));
            var run = new Run(Endpoint(10, 20, 30, 40, 50, 60), kinetics);

            var transform = MatrixDifference(run);
            transform.Init(0, 1, null);
            var error = Assert.Throws<InvalidTransformConfigurationException>(() => transform.Execute());

            Assert.Equal("Matrix Difference", error.TransformName);
            Assert.Equal(2, error.UTransformNumber);
            Assert.Equal("Transform expects Endpoint, Endpoint matrices exactly.", error.Message);
            Assert.Equal(2, run.Containers[0].Count);
        }

        private static Matrix1D<double> Endpoint(params double[] values)
        {
            return new Matrix1D<double>(values.Select(v => new Position1D<double>(v)));
        }

        private static MatrixDifference MatrixDifference(Run run)
        {
            // The transform as a protocol holds it: both raw matrices in, on the samples only.
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" FlagCascade=\"true\" />");
            settings.Item = new TransformSettingsMatrixDifference();
            var transform = new Transform
            {
                ClassName = ClassName.MatrixDifference,
                Matrices = new TransformMatrices
                {
                    Input = new[] { new InputMatrix { Id = "A" }, new InputMatrix { Id = "B" } },
                    Output = new[] { new OutputMatrix { Id = "Difference" } },
                },
                Settings = settings,
            };
            return new MatrixDifference(transform, run);
        }

        /// <summary> The run's data: one plate holding the two input matrices, the matrices' ids and the log. </summary>
        private sealed class Run : ITransformContext, IAnalysisContext, IProcessorData, IMatrixCollection
        {
            private readonly List<Facade> facades = new List<Facade>();

            public Run(params IMatrix<double>[] matrices)
            {
                LayoutDetails = (LayoutDetails.Layout)ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout).ToLayoutDetailsBase();
                Containers = new Containers<double>(new Container<double>(matrices), new[] { "A", "B" });
                facades.Add(new Facade(0, "A"));
                facades.Add(new Facade(1, "B"));
                facades.Add(new Facade(2, "Difference"));
            }

            public Logger Logger { get; } = new Logger();

            public LayoutDetails.Layout LayoutDetails { get; }
            public Containers<double> Containers { get; }
            public AnalysisOutputs TransformOutputs { get; } = new AnalysisOutputs();
            public CustomFlagLabels CustomFlagLabels { get; } = new CustomFlagLabels("F");
            public IMatrix<double> GetMatrix(IMatrixFacade matrix, int zContainerIndex) => Containers[zContainerIndex][matrix.ZIndex];
            public IMatrixFacade this[string matrixId] => facades.Single(f => f.Id == matrixId);

            ICalculationLogger ITransformContext.Logger => Logger;
            IAnalysisContext ITransformContext.AnalysisContext => this;
            IProcessorData IAnalysisContext.ProcessorData => this;
            IMatrixCollection IProcessorData.MatricesInfo => this;
            List<DataPointReference> IProcessorData.FlaggedDataPoints => null;
            List<string> IProcessorData.UnknownSampleNames => new List<string>();

            IAnalysisDependencies ITransformContext.AnalysisDependencies => null;
            ITransformCurveFitFactory ITransformContext.TransformCurveFitFactory => null;
            IReportConverter ITransformContext.ReportConverter => null;
            ITransformReportItemGeneratorFactory ITransformContext.TransformReportItemGeneratorFactory => null;
            IGeneratorContext ITransformContext.GeneratorContext => null;
            void IAnalysisContext.RegisterCustomFunctions(IEnumerable<CustomFunctionDefinition> functions) => throw new NotSupportedException();
            IContextualEvaluator IAnalysisContext.GetEvaluator() => throw new NotSupportedException();
            void IAnalysisContext.AdjustCulture() { }
            void IDisposable.Dispose() { }
            assay IProcessorData.Assay => null;
            AssayRunDetails IProcessorData.AssayRunDetails => null;
            SupportedMeasurements IProcessorData.Measurements => null;
            MatrixTransformAnalysis IProcessorData.MatrixTransformAnalysis => null;
            FieldContainers IProcessorData.FieldData => null;
            Dictionary<string, string> IProcessorData.Extensions => null;
            AssayRunDetailsAssayUserDataAnalysisOptions IProcessorData.AnalysisOptions => null;
            MetaDataData[] IProcessorData.MetaData => null;
            MetaDataData[] IProcessorData.CertificationMetaData => null;
            AssayRunDetailsAssayUserDataContainer[] IProcessorData.ContainerIDsNames => null;
            string IProcessorData.ReportNotes => null;
            Dictionary<string, double> IProcessorData.ScalarProperties => null;
            IReadOnlyDictionary<string, IEnumerable<double>> IProcessorData.VectorProperties => null;
            IReadOnlyList<int> IProcessorData.ActiveContainerIndices => new[] { 0 };
            IMatrix<double> IProcessorData.GetMatrix(string matrixId, int zContainerIndex) => GetMatrix(this[matrixId], zContainerIndex);
            int IMatrixCollection.Count => facades.Count;
            IReadOnlyList<IMatrixFacade> IMatrixCollection.Numeric => facades;
            IReadOnlyList<IMatrixFacade> IMatrixCollection.Field => new IMatrixFacade[0];
            MatrixSettings IMatrixCollection.GetSettings(string matrixId) => null;
            bool IMatrixCollection.Contains(string matrixId) => facades.Any(f => f.Id == matrixId);
            bool IMatrixCollection.TryGetValue(string matrixId, out IMatrixFacade value)
            {
                value = facades.FirstOrDefault(f => f.Id == matrixId);
                return value != null;
            }
            int IMatrixCollection.GetIndex(IMatrixFacade matrix) => matrix.ZIndex;
            SupportedMeasurements IMatrixCollection.BuildExtended(SupportedMeasurements raw) => raw;
            IEnumerator<IMatrixFacade> IEnumerable<IMatrixFacade>.GetEnumerator() => facades.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => facades.GetEnumerator();
        }

        private sealed class Facade : IMatrixFacade
        {
            public Facade(int zIndex, string id)
            {
                ZIndex = zIndex;
                Id = id;
            }

            public int ZIndex { get; }
            public string Id { get; }
            public string Name => Id;
            public MatrixType Type => MatrixType.Endpoint;
            public MatrixFieldType FieldType => default(MatrixFieldType);
            public bool IsRaw => ZIndex < 2;
            public MatrixNumericalFormatting NumericalFormatting => null;
            public string FlagLabel => "F";
            public MatrixXAxisTimeViewType TimeScale => default(MatrixXAxisTimeViewType);
            public NormeRex.Data.Xml.Matrix GetDefinition() => null;
            public MatrixSettings GetSettings() => null;
            public string GetName(int zContainerIndex) => Id;
            public bool IsExcluded(int zContainerIndex) => false;
            public MatrixAxis GetAxis(int zAxisIndex) => null;
            public void Exclude(int zContainerIndex, string substituteName) { }
            public string GetTitle(int zContainerIndex) => Id;
            public string GetUnits(int zContainerIndex) => string.Empty;
        }

        private sealed class Logger : ICalculationLogger
        {
            public List<string> Lines { get; } = new List<string>();
            public ICalculationLoggerBase Write(string text, CalculationLogLevel level = CalculationLogLevel.Detailed)
            {
                Lines.Add(text);
                return this;
            }
            public void AddMeta(string name, string value) { }
            public CalculationLogs Export() => null;
            public void Dispose() { }
        }
    }
}
