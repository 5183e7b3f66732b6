namespace NormeRex.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using NormeRex.Analysis.Transforms;
    using NormeRex.Analysis.Transforms.XYZInputTransforms;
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
    /// ExpressionByPosition (the Position Expression transform), ClusterAnalysis, the scan (XYZ) reductions and blank correction run as the engine runs them:
    /// catalogue entry (TransformData.xml), Init, Execute, the output matrix added to the plate's container; then their rules.
    /// </summary>
    public class PositionAndClusterTransformsTests
    {
        // A 3 x 2 plate, all six positions samples (type 3).
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"3\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"3\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        [Fact]
        public void PositionExpressionEvaluatesEachPositionsOwnExpression()
        {
            var run = new Run(Endpoint(1, 2, 3, 4, 5, 6));
            var settings = new PositionExpressionSettingsData
            {
                Container = new[] { Container(1, Expression("1,3", "x*2"), Expression("2", "x+100")) },
            };

            var transform = new ExpressionByPosition(Protocol(ClassName.PositionExpression, settings, "A"), run);
            transform.Init(0, 0, null);
            transform.Execute();

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(new[] { 2.0, 102.0, 6.0 }, Enumerable.Range(0, 3).Select(i => output[i][0].Value));
            // Positions with no expression keep their value (x).
            Assert.Equal(new[] { 4.0, 5.0, 6.0 }, Enumerable.Range(3, 3).Select(i => output[i][0].Value));
        }

        [Fact]
        public void PositionExpressionTakesTheCommonContainerWhenItHoldsExpressions()
        {
            var run = new Run(Endpoint(1, 2, 3, 4, 5, 6));
            var settings = new PositionExpressionSettingsData
            {
                UseCommonContainer = true,
                Container = new[] { Container(-1, Expression("1", "x*10")), Container(1, Expression("1,2", "x*2")) },
            };

            var transform = new ExpressionByPosition(Protocol(ClassName.PositionExpression, settings, "A"), run);
            transform.Init(0, 0, null);
            transform.Execute();

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(10.0, output[0][0].Value);
            Assert.Equal(2.0, output[1][0].Value);
        }

        [Fact]
        public void ClusterAnalysisNumbersTheClustersInTheOrderOfTheirCentres()
        {
            // Three positions about (10, 10), three about (1, 1).
            var run = new Run(Endpoint(10, 1, 10.2, 0.9, 9.8, 1.1), Endpoint(10, 1, 9.9, 1.0, 10.1, 1.2));

            var transform = new ClusterAnalysis(Protocol(ClassName.ClusterAnalysis, new TransformSettingsClusterAnalysis { ClusterCount = "2" }, "A", "B"), run);
            transform.Init(0, 0, null);
            transform.Execute();

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][2]);
            Assert.Equal(new[] { 2.0, 1.0, 2.0, 1.0, 2.0, 1.0 }, Enumerable.Range(0, 6).Select(i => output[i][0].Value));
            Assert.Contains(run.Logger.Lines, l => l == "Performing K-Means Cluster analysis for 6 points and 2 clusters.");
        }

        [Fact]
        public void ClusterAnalysisLeavesFlaggedPositionsOutAndRefusesMoreClustersThanPoints()
        {
            var left = Endpoint(10, 1, 10.2, 0.9, 9.8, 1.1);
            left[5].IsFlagged = true;
            var run = new Run(left, Endpoint(10, 1, 9.9, 1.0, 10.1, 1.2));

            var transform = new ClusterAnalysis(Protocol(ClassName.ClusterAnalysis, new TransformSettingsClusterAnalysis { ClusterCount = "6" }, "A", "B"), run);
            transform.Init(0, 0, null);
            var error = Assert.Throws<InvalidTransformConfigurationException>(() => transform.Execute());

            Assert.Contains("The number of clusters (6) must be less than or equal to the number of valid input points (5).", error.Message);
            Assert.Equal(2, run.Containers[0].Count);
        }

        [Fact]
        public void ScanReductionAverageAveragesTheZOfThePointsWithinTheRange()
        {
            // Each position: three points at x = 1, 2, 3; z = 10, 20, 30 plus the position number.
            var run = new Run(Scan());

            var transform = new XYZReductionGroupStat<TransformSettingsScanReductionAverage>(XYZGroupStatType.Average,
                Protocol(ClassName.ScanReductionAverage, new TransformSettingsScanReductionAverage { XMin = "2" }, "A"), run);
            transform.Init(0, 0, null);
            transform.Execute();

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(26.0, output[0][0].Value);
            Assert.Equal(31.0, output[5][0].Value);
            Assert.Contains(run.Logger.Lines, l => l.StartsWith("2 of 3 in range. XMin: 2, XMax: NoValue"));
        }

        [Fact]
        public void ScanReductionPeakGivesTheChosenCoordinateOfTheLowestPoint()
        {
            var run = new Run(Scan());
            var settings = new TransformSettingsScanReductionPeak
            {
                Peak = ReductionPeaks.Min, PeakSpecified = true, Result = ReductionPeakResult.X, ResultSpecified = true,
            };

            var transform = new XYZReductionPeak(Protocol(ClassName.ScanReductionPeak, settings, "A"), run);
            transform.Init(0, 0, null);
            transform.Execute();

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(1.0, output[0][0].Value);
            Assert.Equal(1.0, output[3][0].Value);
        }

        [Fact]
        public void AScanReductionCarriesAFlaggedPositionAndLeavesAPositionWithNoPointInRangeEmpty()
        {
            var scan = Scan();
            scan[1].IsFlagged = true;
            var run = new Run(scan);

            // No point has y above 0.5 but positions 3 and 4 (zero-based 2 and 3), whose points all lie at y = 1.
            var transform = new XYZReductionGroupStat<TransformSettingsScanReductionCount>(XYZGroupStatType.Count,
                Protocol(ClassName.ScanReductionCount, new TransformSettingsScanReductionCount { YMin = "0.5" }, "A"), run);
            transform.Init(0, 0, null);
            transform.Execute();

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.True(output[1].IsFlagged);
            Assert.Equal(3.0, output[2][0].Value);
            Assert.False(output[0].HasPoints && output[0][0].HasValue);
            Assert.Contains(run.Logger.Lines, l => l == "Position is empty. No used input points in the specified range.");
            Assert.Contains(run.Logger.Lines, l => l == "The position is flagged based on the input.");
        }

        [Fact]
        public void ScanBlankCorrectionSubtractsTheAverageOfTheBlanksFromEachPoint()
        {
            // The blanks: the samples of group 1 (positions 1 and 2, z 11, 21, 31 and 12, 22, 32: average 21.5).
            var run = new Run(Scan());
            var settings = new TransformSettingsScanBlankCorrection { BlankType = 3, BlankTypeSpecified = true, BlankGroup = "1" };

            var transform = new XYZBlankCorrection(Protocol(ClassName.ScanBlankCorrection, settings, "A"), run);
            transform.Init(0, 0, null);
            transform.Execute();

            var output = Assert.IsType<Matrix3D<double>>(run.Containers[0][1]);
            Assert.Equal(-8.5, output[2][0].Z, 10);
            Assert.Equal(14.5, output[5][2].Z, 10);
            Assert.Equal(3.0, output[5][2].X);
        }

        private static Matrix3D<double> Scan()
        {
            // Six positions of three points; positions 3 and 4 at y = 1, the others at y = 0.
            return new Matrix3D<double>(
                Enumerable.Range(1, 6).Select(p => new Position3D<double>(new[] { 1.0, 2.0, 3.0 }.Select(x =>
                    new Point3D<double>(x, p == 3 || p == 4 ? 1.0 : 0.0, 10 * x + p)))),
                3, 2);
        }

        private static Matrix1D<double> Endpoint(params double[] values)
        {
            return new Matrix1D<double>(values.Select(v => new Position1D<double>(v)));
        }

        private static PositionExpressionSettingsDataContainer Container(int num, params PositionExpressionSettingsDataContainerExpression[] expressions)
        {
            return new PositionExpressionSettingsDataContainer { Num = num, Expression = expressions };
        }

        private static PositionExpressionSettingsDataContainerExpression Expression(string positions, string value)
        {
            return new PositionExpressionSettingsDataContainerExpression { Positions = positions, Value = value };
        }

        private static Transform Protocol(ClassName className, object item, params string[] inputs)
        {
            // The transform as a protocol holds it: the raw matrices in, on the samples only.
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" FlagCascade=\"true\" />");
            settings.Item = item;
            return new Transform
            {
                ClassName = className,
                Matrices = new TransformMatrices
                {
                    Input = inputs.Select(id => new InputMatrix { Id = id }).ToArray(),
                    Output = new[] { new OutputMatrix { Id = "Out" } },
                },
                Settings = settings,
            };
        }

        /// <summary> The run's data: one plate holding the input matrices, the matrices' ids, an evaluator and the log. </summary>
        private sealed class Run : ITransformContext, IAnalysisContext, IProcessorData, IMatrixCollection
        {
            private readonly List<Facade> facades = new List<Facade>();
            private readonly SupportedMeasurements measurements;

            public Run(params IMatrix<double>[] inputs)
            {
                var ids = new[] { "A", "B" }.Take(inputs.Length).ToArray();
                LayoutDetails = (LayoutDetails.Layout)ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout).ToLayoutDetailsBase();
                Containers = new Containers<double>(new Container<double>(inputs), ids);
                var types = inputs.Select(m => m is Matrix3D<double> ? MatrixType.Scan : MatrixType.Endpoint).ToArray();
                facades.AddRange(ids.Select((id, i) => new Facade(i, id, types[i])));
                facades.Add(new Facade(ids.Length, "Out", MatrixType.Endpoint));
                measurements = new SupportedMeasurements(ids.Select((id, i) => new NormeRex.Data.Xml.Matrix { Id = id, Type = types[i] }).ToArray(), 3, 2);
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
            IContextualEvaluator IAnalysisContext.GetEvaluator() => new Evaluator(new Dictionary<string, double>());

            IAnalysisDependencies ITransformContext.AnalysisDependencies => null;
            ITransformCurveFitFactory ITransformContext.TransformCurveFitFactory => null;
            IReportConverter ITransformContext.ReportConverter => null;
            ITransformReportItemGeneratorFactory ITransformContext.TransformReportItemGeneratorFactory => null;
            IGeneratorContext ITransformContext.GeneratorContext => null;
            void IAnalysisContext.RegisterCustomFunctions(IEnumerable<CustomFunctionDefinition> functions) => throw new NotSupportedException();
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

        /// <summary> The analysis's expression evaluator as far as these transforms use it: the variables given, evaluated by NCalc. </summary>
        private sealed class Evaluator : IContextualEvaluator
        {
            private readonly Dictionary<string, double> variables;

            public Evaluator(Dictionary<string, double> variables)
            {
                this.variables = variables;
            }

            public IContextualEvaluator ForContainer(int zContainerIndex) => this;
            public IContextualEvaluator ForAllContainers() => this;
            public IContextualEvaluator ForMatrix(int zMatrixIndex, MatrixFieldType fieldType = MatrixFieldType.NotDefined) => this;
            public IContextualEvaluator ForPosition(int zPositionIndex) => this;
            public IContextualEvaluator WithVar(string name, double value, bool isFlagged = false) =>
                new Evaluator(new Dictionary<string, double>(variables) { [name] = value });
            public IContextualEvaluator WithVar(string name, Variable variable) => WithVar(name, variable.Value);
            public IContextualEvaluator WithVars(IEnumerable<KeyValuePair<string, double>> vars) =>
                vars.Aggregate((IContextualEvaluator)this, (e, v) => e.WithVar(v.Key, v.Value));
            public IContextualEvaluator WithVars(IEnumerable<KeyValuePair<string, Variable>> vars) =>
                vars.Aggregate((IContextualEvaluator)this, (e, v) => e.WithVar(v.Key, v.Value));

            public string TryEvaluateInCurrentCulture(string expression, out double result)
            {
                result = double.NaN;
                try
                {
                    var e = new NCalc.Expression(expression);
                    foreach (var v in variables)
                    {
                        e.Parameters[v.Key] = v.Value;
                    }
                    result = Convert.ToDouble(e.Evaluate(), CultureInfo.InvariantCulture);
                    return null;
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }

            public string Evaluate(string expression, out double result) => TryEvaluateInCurrentCulture(expression, out result);
            public int ZContainerIndex => 0;
            public int UContainerIndex => 1;
            public int ZMatrixIndex => 0;
            public int UMatrixIndex => 1;
            public bool IsFieldNumeric => false;
            public int ZPositionIndex => -1;
            public int UPositionIndex => 0;
            public IReadOnlyCollection<EvaluatorVariable> Variables => throw new NotSupportedException();
            public LayoutDetails.Layout Layout => null;
            public Containers<double> Pmc => null;
            public FieldContainers FieldContainers => null;
            public SupportedMeasurements SupportedMeasurements => null;
            public bool TryEvalSampleGroup(string expression, out double result) => throw new NotSupportedException();
            public string Evaluate(IExpandedExpression expandedExpression, out double result) => throw new NotSupportedException();
            public bool TryEvaluateAsString(string expression, out string result) => throw new NotSupportedException();
            public IExpandedExpression ExpandExpression(string expression) => throw new NotSupportedException();
            public string ExpandLayoutExpressions(string expression) => expression;
        }

        private sealed class Facade : IMatrixFacade
        {
            public Facade(int zIndex, string id, MatrixType type)
            {
                ZIndex = zIndex;
                Id = id;
                Type = type;
            }

            public int ZIndex { get; }
            public string Id { get; }
            public string Name => Id;
            public MatrixType Type { get; }
            public MatrixFieldType FieldType => default(MatrixFieldType);
            public bool IsRaw => Id != "Out";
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
