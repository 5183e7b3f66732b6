namespace NormeRex.Tests
{
    using System;
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.CalculationLogging;
    using NormeRex.PlugIns.Expressions;
    using Xunit;

    public class PlugInContractsTests
    {
        private static MatrixSettings Matrix(string id, string name, RawMatrixType type, bool inSampleTables = true) =>
            new MatrixSettings
            {
                Id = id, Name = name, Type = type,
                ReportContents = new MatrixReportContents { IncludeInSampleTables = inSampleTables, IncludeInSampleTablesSpecified = !inSampleTables },
            };

        private static TransformContentItem Column(string id, string name, MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition position) =>
            new TransformContentItem { Id = id, Name = name, Type = TransformContentItemType.SampleTableColumn, SampleTableColumnPosition = position };

        [Fact]
        public void SampleTableColumnsFollowTheTableSettingsAndPlaceTransformContentByPosition()
        {
            var protocol = new MatrixTransformAnalysis
            {
                Matrices = new[]
                {
                    Matrix("M1", "Raw", RawMatrixType.Endpoint),
                    Matrix("M2", "Ratio", RawMatrixType.Endpoint),
                    Matrix("M3", "Trace", RawMatrixType.Kinetics),
                    Matrix("M4", "Hidden", RawMatrixType.Endpoint, inSampleTables: false),
                },
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[]
                    {
                        new Transform
                        {
                            ClassName = ClassName.MatrixExpression,
                            Matrices = new TransformMatrices { Output = new[] { new OutputMatrix { Id = "M2" } } },
                            ReportContent = new TransformReportContent
                            {
                                Item = new[]
                                {
                                    Column("C1", "CV", MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition.AfterOutputMatrix),
                                    Column("C2", "Flag", MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition.LeftMost),
                                    new TransformContentItem { Id = "T1", Name = "Table", Type = TransformContentItemType.Table },
                                },
                            },
                        },
                    },
                },
                Report = new MatrixTransformAnalysisReport
                {
                    Items = new ReportItemBase[]
                    {
                        new MatrixTransformAnalysisReportSampleTable { Id = "ST1", IncludeSampleNumbers = true, IncludeSampleNumbersSpecified = true },
                        new MatrixTransformAnalysisReportSampleTable { Id = "ST2", Include = false },
                    },
                },
            };

            // As the MatrixTransform analysis processor asks for them: no field data, XY matrices included.
            var tables = new SampleTableColumnsExtractor(null, true).GetSampleTableColumns(protocol);

            var columns = Assert.Single(tables, table => table.Key == "ST1").Value.ToList();
            Assert.Equal(new[] { "Sample", "Positions", "Number", "Ratio", "Raw", "Ratio", "Ratio", "Trace" }, columns.Select(c => c.DisplayName));
            Assert.Equal(ClassName.MatrixExpression, columns[3].TransformClassName);
            Assert.Equal(ClassName.MatrixExpression, columns[6].TransformClassName);

            var withoutXY = new SampleTableColumnsExtractor(null, false).GetSampleTableColumns(protocol)["ST1"];
            Assert.DoesNotContain(withoutXY, c => c.DisplayName == "Trace");
        }

        [Fact]
        public void ComplexSignatureTakesRequiredThenOptionalParametersAndRefusesPositionsPastThem()
        {
            // One required string, then one optional number.
            var signature = new ComplexFunctionSignature("XPath", new[] { ParameterType.String }, new[] { ParameterType.Double });

            Assert.Equal((1, 2), (signature.MinParameters, signature.MaxParameters));
            Assert.Equal((ParameterType.String, false), (signature.GetParameter(0).Type, signature.GetParameter(0).IsOptional));
            Assert.Equal((ParameterType.Double, true), (signature.GetParameter(1).Type, signature.GetParameter(1).IsOptional));
            Assert.True(signature.HasArg(1));
            Assert.False(signature.HasArg(2));
            Assert.Throws<ArgumentException>(() => signature.GetParameter(2));
        }

        [Fact]
        public void CalculationLogIsFilteredByLevelAndFormattedAsAnIndentedTree()
        {
            var service = new CalculationLogService();
            var completed = 0;
            service.Completed += _ => completed++;

            CalculationLogs logs;
            using (var logger = service.Start())
            {
                logger.AddMeta("Protocol", "Assay 1");
                logger.Write("Transform 1", CalculationLogLevel.Detailed).Write("Division by zero", CalculationLogLevel.Error);
                logger.Write("Blank corrected", CalculationLogLevel.Summary);
                logger.Write("Intermediate values", CalculationLogLevel.Detailed);
                logs = logger.Export();
            }
            Assert.Equal(1, completed);

            // The Summary level keeps Summary and Error entries, and a parent of a kept entry.
            var summary = new CalculationLogsFilter().Filter(logs, CalculationLogLevel.Summary);
            Assert.Equal(new[] { "Transform 1", "Blank corrected" }, summary.Logs.Select(l => l.Text));
            Assert.Empty(new CalculationLogsFilter().Filter(logs, CalculationLogLevel.None).Logs);

            var lines = new CalculationLogsFormatter().Format(summary).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[] { "Type: ", "Protocol: Assay 1", "Transform 1", "    Division by zero", "Blank corrected" }, lines);
        }
    }
}
