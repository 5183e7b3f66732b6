/*
 * Provides the shared base for sample table generators, holding the generator context, analysis
 * session data, report, logger and report columns that subclasses read through protected
 * properties. ToColumnIndex turns a 1-based column number from a processing operation into a
 * position counted only among columns that have content. Before returning, it validates the chosen
 * column. A column without content always ends in an exception: a configuration exception if the
 * column cannot be traced to a transform, or a transform exception naming the step whose output
 * was excluded. Subclasses supply OperationName, which appears in every error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.ReportConverter;
using NormeRex.Data.Report.SampleTableData;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;
using Environment = System.Environment;

namespace Charting
{
    /// <summary/>
    internal abstract class SampleTableGeneratorBase
    {
        private readonly IGeneratorContext _context;
        private readonly AnalysisSessionData _analysisSessionData;
        private readonly SampleTableBase _report;
        private readonly ICalculationLoggerBase _logger;
        /// <summary>
        /// Holds every report column in report order, including those without content, while the
        /// indexes returned by ToColumnIndex count only columns with content.
        /// </summary>
        private readonly IReadOnlyList<SampleTableColumnBase> _columns;

        /// <summary/>
        protected SampleTableGeneratorBase(IGeneratorContext context, AnalysisSessionData analysisSessionData,
          SampleTableBase report, ICalculationLoggerBase logger, IReadOnlyList<SampleTableColumnBase> columns)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            _context = context;
            _analysisSessionData = analysisSessionData ?? throw new ArgumentNullException(nameof(analysisSessionData));
            _report = report ?? throw new ArgumentNullException(nameof(report));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _columns = columns ?? throw new ArgumentNullException(nameof(columns));
        }
        /// <summary/>
        protected IGeneratorContext Context => _context;
        /// <summary/>
        protected AnalysisSessionData AnalysisSessionData => _analysisSessionData;
        /// <summary/>
        protected SampleTableBase Report => _report;
        /// <summary/>
        protected ICalculationLoggerBase Logger => _logger;
        /// <summary/>
        protected IReadOnlyList<SampleTableColumnBase> Columns => _columns;
        /// <summary/>
        protected abstract string OperationName { get; }

        /// <summary/>
        protected int ToColumnIndex(int columnNumber)
        {
            // Column numbers are 1-based, so column number 3 selects Columns[2].
            var columnIndex = columnNumber - 1;
            if (columnIndex >= Columns.Count)
                // column does not exist in report; we do not expect this to happen, but protect against it anway
                ConvertersHelper.ThrowSampleTableOperationColumnIndexOutOfRangeException(Report.Id, OperationName);

            var column = Columns[columnIndex];
            ValidateColumn(column);
            // The returned index skips columns without content. For columns [A with content, B
            // without, C with], column number 3 selects C and returns 1.
            return GetIndexForColumn(column);
        }

        private void ValidateColumn(SampleTableColumnBase column)
        {
            // Only columns with content return normally; every other branch below ends in a throw.
            if (column.HasContent)
                return;
            var tcc = column as TransformContentColumn;
            if (tcc != null)
                ValidateColumn(tcc);
            else
            {
                var mc = column as MatrixColumn;
                if (mc != null)
                    ValidateColumn(mc);
                else
                    ThrowConfigurationException(column.Name);
            }
        }
        private void ValidateColumn(TransformContentColumn column)
        {
            var content = AnalysisSessionData.ReportContent?.FirstOrDefault(c => c.ID == column.TransformContentId);
            if (content == null)
                ThrowConfigurationException(column.Name);
            // UTransformNumber is 1-based, so a value of 2 reads Transform[1]. This line runs only
            // when content was found, because ThrowConfigurationException always throws.
            ValidateColumn(content.ID, Context.GetConfig().Transforms.Transform[content.UTransformNumber - 1]);
        }
        private void ValidateColumn(MatrixColumn column)
        {
            // Finds the transform whose first output matrix has the column's matrix id. The
            // null-conditional chain yields null when the config, its transforms or the array are
            // missing.
            var transform = Context.GetConfig()?.Transforms
              ?.Transform?.FirstOrDefault(t => t.Matrices.Output[0].Id.Equals(column.MatrixId));
            // A constant matrix has no producing transform, so it is reported through the
            // configuration exception. The message uses the column name, or the matrix id when the
            // name is null.
            if (Context.GetMatrices()[column.MatrixId].Type == MatrixType.Constant || transform == null)
                ThrowConfigurationException(column.Name ?? column.MatrixId);
            ValidateColumn(column.MatrixId, transform);
        }
        /// <summary>
        /// Always throws. The parameter carries a column name or a matrix id to place in the
        /// message.
        /// </summary>
        private void ThrowConfigurationException(string matrixId)
        {
            // the matrix might be either a transform output matrix or a constant;
            // report the issue using the appropriate exception and throw it
            throw new InvalidReportContentConfigurationException($"The Sample Data Processing {OperationName} operation cannot be performed because the {matrixId} has been excluded from the analysis.")
            {
                ReportElementName = "Sample Table",
                ReportElementId = Report.Id,
            };
        }
        private void ValidateColumn(string matrixId, Transform transform)
        {
            // The array position is 0-based and is shown to the user as a 1-based step number. For
            // example, position 0 is reported as "1. ClassName".
            var id = Array.IndexOf(Context.GetConfig().Transforms.Transform, transform);
            var packageTransformName = transform.ClassName.ToString();

            throw new InvalidTransformConfigurationException(
              $"The Sample Data Processing {OperationName} operation cannot be performed because the {matrixId} matrix (as output by {id + 1}. {packageTransformName}) has been excluded from the analysis. Please review Sample Data Processing settings for Sample Table {Report.Id} and try again.",
              packageTransformName, id + 1);
        }

        /// <summary>
        /// Counts only columns with content, so the result matches the indexes of the content that
        /// the generator works with. IndexOf returns -1 if the column is absent.
        /// </summary>
        private int GetIndexForColumn(SampleTableColumnBase column) =>
          Columns.Where(c => c.HasContent).ToList().IndexOf(column);

        /// <summary/>
        protected string NormalizeHeaderName(Header header) =>
          header.HeaderName.Replace(Environment.NewLine, " ").Replace("\n", " ");
    }
}
