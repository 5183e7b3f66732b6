using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NormeRex.Analysis.Context;
using NormeRex.Analysis.Core;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripting;
using Xunit;

namespace NormeRex.Tests
{
    // The QC report's placeholders (ReportPlaceholdersReplacer, which the QC reporter runs
    // on the latest results version) filled from the saved evaluation results, on the processor data and analysis
    // context, the conditions checked by ConditionValidator.
    public class ReportPlaceholdersTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "qcph-" + Guid.NewGuid().ToString("N"));

        public ReportPlaceholdersTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        // A 3 x 2 plate: sample 1 at 1 and 2, sample 2 at 3 and 4, 5 and 6 unused.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"4\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" />" +
            "<LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        // The evaluation table's QC cell gets its evaluated value and label; an advice paragraph whose condition passes gets
        // the condition's message, one that fails leaves the report, one that cannot be evaluated is marked in red. A row
        // whose cell holds no text is passed over.
        [Fact]
        public void PlaceholdersAreReplacedByEvaluationsAndCheckedConditions()
        {
            var qcCell = new TableCell { Text = new[] { "{QC1}" } };
            var passing = new ReportText { Id = "A1_1", Text = new[] { "Z1" } };
            var failing = new ReportText { Id = "A1_2", Text = new[] { "Z2" } };
            var invalid = new ReportText { Id = "A1_3", Text = new[] { "Z3" } };
            var report = new Report
            {
                Items = new BaseReportElement[]
                {
                    new GroupTable
                    {
                        Id = "E1",
                        Header = new TableHeader { Col = new[] { new TableHeaderCell { Value = "QC" }, new TableHeaderCell { Value = "Result" } } },
                        Row = new[] { new TableRow { Col = new[] { new TableCell { Text = new[] { "Dilution" } }, qcCell } }, new TableRow { Col = new[] { new TableCell() } } },
                    },
                    passing, failing, invalid,
                },
            };

            using (var replacer = Replacer(
                Placeholder("E1", EvaluationResultsExpressionExpressionType.QualityControl, "QC1", 0),
                Placeholder("A1", EvaluationResultsExpressionExpressionType.ZTable, "Z1", 0),
                Placeholder("A1", EvaluationResultsExpressionExpressionType.ZTable, "Z2", 1),
                Placeholder("A1", EvaluationResultsExpressionExpressionType.ZTable, "Z3", 2)))
            {
                replacer.ReplacePlaceholders(report);
            }

            // Dilution (2) * 3 = 6, above 5: labelled "High".
            Assert.Equal("High", qcCell.Text[0]);
            Assert.Equal("Dilution checked", passing.Text[0]);
            Assert.DoesNotContain(failing, report.Items);
            Assert.StartsWith("{A1 - Broken is invalid: ", invalid.Text[0]);
            Assert.Equal(("Red", ReportTextStyle.Error), (invalid.Colour, invalid.Style));
        }

        // The validator on the replicates of each sample (their average as x) and on each sample position (its reading as
        // x): a sample failing is named in the row's failed samples and fails the row.
        [Fact]
        public void ReplicateAndPerSampleConditionsNameTheFailedSamples()
        {
            var data = new ProcessorDataFactory().Create(Assay(), Run(), Plate(10, 20, 30, 50, 0, 0), null);
            var context = new AnalysisContextFactory().Build(data);
            var validator = new ConditionValidator(context.GetEvaluator());

            // Sample 1 (A1, A2) averages 15, sample 2 (A3, B1) 40; B1 reads 50.
            var replicates = validator.CheckCondition(Condition(ValidationType.ReplicateValidation, "x > 20"), "V1", 0, 0);
            Assert.Equal("Fail", replicates.Result);
            Assert.Equal(new[] { "Sample1" }, replicates.FailedSamples.Select(r => r.Value));
            Assert.Equal("Pass", validator.CheckCondition(Condition(ValidationType.ReplicateValidation, "x > 10"), "V1", 0, 0).Result);

            var positions = validator.CheckCondition(Condition(ValidationType.PerSampleValidation, "x < 40"), "V1", 0, 0);
            Assert.Equal("Fail", positions.Result);
            Assert.Equal(new[] { "B1" }, positions.FailedSamples.Select(r => r.Value));
            ((IDisposable)context).Dispose();
        }

        // A validation table showing its description and result only: the failed samples of its placeholder's row go in
        // the column after those, under one "Failed Samples" header.
        [Fact]
        public void AValidationTablesFailedSamplesFollowTheColumnsItShows()
        {
            var result = new TableCell { Text = new[] { "V1P" } };
            var table = new GroupTable
            {
                Id = "V1",
                Header = new TableHeader { Col = new[] { new TableHeaderCell { Value = "Description" }, new TableHeaderCell { Value = "Results" } } },
                Row = new[] { new TableRow { Col = new[] { new TableCell { Text = new[] { "Check" } }, result } } },
            };
            var placeholder = Placeholder("V1", EvaluationResultsExpressionExpressionType.ZTable, "V1P", 0);
            placeholder.UMatrixIndex = 1;
            placeholder.UMatrixIndexSpecified = true;

            using (var replacer = Replacer(placeholder))
            {
                replacer.ReplacePlaceholders(new Report { Items = new BaseReportElement[] { table } });
            }

            Assert.Equal("Fail", result.Text[0]);
            Assert.Equal(new[] { "Description", "Results", "Failed Samples" }, table.Header.Col.Select(c => c.Value));
            Assert.Equal("Sample1", table.Row[0].Col[2].Rep.Single().Text[0]);
        }

        private static ValidationTableCondition Condition(ValidationType type, string expression)
        {
            return new ValidationTableCondition { Type = type, Expression = expression, Types = "3", Description = "Check" };
        }

        private static EvaluationResultsExpression Placeholder(string tableId, EvaluationResultsExpressionExpressionType type, string placeholder, int index)
        {
            return new EvaluationResultsExpression { TableId = tableId, ExpressionType = type, Placeholder = placeholder, ZExpressionIndex = index, UContainerIndex = 1 };
        }

        /// <summary>
        /// The replacer on a results version saved here: the evaluation results of the run (the protocol, its readings,
        /// the placeholders) and its run details.
        /// </summary>
        private ReportPlaceholdersReplacer Replacer(params EvaluationResultsExpression[] placeholders)
        {
            var data = new ProcessorDataFactory().Create(Assay(), Run(), Plate(10, 20, 30, 40, 0, 0), null);
            var results = EvaluationResultsHelper.GetEvaluationResults(data, new AnalysisOutputs());
            results.UncalculatedExpressions = placeholders;
            var resultsPath = Path.Combine(_root, "EvaluationResults.xml");
            var runPath = Path.Combine(_root, "AssayRunDetails.xml");
            Assert.True(ModelSerializer.SerializeToFile(results, resultsPath));
            Assert.True(ModelSerializer.SerializeToFile(Run(), runPath));

            var version = (IAssayPackageResultsVersion)new FakeProxy(typeof(IAssayPackageResultsVersion), resultsPath, runPath).GetTransparentProxy();
            return new ReportPlaceholdersReplacer(new ProcessorDataFactory(), new AnalysisContextFactory(),
                (ICalculationStartedScript)new FakeProxy(typeof(ICalculationStartedScript)).GetTransparentProxy(),
                (IAnalysisSaamService)new FakeProxy(typeof(IAnalysisSaamService)).GetTransparentProxy(),
                version, new NormeRex.Data.MatrixTransform.VectorVariable[0]);
        }

        /// <summary>
        /// The protocol: one endpoint measurement, a Dilution parameter of 2, an evaluation table, a validation table shown without its expressions and an advice table.
        /// </summary>
        private static assay Assay()
        {
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Absorbance", Type = MatrixType.Endpoint } },
                sections = new[]
                {
                    new assaySection { id = assaySectionID.Parameter, ParamEntry = new[] { new assaySectionParamEntry { id = "Dilution", Data = 2, DataSpecified = true } } },
                },
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms { Transform = new Transform[0] },
                Matrices = new MatrixSettings[0],
                EvaluationTables = new[]
                {
                    new EvaluationTable
                    {
                        Id = "E1",
                        Evaluation = new[]
                        {
                            new EvaluationTableEvaluation { Expression = "Dilution * 3", ReportLabels = new[] { new Rule { Condition = "x > 5", Label = "High" } } },
                        },
                    },
                },
                ValidationTables = new[] { new ValidationTable { Id = "V1", Condition = new[] { Condition(ValidationType.ReplicateValidation, "x > 20") } } },
                Report = new MatrixTransformAnalysisReport
                {
                    Items = new ReportItemBase[]
                    {
                        new ValidationsTableReport
                        {
                            Id = "V1", IncludeFailureDetails = true, IncludeExpressionSpecified = true,
                            ResultsColumn = TableResultsColumn.Right, ResultsColumnSpecified = true,
                        },
                    },
                },
                AdviceTables = new[]
                {
                    new AdviceTable
                    {
                        Id = "A1",
                        Condition = new[]
                        {
                            new AdviceTableCondition { Type = ValidationType.MatrixValidation, Expression = "Dilution > 1", Message = "Dilution checked" },
                            new AdviceTableCondition { Type = ValidationType.MatrixValidation, Expression = "Dilution > 5", Message = "Dilution high" },
                            new AdviceTableCondition { Type = ValidationType.MatrixValidation, Expression = "Dilution >", Description = "Broken" },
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
                    },
                },
            };
        }

        private static Containers<double> Plate(params double[] values)
        {
            return new Containers<double>(new Container<double>(new IMatrix<double>[] { new Matrix1D<double>(values.Select(v => new Position1D<double>(v))) }));
        }

        /// <summary> The results version (its two file paths), the start-up script (none) and the notices: every other member answers its default. </summary>
        private class FakeProxy : RealProxy
        {
            private readonly string _resultsPath;
            private readonly string _runPath;

            public FakeProxy(Type type, string resultsPath = null, string runPath = null) : base(type)
            {
                _resultsPath = resultsPath;
                _runPath = runPath;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                object result = method.Name == "get_EvaluationResultFilePath" ? _resultsPath
                    : method.Name == "get_AssayRunDetailsFilePath" ? _runPath
                    : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }
    }
}
