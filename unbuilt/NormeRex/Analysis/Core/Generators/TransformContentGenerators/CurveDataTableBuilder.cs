/*
 * Assembles the sample table for a curve data table: EnumerateColumns picks columns from string
 * settings on the report content item, and SampleTableContentBuilder turns those columns and the
 * table's samples into headers and rows. Settings are looked up by property name through
 * GetPropertyValue and parsed by IsTrue and ParseFormatting, which fall back to defaults when a
 * value is missing or malformed. Raw-data columns share one raw matrix id found lazily, so a table
 * without raw columns never needs a raw matrix, while one with them throws a configuration
 * exception when none exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Generators.TransformContentGenerators
{
    internal class CurveDataTableBuilder
    {
        /// <summary>
        /// Wraps ResolveRawMatrixId; the default Lazy&lt;T&gt; mode caches a thrown exception, so
        /// after one failure every later RawMatrixId read rethrows it.
        /// </summary>
        private readonly Lazy<string> _rawMatrixLoader;

        private IAnalysisDependencies AnalysisDependencies { get; }
        private ColumnBuilderContext BuilderContext { get; }
        private IGeneratorContext Context => BuilderContext.GeneratorContext;
        private ICalculationLoggerBase Logger => BuilderContext.Logger;
        private ColumnBuilderFactory ColumnBuilderFactory { get; }
        private TransformContentReportContent ReportContentItem { get; }
        private CurveDataTable CurveDataTable { get; }
        private string RawMatrixId => _rawMatrixLoader.Value;

        public CurveDataTableBuilder(
            IAnalysisDependencies analysisDependencies,
            ColumnBuilderContext context,
            CurveDataTable curveDataTable,
            TransformContentReportContent reportContentItem)
        {
            AnalysisDependencies = analysisDependencies ?? throw new ArgumentNullException(nameof(analysisDependencies));
            BuilderContext = context ?? throw new ArgumentNullException(nameof(context));
            CurveDataTable = curveDataTable ?? throw new ArgumentNullException(nameof(curveDataTable));
            ReportContentItem = reportContentItem ?? throw new ArgumentNullException(nameof(reportContentItem));
            // Built once from the same context and item id, then handed to the content builder for
            // all columns.
            ColumnBuilderFactory = new ColumnBuilderFactory(Context, context.ReportContent, Logger, ReportContentItem.ItemId);
            _rawMatrixLoader = new Lazy<string>(ResolveRawMatrixId);
        }

        private string ResolveRawMatrixId()
        {
            // Takes the first matrix that is both a data-points matrix and flagged raw; if several
            // match, the earlier one wins.
            var rawMatrix = Context.GetMatrices().FirstOrDefault(x => x.Type == MatrixType.DataPoints && x.IsRaw);
            if (rawMatrix != null)
                return rawMatrix.Id;

            var validationMessage =
                $"{CurveDataTable.ID} is configured to include Raw data column(s), but there's no compatible Raw matrix to display. Please exclude the columns and recalculate.";
            // Logger may be null, leaving only the exception, which carries the item id and table
            // id, to report the problem.
            Logger?.Write(validationMessage, CalculationLogLevel.Error);

            throw new InvalidReportContentConfigurationException(validationMessage)
            {
                ReportElementId = ReportContentItem.ItemId,
                ReportElementName = CurveDataTable.ID
            };
        }

        /// <summary>
        /// Returns null when the item is not marked included. The column sequence is lazy, so
        /// RawMatrixId, and with it a possible configuration exception, is touched only when the
        /// content builder enumerates the columns.
        /// </summary>
        public SampleTableData Build()
        {
            if (!ValidateTableInclusion())
                return null;

            var reportTable = new SampleTableData
            {
                Id = CurveDataTable.ID,
                RepOrientation = RepOrientation.Horizontal,
                Notes = CurveDataTable.GetNotes().ToArray()
            };
            var sampleTableContent = new SampleTableContentBuilder(ColumnBuilderFactory, EnumerateColumns(), CurveDataTable.ZContainerIndex)
                .Build(CurveDataTable.Samples);
            reportTable.ColumnHeaders = sampleTableContent.Headers.ToList();
            reportTable.Rows = sampleTableContent.Rows.ToList();
            return reportTable;
        }

        /// <summary>
        /// Anything but a true Include gives false.
        /// </summary>
        private bool ValidateTableInclusion() => ReportContentItem?.Include ?? false;

        private SampleColumn CreateSampleColumn() => new SampleColumn
        {
            Name = "Calibrator",
            IncludeIcons = true,
            IconType = CurveDataTable.SampleIconType
        };

        /// <summary>
        /// The header text comes from the SampleNumbersText setting and is null when that setting
        /// is absent.
        /// </summary>
        private PositionColumn CreateNumbersColumn() => new PositionColumn
        {
            Name = GetPropertyValue(nameof(CurveDataTableSettings.ColumnsOutput.SampleNumbersText)),
            Type = PositionColumnType.SampleIndex
        };

        private static PositionColumn CreateReferencesColumn() => new PositionColumn { Type = PositionColumnType.Wells };

        /// <summary>
        /// e.g. "Conc" with units "ng/mL" gives "Conc (ng/mL)", a newline, then "(Defined)"; empty
        /// units drop the parentheses. Highlighting keeps the table's strategy unless the setting
        /// parses to false, which turns it into None.
        /// </summary>
        private ParameterColumn CreateParameterColumn()
        {
            string modifiedUnits = string.IsNullOrEmpty(CurveDataTable.Units) ? "" : $" ({CurveDataTable.Units})";

            string columnName = $"{CurveDataTable.ParameterName}{modifiedUnits}{Environment.NewLine}(Defined)";
            var highlightingStrategy = IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeRowHighlighting), defaultValue: true)
                ? CurveDataTable.RowBackgroundStrategy
                : RowBackgroundStrategy.None;
            return new ParameterColumn
            {
                Name = columnName,
                RowBackgroundStrategy = highlightingStrategy,
                NumericalFormattingMatrixId = CurveDataTable.OutputMatrixId
            };
        }

        /// <summary>
        /// Each raw column reads RawMatrixId, so creating any of them triggers the lazy raw-matrix
        /// lookup.
        /// </summary>
        private StandardDeviationColumn CreateRawSDColumn() => new StandardDeviationColumn
        {
            Name = "SD (Raw)",
            MatrixId = RawMatrixId,
            Formatting = GetSDFormatting()
        };

        private PercentageCVColumn CreateRawPCVColumn() => new PercentageCVColumn
        {
            Name = "%CV (Raw)",
            MatrixId = RawMatrixId,
            Formatting = GetPCVFormatting()
        };

        private AverageColumn CreateRawAverageColumn() => new AverageColumn
        {
            Name = "Raw (Average)",
            MatrixId = RawMatrixId
        };

        private ReplicatesColumn CreateRawRepsColumn() => new ReplicatesColumn
        {
            Name = "Raw",
            MatrixId = RawMatrixId
        };

        private ReplicatesColumn CreateInputRepsColumn() => new ReplicatesColumn
        {
            Name = CurveDataTable.InputMatrixName,
            MatrixId = CurveDataTable.InputMatrixId
        };

        private AverageColumn CreateInputAverageColumn() => new AverageColumn
        {
            Name = $"{CurveDataTable.InputMatrixName}\r\n(Average)",
            MatrixId = CurveDataTable.InputMatrixId,
        };

        private PercentageCVColumn CreateInputPCVColumn() => new PercentageCVColumn
        {
            Name = $"{CurveDataTable.InputMatrixName}\r\n(%CV)",
            MatrixId = CurveDataTable.InputMatrixId,
            FlagLabel = "(NA)",
            Formatting = GetPCVFormatting()
        };

        private StandardDeviationColumn CreateInputSDColumn() => new StandardDeviationColumn
        {
            Name = $"{CurveDataTable.InputMatrixName}\r\n(SD)",
            MatrixId = CurveDataTable.InputMatrixId,
            Formatting = GetSDFormatting()
        };

        private StandardErrorColumn CreateRawSEColumn() => new StandardErrorColumn
        {
            Name = "SEM (Raw)",
            MatrixId = RawMatrixId,
            Formatting = GetSEFormatting()
        };

        private StandardErrorColumn CreateOutputSEColumn() => new StandardErrorColumn
        {
            Name = "SEM (Conc. Calculated)",
            MatrixId = CurveDataTable.OutputMatrixId,
            FlagLabel = "(NA)",
            Formatting = GetSEFormatting()
        };

        private SampleTableColumnBase CreateAccuracyColumn() => new AccuracyColumn
        {
            Name = "% Accuracy",
            MatrixId = CurveDataTable.OutputMatrixId,
            FlagLabel = "(NA)",
            Formatting = GetAccuracyFormatting()
        };

        private SampleTableColumnBase CreateOutputPCVColumn() => new PercentageCVColumn
        {
            Name = $"%CV\r\n({CurveDataTable.ParameterName} Calc.)",
            MatrixId = CurveDataTable.OutputMatrixId,
            FlagLabel = "(NA)",
            Formatting = GetPCVFormatting()
        };

        /// <summary>
        /// ShowOutputReplicates chooses between every replicate and their average; both share
        /// MatrixFunctionColumnBase, so matrix id, name and flag label are set once.
        /// </summary>
        private SampleTableColumnBase CreateOutputColumn()
        {
            MatrixFunctionColumnBase column = CurveDataTable.ShowOutputReplicates
                ? (MatrixFunctionColumnBase)new ReplicatesColumn()
                : new AverageColumn();
            column.MatrixId = CurveDataTable.OutputMatrixId;
            column.Name = CurveDataTable.OutputMatrixName;
            column.FlagLabel = "(NA)";
            return column;
        }

        /// <summary>
        /// Column order is fixed: sample, optional numbers and positions, parameter, then the raw,
        /// transform input and calculated groups, and accuracy last. Input replicates, calculated
        /// values, calculated %CV and accuracy appear unless a setting says false; input average
        /// defaults to the table's IncludeInputAverage; every other optional column needs an
        /// explicit true.
        /// </summary>
        private IEnumerable<SampleTableColumnBase> EnumerateColumns()
        {
            yield return CreateSampleColumn();

            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeSampleNumbers)))
                yield return CreateNumbersColumn();

            // Position references always appear for non-rack layouts, and on racks only when
            // IncludeSamplePositions is true.
            if (!Context.GetIsRack() || IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeSamplePositions)))
                yield return CreateReferencesColumn();

            yield return CreateParameterColumn();

            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeRaw)))
                yield return CreateRawRepsColumn();
            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeRawAverage)))
                yield return CreateRawAverageColumn();
            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeRawPCV)))
                yield return CreateRawPCVColumn();
            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeRawSD)))
                yield return CreateRawSDColumn();

            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeTransformInput), defaultValue: true))
                yield return CreateInputRepsColumn();
            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeTransformInputAverage), CurveDataTable.IncludeInputAverage))
                yield return CreateInputAverageColumn();
            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeTransformInputPCV)))
                yield return CreateInputPCVColumn();
            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeTransformInputSD)))
                yield return CreateInputSDColumn();

            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeCalculated), defaultValue: true))
                yield return CreateOutputColumn();
            // Calculated %CV and SE need both the table's own flag and the setting, so the table
            // flag alone can exclude them.
            if (CurveDataTable.IncludeOutputPCV && IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeCalculatedPCV), defaultValue: true))
                yield return CreateOutputPCVColumn();
            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeRawStandardError)))
                yield return CreateRawSEColumn();
            if (CurveDataTable.IncludeOutputSE && IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludeCalculatedStandardError)))
                yield return CreateOutputSEColumn();

            if (IsTrue(nameof(CurveDataTableSettings.ColumnsOutput.IncludePercentAccuracy), defaultValue: true))
                yield return CreateAccuracyColumn();
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case; a missing or unparsable
        /// value returns defaultValue, so an explicit "False" overrides a true default but "no"
        /// does not.
        /// </summary>
        private bool IsTrue(string columnId, bool defaultValue = false)
        {
            string value = GetPropertyValue(columnId);

            if (!bool.TryParse(value, out bool includeColumn))
                return defaultValue;

            return includeColumn;
        }

        /// <summary>
        /// Returns null, meaning no formatting, when the type setting is missing or does not parse,
        /// case-insensitively, as NumericalFormattingType. Precision must parse as a byte from 0 to
        /// 255; otherwise, e.g. "300" or empty, DefaultFormatPrecision is used.
        /// </summary>
        private NumericalFormatting ParseFormatting(string typeKey, string precisionKey)
        {
            string type = GetPropertyValue(typeKey);
            if (string.IsNullOrEmpty(type) || !Enum.TryParse(type, true, out NumericalFormattingType formattingType))
                return null;

            byte formattingPrecision = byte.TryParse(GetPropertyValue(precisionKey), out byte result)
                ? result
                : DoubleFormatting.DefaultFormatPrecision;

            return new NumericalFormatting { Type = formattingType, Precision = formattingPrecision };
        }

        /// <summary>
        /// Each statistic has its own type and precision key pair, and each call builds a new
        /// formatting instance, so columns never share one.
        /// </summary>
        private NumericalFormatting GetSEFormatting() => ParseFormatting(CurveDataTableSettings.Formatting.SEType, CurveDataTableSettings.Formatting.SEPrecision);
        private NumericalFormatting GetSDFormatting() => ParseFormatting(CurveDataTableSettings.Formatting.SDType, CurveDataTableSettings.Formatting.SDPrecision);
        private NumericalFormatting GetPCVFormatting() => ParseFormatting(CurveDataTableSettings.Formatting.PCVType, CurveDataTableSettings.Formatting.PCVPrecision);
        private NumericalFormatting GetAccuracyFormatting() => ParseFormatting(CurveDataTableSettings.Formatting.AccuracyType, CurveDataTableSettings.Formatting.AccuracyPrecision);

        /// <summary>
        /// The first setting whose property name matches exactly wins, and later duplicates are
        /// ignored; a null setting list or no match returns null.
        /// </summary>
        private string GetPropertyValue(string propertyName)
        {
            return ReportContentItem.Setting?.FirstOrDefault(x => x.Property == propertyName)?.Value;
        }
    }
}
