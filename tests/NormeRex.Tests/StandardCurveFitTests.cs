namespace NormeRex.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using NormeRex.Analysis.Fitting;
    using NormeRex.Analysis.Transforms;
    using NormeRex.Analysis.Transforms.GeneralCurveFitTransform;
    using NormeRex.Analysis.Transforms.StandardCurveFitTransform;
    using NormeRex.Data;
    using NormeRex.Data.Analysis;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.Expressions;
    using NormeRex.PlugIns.Fitting;
    using NormeRex.PlugIns.LayoutRendering;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Saam;
    using NormeRex.PlugIns.Scripting;
    using NormeRex.PlugIns.TransformDataCaching;
    using NormeRex.PlugIns.TransformReportItemGeneration;
    using Xunit;

    /// <summary>
    /// The Standard Curve Fit transform run as the engine runs it (catalogue entry, Init, Execute): the curve fitted by
    /// TransformCurveFitFactory on the standards at their concentrations, the unknowns read back from it, then its
    /// rules: the out-of-range label above the curve and the limits of quantitation (LLOQ/ULOQ) from the standards.
    /// </summary>
    public class StandardCurveFitTests
    {
        // A 4 x 2 plate: standards (type 2) in duplicate, group 1 at 1-2, group 2 at 3-4, group 3 at 5-6; samples (type 3)
        // group 1 at 7, group 2 at 8.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"4\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"2\" Name=\"Standard\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"8\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"2\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"1\" />" +
            "<LayoutPos Id=\"3\" TypeId=\"2\" Group=\"2\" /><LayoutPos Id=\"4\" TypeId=\"2\" Group=\"2\" />" +
            "<LayoutPos Id=\"5\" TypeId=\"2\" Group=\"3\" /><LayoutPos Id=\"6\" TypeId=\"2\" Group=\"3\" />" +
            "<LayoutPos Id=\"7\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"8\" TypeId=\"3\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        [Fact]
        public void FitsTheStandardsAndReadsTheConcentrationsOfTheSamplesFromTheCurve()
        {
            // Standards on y = 10x + 5 at 1, 2 and 4; samples read 35 and 55.
            var run = new Run(Settings(), 15, 15, 25, 25, 45, 45, 35, 55);

            Execute(run);

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(3.0, output[6][0].Value, 6);
            Assert.Equal(5.0, output[7][0].Value, 6);
            Assert.False(output[6].IsFlagged);
            Assert.Contains(run.Logger.Lines, l => l.StartsWith("Prepared calibration data: (1, 15),(1, 15),(2, 25)"));
            Assert.Contains(run.Logger.Lines, l => l.Contains("slope=10"));
        }

        [Fact]
        public void ASampleAboveTheCurveIsFlaggedWithTheOutOfRangeLabel()
        {
            var settings = Settings();
            // Above the highest standard response (maxy, the default limit of a linear fit).
            settings.OutOfRange = new CurveFitOutOfRange { Above = new CurveFitOutOfRangeLabel { Result = "> ULOQ" } };
            var run = new Run(settings, 15, 15, 25, 25, 45, 45, 35, 105);

            Execute(run);

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(3.0, output[6][0].Value, 6);
            Assert.True(output[7].IsFlagged);
            Assert.Equal("> ULOQ", run.CustomFlagLabels.Get(0, "Conc", run.LayoutDetails.GetPositionId(7)));
            Assert.Contains(run.Logger.Lines, l => l.Contains("Above range limit maxy = 45"));
        }

        [Fact]
        public void ACustomFlagRuleOnTheResultFlagsTheSampleWithItsLabel()
        {
            var settings = Settings();
            settings.Flags = new CurveFitFlags
            {
                Flag = new[] { new CurveFitFlagsFlag { Type = CurveFitFlagsFlagType.Output, Condition = "x > 4", Label = "over 4" } },
            };
            var run = new Run(settings, 15, 15, 25, 25, 45, 45, 35, 55);

            Execute(run);

            // The sample reading 5 keeps its concentration, flagged under the rule's label; the one reading 3 passes.
            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(5.0, output[7][0].Value, 6);
            Assert.True(output[7].IsFlagged);
            Assert.False(output[6].IsFlagged);
            Assert.Equal("over 4", run.CustomFlagLabels.Get(0, "Conc", run.LayoutDetails.GetPositionId(7)));
        }

        [Fact]
        public void TheLimitsOfQuantitationAreTheStandardsWithinAccuracyAndPrecision()
        {
            // The top standard's duplicates (35, 55) read back 3 and 5: a %CV of about 35, over the 20 allowed.
            var run = new Run(Settings(), 15, 15, 25, 25, 35, 55, 35, 55);

            Execute(run);

            var variables = run.TransformOutputs.AnalysisVariables;
            Assert.Equal(1.0, variables.Single(v => v.Name == "LLOQ").Value, 6);
            Assert.Equal(2.0, variables.Single(v => v.Name == "ULOQ").Value, 6);
        }

        [Fact]
        public void ACustomFitReadingAnOutputVariableLeavesTheConfiguredExpressionForTheNextFit()
        {
            // y = [a]*x + the output variable TOV1.Offset (5): the standards 15, 25 and 45 at 1, 2 and 4 give a = 10.
            var settings = Settings();
            settings.FitMethod = FitMethod.Custom;
            settings.Method = new Method { Expression = "[a]*x+TOV1.Offset" };
            var run = new Run(settings, 15, 15, 25, 25, 45, 45, 35, 55);
            run.TransformOutputs.AddVariable(AnalysisVariable.Create("TOV1.Offset", 5, 1, 1, 1, false));

            Execute(run);

            // The next plate's fit substitutes its own value of the variable into the expression as configured.
            Assert.Equal("[a]*x+TOV1.Offset", settings.Method.Expression);
            Assert.Null(settings.Method.Estimate);
        }

        [Fact]
        public void AMultiplexAnalyteTakesItsOwnConcentrationsAndFitMethod()
        {
            // The transform's own fit a quadratic one without concentrations; the analyte (container 1) a linear one on 1, 2 and 4.
            var settings = Settings();
            settings.Concentrations = null;
            settings.FitMethod = FitMethod.QuadraticRegression;
            settings.Item = new MultiplexSettings
            {
                Container = new[] { new MultiplexSettingsContainer { Concentrations = "1,2,4", FitMethod = FitMethod.LinearRegression, FitMethodSpecified = true } },
            };
            var run = new Run(settings, 15, 15, 25, 25, 45, 45, 35, 55);

            Execute(run);

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(3.0, output[6][0].Value, 6);
            Assert.Contains(run.Logger.Lines, l => l.StartsWith("Linear regression results: slope=10"));
        }

        [Fact]
        public void ConcentrationsNotMatchingTheStandardGroupsAreRefused()
        {
            var settings = Settings();
            settings.Concentrations = "1,2";
            var run = new Run(settings, 15, 15, 25, 25, 45, 45, 35, 55);

            var error = Assert.Throws<InvalidTransformConfigurationException>(() => Execute(run));

            Assert.Contains("(2) does not match the number of calibrator groups (3)", error.Message);
            Assert.Single(run.Containers[0]);
        }

        [Fact]
        public void AGeneralCurveFitReadsTheSamplesFromTheCurveThroughItsCalibrators()
        {
            // The calibrators given as expressions, on y = 10x + 5; the plate's standards are not read.
            var run = new Run(General(), 0, 0, 0, 0, 0, 0, 35, 55);

            ExecuteGeneral(run);

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(3.0, output[6][0].Value, 6);
            Assert.Equal(5.0, output[7][0].Value, 6);
            Assert.Contains(run.Logger.Lines, l => l.Contains("X expression '2*2' evaluated value '4.00000', Y expression '45' evaluated value '45.0000'"));
        }

        [Fact]
        public void AGeneralCurveFitPredictingFromConcentrationsReadsTheResponses()
        {
            var settings = General();
            settings.PredictInput = GeneralCurveFitSettingsPredictInput.Concentration;
            settings.PredictInputSpecified = true;
            var run = new Run(settings, 0, 0, 0, 0, 0, 0, 3, 5);

            ExecuteGeneral(run);

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(35.0, output[6][0].Value, 6);
            Assert.Equal(55.0, output[7][0].Value, 6);
        }

        [Fact]
        public void DoseResponseCurvesGiveEachSampleGroupTheDoseAtTheResponse()
        {
            // Group 1 on y = 10x + 5, group 2 on y = 20x, at the doses 1, 2 and 4.
            var run = new Run(Doses(), DoseLayout, 15, 25, 45, 0, 20, 40, 80, 0);

            ExecuteDoses(run);

            // The dose at the response 35: 3 for group 1, 1.75 for group 2, on each position of the group.
            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(3.0, output[0][0].Value, 6);
            Assert.Equal(3.0, output[2][0].Value, 6);
            Assert.Equal(1.75, output[4][0].Value, 6);
            Assert.Equal(1.75, output[6][0].Value, 6);
            Assert.Contains(run.Logger.Lines, l => l.StartsWith("The dose at response") && l.EndsWith(": 3"));
        }

        [Fact]
        public void DoseResponseCurvesGivingTheDosesWriteEachPositionsOwnDose()
        {
            var settings = Doses();
            settings.MatrixOutput = DoseResponseCurvesMatrixOutput.Doses;
            var run = new Run(settings, DoseLayout, 15, 25, 45, 0, 20, 40, 80, 0);

            ExecuteDoses(run);

            var output = Assert.IsType<Matrix1D<double>>(run.Containers[0][1]);
            Assert.Equal(new[] { 1.0, 2.0, 4.0 }, new[] { output[0][0].Value, output[1][0].Value, output[2][0].Value });
            Assert.Equal(new[] { 1.0, 2.0, 4.0 }, new[] { output[4][0].Value, output[5][0].Value, output[6][0].Value });
        }

        // A 4 x 2 plate: sample groups (type 3) at 1-3 and 5-7, one position a dose; 4 and 8 unused.
        private const string DoseLayout =
            "<UserLayoutType><LayoutDimensions Width=\"4\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"1\" />" +
            "<LayoutPos Id=\"5\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"7\" TypeId=\"3\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        private static void ExecuteDoses(Run run)
        {
            var transform = new DoseResponseCurves(run.Transform, run);
            transform.Init(0, 0, new AnalysisSessionData());
            transform.Execute();
        }

        private static DoseResponseCurvesSettings Doses()
        {
            // A linear fit a sample group (type 3) on the doses listed for each group, the dose read at the response 35.
            return new DoseResponseCurvesSettings
            {
                Type = "3",
                Doses = "1,2,4",
                ResponseForDoseCalculation = "35",
                FitMethod = FitMethod.LinearRegression,
            };
        }

        private static void ExecuteGeneral(Run run)
        {
            var transform = new GeneralCurveFit(run.Transform, run);
            transform.Init(0, 0, new AnalysisSessionData());
            transform.Execute();
        }

        private static GeneralCurveFitSettings General()
        {
            return new GeneralCurveFitSettings
            {
                FitMethod = FitMethod.LinearRegression,
                CalculateFrom = CurveFitCalculateFrom.Replicates,
                Calibrators = new[]
                {
                    new GeneralCurveFitCalibratorsData { X = "1", Y = "15" },
                    new GeneralCurveFitCalibratorsData { X = "2", Y = "25" },
                    new GeneralCurveFitCalibratorsData { X = "2*2", Y = "45" },
                },
            };
        }

        private static void Execute(Run run)
        {
            var transform = new StandardCurveFit(run.Transform, run);
            transform.Init(0, 0, new AnalysisSessionData());
            transform.Execute();
        }

        private static StandardCurveFitSettings Settings()
        {
            // A linear fit on every replicate of the standards (type 2), each replicate read from the curve.
            return new StandardCurveFitSettings
            {
                StandardType = 2,
                Concentrations = "1,2,4",
                FitMethod = FitMethod.LinearRegression,
                FitToStandard = MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points,
                CalculateFrom = CurveFitCalculateFrom.Replicates,
            };
        }

        /// <summary> The run's data: one plate holding the raw matrix, the protocol's one transform, an evaluator and the log. </summary>
        private sealed class Run : ITransformContext, IAnalysisContext, IProcessorData, IMatrixCollection, IAnalysisDependencies, IAnalysisSaamService
        {
            private readonly List<Facade> facades = new List<Facade> { new Facade(0, "Raw"), new Facade(1, "Conc") };

            public Run(object fitSettings, params double[] raw)
                : this(fitSettings, PlateLayout, raw)
            {
            }

            public Run(object fitSettings, string layout, params double[] raw)
            {
                LayoutDetails = (LayoutDetails.Layout)ModelSerializer.DeserializeString<UserLayoutType>(layout).ToLayoutDetailsBase();
                Containers = new Containers<double>(new Container<double>(new[] { new Matrix1D<double>(raw.Select(v => new Position1D<double>(v))) }), new[] { "Raw" });
                // The transform as a protocol holds it: the raw matrix in, the samples (type 3) calculated.
                var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" />");
                settings.Item = fitSettings;
                Transform = new Transform
                {
                    ClassName = fitSettings is GeneralCurveFitSettings ? ClassName.GeneralCurveFit
                        : fitSettings is DoseResponseCurvesSettings ? ClassName.DoseResponseCurves : ClassName.StandardCurveFit,
                    Matrices = new TransformMatrices
                    {
                        Input = new[] { new InputMatrix { Id = "Raw" } },
                        Output = new[] { new OutputMatrix { Id = "Conc" } },
                    },
                    Settings = settings,
                };
                Analysis = new MatrixTransformAnalysis { Transforms = new MatrixTransformAnalysisTransforms { Transform = new[] { Transform } } };
                TransformCurveFitFactory = new TransformCurveFitFactory(this, this);
            }

            public Transform Transform { get; }
            public MatrixTransformAnalysis Analysis { get; }
            public Logger Logger { get; } = new Logger();
            public LayoutDetails.Layout LayoutDetails { get; }
            public Containers<double> Containers { get; }
            public AnalysisOutputs TransformOutputs { get; } = new AnalysisOutputs();
            public CustomFlagLabels CustomFlagLabels { get; } = new CustomFlagLabels("F");
            public ITransformCurveFitFactory TransformCurveFitFactory { get; }
            public IMatrix<double> GetMatrix(IMatrixFacade matrix, int zContainerIndex) => Containers[zContainerIndex][matrix.ZIndex];
            public IMatrixFacade this[string matrixId] => facades.Single(f => f.Id == matrixId);

            ICalculationLogger ITransformContext.Logger => Logger;
            IAnalysisContext ITransformContext.AnalysisContext => this;
            IProcessorData IAnalysisContext.ProcessorData => this;
            IMatrixCollection IProcessorData.MatricesInfo => this;
            List<DataPointReference> IProcessorData.FlaggedDataPoints => null;
            List<string> IProcessorData.UnknownSampleNames => new List<string>();
            MatrixTransformAnalysis IProcessorData.MatrixTransformAnalysis => Analysis;
            IContextualEvaluator IAnalysisContext.GetEvaluator() => new Evaluator(new Dictionary<string, double>());
            IAnalysisDependencies ITransformContext.AnalysisDependencies => this;
            IAnalysisSaamService IAnalysisDependencies.SaamService => this;

            IReportConverter ITransformContext.ReportConverter => null;
            ITransformReportItemGeneratorFactory ITransformContext.TransformReportItemGeneratorFactory => null;
            IGeneratorContext ITransformContext.GeneratorContext => null;
            void IAnalysisContext.RegisterCustomFunctions(IEnumerable<CustomFunctionDefinition> functions) => throw new NotSupportedException();
            void IAnalysisContext.AdjustCulture() { }
            void IDisposable.Dispose() { }
            IReportScript IAnalysisDependencies.ReportScript => null;
            ICalculationStartedScript IAnalysisDependencies.CalculationStartedScript => null;
            ICurveLibrary IAnalysisDependencies.CurveLibrary => null;
            ICalculationLogService IAnalysisDependencies.CalculationLogService => null;
            ILayoutRenderer IAnalysisDependencies.LayoutRenderer => null;
            ILog IAnalysisDependencies.Log => null;
            event Action<NormeRex.PlugIns.Saam.PluginSaamMessageInfo> IAnalysisSaamService.PluginSaamMessageRequested { add { } remove { } }
            void IAnalysisSaamService.ShowSaam(NormeRex.PlugIns.Saam.PluginSaamMessageInfo msgInfo) { }
            assay IProcessorData.Assay => null;
            AssayRunDetails IProcessorData.AssayRunDetails => null;
            SupportedMeasurements IProcessorData.Measurements { get; } = new SupportedMeasurements(new[] { new Matrix { Id = "Raw", Type = MatrixType.Endpoint } }, 4, 2);
            FieldContainers IProcessorData.FieldData => null;
            Dictionary<string, string> IProcessorData.Extensions => null;
            AssayRunDetailsAssayUserDataAnalysisOptions IProcessorData.AnalysisOptions => null;
            MetaDataData[] IProcessorData.MetaData => null;
            MetaDataData[] IProcessorData.CertificationMetaData => null;
            AssayRunDetailsAssayUserDataContainer[] IProcessorData.ContainerIDsNames => null;
            string IProcessorData.ReportNotes => null;
            Dictionary<string, double> IProcessorData.ScalarProperties { get; } = new Dictionary<string, double>();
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

        /// <summary> The analysis's expression evaluator as far as the curve fit uses it: the variables given, evaluated by NCalc. </summary>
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
            public bool IsRaw => ZIndex == 0;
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
