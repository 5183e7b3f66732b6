/*
 * Shared base for sample-table operations that holds the generator context, session data, report,
 * logger and column list. It turns a one-based column number from the report settings into a
 * position among the columns that have content. First it checks that the chosen column is
 * included; if it is not, it throws an exception whose message names the operation and, for
 * transform or matrix columns, the transform that produced the data. Subclasses supply
 * OperationName for these messages, and the engines in this code call GetColumnToProcessIndex from
 * their constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Analysis;
using NormeRex.Data.Report;
using NormeRex.Data.ReportConverter;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.Analysis.Core {
    internal abstract class SampleDataProcessingBase {
        protected abstract string OperationName { get; }

        protected IGeneratorContext Context { get; }
        protected AnalysisSessionData AnalysisSessionData { get; }
        protected SampleTableBase Report { get; }
        protected ICalculationLoggerBase Logger { get; }
        protected IReadOnlyList<SampleTableColumnBase> Columns { get; }

        protected SampleDataProcessingBase(IGeneratorContext context, AnalysisSessionData analysisSessionData, SampleTableBase report, ICalculationLoggerBase logger, IReadOnlyList<SampleTableColumnBase> columns) {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            AnalysisSessionData = analysisSessionData ?? throw new ArgumentNullException(nameof(analysisSessionData));
            Report = report ?? throw new ArgumentNullException(nameof(report));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            Columns = columns ?? throw new ArgumentNullException(nameof(columns));
        }

        /// <summary>
        /// uProcessColumnIndex is one-based, so 3 selects Columns[2]; only values past the end are
        /// checked here, and they throw through ConvertersHelper.
        /// </summary>
        protected int GetColumnToProcessIndex(int uProcessColumnIndex) {
            var index = uProcessColumnIndex - 1;
            if (index >= Columns.Count) {
                ConvertersHelper.ThrowSampleTableOperationColumnIndexOutOfRangeException(Report.Id, OperationName);
            }

            var column = Columns[index];
            ValidateColumnToProcess(column);
            // The result skips columns without content: with Columns [A (content), B (none), C
            // (content)] and number 3, C passes validation and GetAdjustedIndex returns 1.
            return GetAdjustedIndex(column);
        }

        /// <summary>
        /// Returns for columns with content; otherwise every branch throws, and the column kind
        /// picks the exception type and message.
        /// </summary>
        private void ValidateColumnToProcess(SampleTableColumnBase column) {
            if (column.HasContent) {
                return;
            }

            switch (column) {
                case TransformContentColumn tcc:
                    ThrowInvalidTransformConfigurationException(tcc);
                    break;
                case MatrixColumn mc:
                    ThrowInvalidTransformConfigurationException(mc);
                    break;
                default:
                    ThrowInvalidReportContentConfigurationException(column.Name);
                    break;
            }
        }

        private void ThrowInvalidTransformConfigurationException(TransformContentColumn tcc) {
            // UTransformNumber is one-based, hence the minus one when indexing the configured
            // transforms below.
            var rc = AnalysisSessionData.ReportContent?.FirstOrDefault(c => c.ID == tcc.TransformContentId);
            if (rc == null) {
                // This call throws, so rc.ID below is not reached with a null rc.
                ThrowInvalidReportContentConfigurationException(tcc.Name);
            }

            ThrowInvalidTransformConfigurationException(rc.ID, Context.GetConfig().Transforms.Transform[rc.UTransformNumber - 1]);
        }

        private void ThrowInvalidTransformConfigurationException(MatrixColumn mc) {
            // Finds the transform whose first output matrix is this column's matrix; copy
            // matrices, and matrices that no transform outputs, get the generic report-content
            // message instead.
            var transform = Context.GetConfig()?.Transforms?.Transform?.FirstOrDefault(x => x.Matrices.Output[0].Id.Equals(mc.MatrixId));
            if (Context.GetMatrices()[mc.MatrixId].Type == MatrixType.Copy || transform == null) {
                ThrowInvalidReportContentConfigurationException(mc.Name ?? mc.MatrixId);
            }

            ThrowInvalidTransformConfigurationException(mc.MatrixId, transform);
        }

        private void ThrowInvalidReportContentConfigurationException(string name) {
            throw new InvalidReportContentConfigurationException($"The Sample Data Processing {OperationName} operation cannot be performed because the {name} has been excluded from the analysis.") {
                ReportElementName = "Sample Table",
                ReportElementId = Report.Id
            };
        }

        private void ThrowInvalidTransformConfigurationException(string exceptionMatrixName, Transform transform) {
            // The transform's position in the configuration is reported one-based, both in the
            // message text and in the exception argument.
            var transformIndex = Array.IndexOf(Context.GetConfig().Transforms.Transform, transform);
            var name = transform.ClassName.ToString();
            throw new InvalidTransformConfigurationException($"The Sample Data Processing {OperationName} operation cannot be performed because the {exceptionMatrixName}" +
                                                             $" matrix (as output by {transformIndex + 1}. {name})" +
                                                             $" has been excluded from the analysis. Please review Sample Data Processing settings for Sample Table {Report.Id} and try again.",
                                                             name, transformIndex + 1);
        }

        /// <summary>
        /// Returns -1 for a column without content, because only content columns are in the list
        /// searched.
        /// </summary>
        private int GetAdjustedIndex(SampleTableColumnBase columns) {
            return Columns.Where(x => x.HasContent).ToList().IndexOf(columns);
        }

        /// <summary>
        /// Flattens multi-line header names for log text by replacing the platform newline and bare
        /// line feeds with spaces; on a platform whose newline is \r\n, "Mass\r\n(g)" becomes "Mass
        /// (g)".
        /// </summary>
        protected string GetColumnName(SampleTableData.Header column) {
            return column.HeaderName.Replace(Environment.NewLine, " ").Replace("\n", " ");
        }
    }
}
