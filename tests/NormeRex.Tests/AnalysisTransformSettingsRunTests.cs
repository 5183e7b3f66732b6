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
    /// Transforms on settings NormeRex.Data holds (ReplicateOutlierRemoval, DilutionFactors) run as the engine runs them:
    /// catalogue entry (TransformData.xml), Init, Execute, the output matrix added to the plate's container.
    /// </summary>
    public class AnalysisTransformSettingsRunTests
    {
        // A 3 x 2 plate: sample group 1 (type 3) at 1, 2 and 3, sample group 2 at 4 and 5, 6 unused.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"2\" Name=\"Standard\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"5\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"1\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        [Fact]
        public void ReplicateOutlierRemovalFlagsTheReplicateFarthestFromTheMeanOfAGroupAboveTheThreshold()
        {
            var run = new Run(Endpoint(10, 10.2, 30, 5, 5.1, 0));

            // A threshold of 15 %CV; the number of outliers to remove not given (one).
            var transform = new ReplicateOutlierRemoval(Protocol(ClassName.ReplicateOutlierRemoval, new TransformSettingsReplicateOutlierRemoval { PCVThreshold = "15" }), run);
            transform.Init(0, 0, null);
            transform.Execute();

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            // Group 1 (10, 10.2, 30; %CV about 70): 30 is removed, the other two pass.
            Assert.Equal(10.0, output[0][0].Value);
            Assert.Equal(10.2, output[1][0].Value);
            Assert.True(output[2].IsFlagged);
            Assert.Contains(run.Logger.Lines, l => l.Contains("(30) is outlier."));
            // Group 2 (5, 5.1) is under the threshold: copied through.
            Assert.Equal(5.0, output[3][0].Value);
            Assert.Equal(5.1, output[4][0].Value);
            Assert.False(output[3].IsFlagged);

            // Two outliers allowed: once 30 is removed, the two left are under the threshold and both are kept.
            run = new Run(Endpoint(10, 10.2, 30, 5, 5.1, 0));
            transform = new ReplicateOutlierRemoval(Protocol(ClassName.ReplicateOutlierRemoval,
                new TransformSettingsReplicateOutlierRemoval { PCVThreshold = "15", OutliersToRemove = 2, OutliersToRemoveSpecified = true }), run);
            transform.Init(0, 0, null);
            transform.Execute();

            output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(10.0, output[0][0].Value);
            Assert.Equal(10.2, output[1][0].Value);
            Assert.True(output[2].IsFlagged);
        }

        [Fact]
        public void ReplicateOutlierRemovalFlagsBothLastReplicatesOfAGroupStillAboveTheThreshold()
        {
            var run = new Run(Endpoint(10, 20, 40, 5, 5.1, 0));

            // Two outliers may go: 40 goes first, and 10 and 20 (%CV about 47) stay above 15.
            var transform = new ReplicateOutlierRemoval(Protocol(ClassName.ReplicateOutlierRemoval,
                new TransformSettingsReplicateOutlierRemoval { PCVThreshold = "15", OutliersToRemove = 2, OutliersToRemoveSpecified = true }), run);
            transform.Init(0, 0, null);
            transform.Execute();

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Contains(run.Logger.Lines, l => l.Contains("Both replicates are removed."));
            Assert.True(output[0].IsFlagged);
            Assert.True(output[1].IsFlagged);
            Assert.True(output[2].IsFlagged);
            Assert.False(output[3].IsFlagged);
        }

        [Fact]
        public void DilutionFactorsMultiplyEachSampleGroupByItsFactor()
        {
            var run = new Run(Endpoint(10, 10.2, 30, 5, 5.1, 0));

            // The factors listed group by group of the sample type: group 1 by 2, group 2 by 4.
            var transform = new DilutionFactors(Protocol(ClassName.DilutionFactors, new TransformSettingsDilutionFactors { Types = "3", Factors = "2,4" }), run);
            transform.Init(0, 0, null);
            transform.Execute();

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(20.0, output[0][0].Value);
            Assert.Equal(60.0, output[2][0].Value);
            Assert.Equal(20.0, output[3][0].Value);
            Assert.Equal(20.4, output[4][0].Value, 10);
            Assert.Contains(run.Logger.Lines, l => l.Contains("multiplied by 4 = 20.4"));
        }

        private static Matrix1D<double> Endpoint(params double[] values)
        {
            return new Matrix1D<double>(values.Select(v => new Position1D<double>(v)));
        }

        private static Transform Protocol(ClassName className, object item)
        {
            // The transform as a protocol holds it: the raw matrix in, on the samples only.
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" FlagCascade=\"true\" />");
            settings.Item = item;
            return new Transform
            {
                ClassName = className,
                Matrices = new TransformMatrices
                {
                    Input = new[] { new InputMatrix { Id = "A" } },
                    Output = new[] { new OutputMatrix { Id = "Out" } },
                },
                Settings = settings,
            };
        }

        /// <summary> The run's data: one plate holding the two input matrices, the matrices' ids and the log. </summary>
        private sealed class Run : ITransformContext, IAnalysisContext, IProcessorData, IMatrixCollection
        {
            private readonly List<Facade> facades = new List<Facade>();
            private readonly SupportedMeasurements measurements = new SupportedMeasurements(new[] { new NormeRex.Data.Xml.Matrix { Id = "A", Type = MatrixType.Endpoint } }, 3, 2);

            public Run(IMatrix<double> input)
            {
                LayoutDetails = (LayoutDetails.Layout)ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout).ToLayoutDetailsBase();
                Containers = new Containers<double>(new Container<double>(input), new[] { "A" });
                facades.Add(new Facade(0, "A"));
                facades.Add(new Facade(1, "Out"));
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
            SupportedMeasurements IProcessorData.Measurements => measurements;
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
            public bool IsRaw => ZIndex < 1;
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
