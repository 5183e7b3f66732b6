/*
 * Builds a horizontal sample table for one curve data report item, or returns null when the item
 * is not included. The column list is produced lazily in a fixed order from string settings on the
 * report content item, then passed with the item's sample references to SampleTableContentBuilder,
 * which supplies the headers and rows. Settings are looked up by property name, and boolean
 * settings fall back to a per-column default when absent or unparsable. The raw endpoint matrix id
 * is resolved only when a raw column first asks for it, so a missing raw matrix fails the build
 * only if such a column is configured.
 */
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Charting;

internal class CurveDataTableReportBuilder
{
    /// <summary>
    /// Flag text given as FlagLabel to the input %CV, calculated, calculated %CV, calculated SEM
    /// and accuracy columns; the raw columns and the input value, average and SD columns get none.
    /// </summary>
    private const string NAFlag = "(NA)";

    private readonly IAnalysisDependencies analysisDependencies;
    private readonly ColumnBuilderContext context;
    private readonly ColumnBuilderFactory columnBuilderFactory;
    private readonly TransformContentReportContent reportContentItem;
    private readonly CurveDataReportContent curveDataTable;
    /// <summary>
    /// Evaluated at most once, on the first read of MatrixId; with this constructor form
    /// Lazy&lt;T&gt; caches a thrown exception, so later reads rethrow the same one without logging
    /// again.
    /// </summary>
    private readonly Lazy<string> rawMatrixMatrixIdLazy;

    public CurveDataTableReportBuilder(
        IAnalysisDependencies analysisDependencies,
        ColumnBuilderContext context,
        CurveDataReportContent curveDataTable,
        TransformContentReportContent reportContentItem)
    {
        this.analysisDependencies = analysisDependencies ?? throw new ArgumentNullException(nameof(analysisDependencies));
        this.context = context ?? throw new ArgumentNullException(nameof(context));
        this.curveDataTable = curveDataTable ?? throw new ArgumentNullException(nameof(curveDataTable));
        this.reportContentItem = reportContentItem ?? throw new ArgumentNullException(nameof(reportContentItem));
        // GeneratorContext and Logger read this.context, so the factory can only be built after
        // the context field is assigned above.
        this.columnBuilderFactory = new ColumnBuilderFactory(
            this.GeneratorContext,
            context.ReportContent,
            this.Logger,
            reportContentItem.ItemId);
        this.rawMatrixMatrixIdLazy = new Lazy<string>(() =>
        {
            // When several endpoint matrices are marked raw, the first one in GetMatrices order
            // wins.
            var rawMatrix = this.GeneratorContext.GetMatrices().FirstOrDefault(m => m.Type == MatrixType.Endpoint && m.IsRaw);
            if (rawMatrix is not null)
            {
                return rawMatrix.Id;
            }

            // The element id and name are attached so the failure can be tied to this report item;
            // the message is logged at error level before throwing, and the null-conditional call
            // skips logging when no logger is set.
            InvalidReportContentConfigurationException ex = new(
                $"{this.curveDataTable.ID} is configured to include Raw data column(s), but there's no compatible Raw matrix to display. Please exclude the columns and recalculate."
            )
            {
                ReportElementId = this.ReportContentItem.ItemId,
                ReportElementName = this.CurveDataTable.ID,
            };
            this.Logger?.Write(ex.Message, CalculationLogLevel.Error);
            throw ex;
        });
    }

    private IAnalysisDependencies AnalysisDependencies => this.analysisDependencies;

    private ColumnBuilderContext BuilderContext => this.context;

    private IGeneratorContext GeneratorContext => this.BuilderContext.GeneratorContext;

    private ICalculationLoggerBase Logger => this.BuilderContext.Logger;

    private ColumnBuilderFactory ColumnBuilderFactory => this.columnBuilderFactory;

    private TransformContentReportContent ReportContentItem => this.reportContentItem;

    private CurveDataReportContent CurveDataTable => this.curveDataTable;

    /// <summary>
    /// Read only by the five raw-based columns (values, average, %CV, SD and SEM), which is what
    /// keeps the raw-matrix lookup and its exception off the path for tables without them.
    /// </summary>
    private string MatrixId => this.rawMatrixMatrixIdLazy.Value;

    public SampleTableData? CreateSampleTableData()
    {
        // A null result means no table for this item; no settings are read and no raw matrix
        // lookup happens on this path.
        if (this.GetIsIncluded() is false)
        {
            return null;
        }

        var reportItem = new SampleTableData
        {
            Id = this.curveDataTable.ID,
            RepOrientation = RepOrientation.Horizontal,
            Notes = this.curveDataTable.GetInputNotes().ToArray(),
            // The calibrator and position columns stand among the table's own columns.
            SampleColumnName = null,
            PositionsColumnName = null,
        };

        // GetColumnDefinitions is an iterator, so its settings lookups and any raw-matrix
        // exception occur when the builder enumerates the sequence, not at this call.
        var sampleTableContent = new SampleTableContentBuilder(
            this.columnBuilderFactory,
            this.GetColumnDefinitions(),
            this.curveDataTable.ZContainerIndex).Build(this.curveDataTable.SampleReferences);
        // Headers and rows are copied into new arrays through collection expressions.
        reportItem.ColumnHeaders = [.. sampleTableContent.Headers];
        reportItem.Rows = [.. sampleTableContent.Rows];

        return reportItem;
    }

    private bool GetIsIncluded()
    {
        var contentItem = this.reportContentItem;
        return contentItem?.Include == true;
    }

    /// <summary>
    /// The yield order is the left-to-right column order; Calibrator and Defined are always
    /// present. With no settings at all the table holds Calibrator, Defined, input values, input
    /// average (if IncludeInputAverage), calculated values, calculated %CV (if UsesReplicatesOnly)
    /// and % Accuracy.
    /// </summary>
    private IEnumerable<SampleTableColumnBase> GetColumnDefinitions()
    {
        yield return CreateCalibratorsColumnDefinition();

        if (GetPropertyBool("IncludeSampleNumbers") == true)
        {
            yield return CreateSampleNumbersColumnDefinition();
        }

        // The strip position column needs both a rack layout and the setting; the setting alone
        // has no effect on other layouts.
        if (GeneratorContext.GetIsRack() && (GetPropertyBool("IncludeSamplePositions") == true))
        {
            yield return CreateStripColumnDefinition();
        }

        yield return CreateDefinedColumnDefinition();

        if (GetPropertyBool("IncludeRaw") == true)
        {
            yield return CreateRawColumnDefinition();
        }

        if (GetPropertyBool("IncludeRawAverage") == true)
        {
            yield return CreateRawAverageColumnDefinition();
        }

        if (GetPropertyBool("IncludeRawPCV") == true)
        {
            yield return CreateRawPCVColumnDefinition();
        }

        if (GetPropertyBool("IncludeRawSD") == true)
        {
            yield return CreateRawSDColumnDefinition();
        }

        if (GetPropertyBool("IncludeTransformInput", true) == true)
        {
            yield return CreateTransformInputColumnDefinition();
        }

        // The default comes from the content itself: with no setting, IncludeInputAverage decides,
        // while an explicit "False" removes the column even when IncludeInputAverage is true.
        if (GetPropertyBool("IncludeTransformInputAverage", this.curveDataTable.IncludeInputAverage) == true)
        {
            yield return CreateTransformInputAverageColumnDefinition();
        }

        if (GetPropertyBool("IncludeTransformInputPCV") == true)
        {
            yield return CreateTransformInputPercentCVColumnDefinition();
        }

        if (GetPropertyBool("IncludeTransformInputSD") == true)
        {
            yield return CreateTransformInputSDColumnDefinition();
        }

        if (GetPropertyBool("IncludeCalculated", true) == true)
        {
            yield return CreateCalculatedColumnDefinition();
        }

        // UsesReplicatesOnly gates the column regardless of the setting, so a "True" setting
        // cannot add it when that flag is false.
        if (this.curveDataTable.UsesReplicatesOnly && GetPropertyBool("IncludeCalculatedPCV", true) == true)
        {
            yield return CreateCalculatedPCVColumnDefinition();
        }

        if (GetPropertyBool("IncludeRawStandardError") == true)
        {
            yield return CreateRawStandardErrorColumnDefinition();
        }

        // Likewise ReplicateCalculation must be set, and the setting defaults to off.
        if (this.curveDataTable.ReplicateCalculation && GetPropertyBool("IncludeCalculatedStandardError") == true)
        {
            yield return CreateCalculatedStandardErrorColumnDefinition();
        }

        if (GetPropertyBool("IncludePercentAccuracy", true) == true)
        {
            yield return CreateAccuracyColumnDefinition();
        }
    }

    private SampleColumn CreateCalibratorsColumnDefinition()
    {
        return new SampleColumn
        {
            Name = "Calibrator",
            IncludeIcons = true,
            IconType = this.curveDataTable.SampleIconType,
        };
    }

    /// <summary>
    /// The header comes straight from SampleNumbersText and is null when that setting is missing.
    /// </summary>
    private PositionColumn CreateSampleNumbersColumnDefinition()
    {
        return new PositionColumn
        {
            Name = GetProperty("SampleNumbersText"),
            Type = PositionColumnType.Column,
        };
    }

    private MatrixFunctionColumnBase CreateRawColumnDefinition()
    {
        return new ReplicatesColumn
        {
            Name = "Raw",
            MatrixId = this.MatrixId,
        };
    }

    private MatrixFunctionColumnBase CreateRawAverageColumnDefinition()
    {
        return new AverageColumn
        {
            Name = "Raw (Average)",
            MatrixId = this.MatrixId,
        };
    }

    private MatrixFunctionColumnBase CreateRawPCVColumnDefinition()
    {
        return new PercentageCVColumn
        {
            Name = "%CV (Raw)",
            MatrixId = this.MatrixId,
            Formatting = CreateFormattingSpecification(
                CurveDataTableSettings.Formatting.PCVType,
                CurveDataTableSettings.Formatting.PCVPrecision),
        };
    }

    private MatrixFunctionColumnBase CreateRawSDColumnDefinition()
    {
        return new StandardDeviationColumn
        {
            Name = "SD (Raw)",
            MatrixId = this.MatrixId,
            Formatting = CreateFormattingSpecification(
                CurveDataTableSettings.Formatting.SDType,
                CurveDataTableSettings.Formatting.SDPrecision),
        };
    }

    /// <summary>
    /// No Name is assigned here, so the header is whatever the column builder produces for a
    /// reference position column.
    /// </summary>
    private SampleTableColumnBase CreateStripColumnDefinition()
    {
        return new PositionColumn
        {
            Type = PositionColumnType.Reference,
        };
    }

    private SampleTableColumnBase CreateDefinedColumnDefinition()
    {
        // For example, Units "ng/mL" and ParameterName "Conc" give "Conc (ng/mL)" then a line
        // break and "(Defined)"; empty or null units give just "Conc" on the first line.
        string units = string.IsNullOrEmpty(this.curveDataTable.Units)
           ? ""
           : $" ({this.curveDataTable.Units})";
        string name = $"{this.curveDataTable.ParameterName}{units}{Environment.NewLine}(Defined)";

        // Highlighting is on unless the setting parses to false, in which case the content's
        // background strategy is replaced by None.
        RowBackgroundStrategy rowBackgroundStrategy = GetPropertyBool("IncludeRowHighlighting", true) == true
            ? this.curveDataTable.BackgroundStrategy
            : RowBackgroundStrategy.None;

        return new ParameterColumn
        {
            Name = name,
            RowBackgroundStrategy = rowBackgroundStrategy,
            NumericalFormattingMatrixId = this.curveDataTable.OutputMatrixId,
        };
    }

    private MatrixFunctionColumnBase CreateTransformInputColumnDefinition()
    {
        return new ReplicatesColumn
        {
            MatrixId = this.curveDataTable.InputMatrixId,
            Name = this.curveDataTable.InputMatrixName,
        };
    }

    private MatrixFunctionColumnBase CreateTransformInputAverageColumnDefinition()
    {
        return new AverageColumn
        {
            Name = $"{this.curveDataTable.InputMatrixName}{Environment.NewLine}(Average)",
            MatrixId = this.curveDataTable.InputMatrixId,
        };
    }

    private MatrixFunctionColumnBase CreateTransformInputPercentCVColumnDefinition()
    {
        return new PercentageCVColumn
        {
            Name = $"{this.curveDataTable.InputMatrixName}{Environment.NewLine}(%CV)",
            MatrixId = this.curveDataTable.InputMatrixId,
            FlagLabel = NAFlag,
            Formatting = CreateFormattingSpecification(
                CurveDataTableSettings.Formatting.PCVType,
                CurveDataTableSettings.Formatting.PCVPrecision),
        };
    }

    private MatrixFunctionColumnBase CreateTransformInputSDColumnDefinition()
    {
        return new StandardDeviationColumn
        {
            Name = $"{this.curveDataTable.InputMatrixName}{Environment.NewLine}(SD)",
            MatrixId = this.curveDataTable.InputMatrixId,
            Formatting = CreateFormattingSpecification(
                CurveDataTableSettings.Formatting.SDType,
                CurveDataTableSettings.Formatting.SDPrecision),
        };
    }

    private MatrixFunctionColumnBase CreateCalculatedColumnDefinition()
    {
        // ReplicatesEnabled chooses per-replicate output values over their average; both variants
        // carry the NA flag, and MatrixId and Name are set afterwards through the shared base
        // type.
        MatrixFunctionColumnBase column = this.curveDataTable.ReplicatesEnabled
            ? new ReplicatesColumn
            {
                FlagLabel = NAFlag,
            }
            : new AverageColumn
            {
                FlagLabel = NAFlag,
            };

        column.MatrixId = this.curveDataTable.OutputMatrixId;
        column.Name = this.curveDataTable.OutputMatrixName;

        return column;
    }

    private SampleTableColumnBase CreateCalculatedPCVColumnDefinition()
    {
        return new PercentageCVColumn
        {
            Name = $"%CV{Environment.NewLine}({this.curveDataTable.ParameterName} Calc.)",
            MatrixId = this.curveDataTable.OutputMatrixId,
            FlagLabel = NAFlag,
            Formatting = CreateFormattingSpecification(
                CurveDataTableSettings.Formatting.PCVType,
                CurveDataTableSettings.Formatting.PCVPrecision),
        };
    }

    private SampleTableColumnBase CreateRawStandardErrorColumnDefinition()
    {
        return new StandardErrorColumn
        {
            Name = "SEM (Raw)",
            MatrixId = this.MatrixId,
            Formatting = CreateFormattingSpecification(
                CurveDataTableSettings.Formatting.SEType,
                CurveDataTableSettings.Formatting.SEPrecision),
        };
    }

    private SampleTableColumnBase CreateCalculatedStandardErrorColumnDefinition()
    {
        return new StandardErrorColumn
        {
            Name = "SEM (Conc. Calculated)",
            MatrixId = this.curveDataTable.OutputMatrixId,
            FlagLabel = NAFlag,
            Formatting = CreateFormattingSpecification(
                CurveDataTableSettings.Formatting.SEType,
                CurveDataTableSettings.Formatting.SEPrecision),
        };
    }

    private SampleTableColumnBase CreateAccuracyColumnDefinition()
    {
        return new AccuracyColumn
        {
            Name = "% Accuracy",
            MatrixId = this.curveDataTable.OutputMatrixId,
            FlagLabel = NAFlag,
            Formatting = CreateFormattingSpecification(
                CurveDataTableSettings.Formatting.AccuracyType,
                CurveDataTableSettings.Formatting.AccuracyPrecision),
        };
    }

    /// <summary>
    /// Returns null, meaning no explicit formatting, when the type setting is missing, empty or not
    /// parsable as NumericalFormattingType; the name match ignores case. The precision falls back
    /// to DoubleFormatting.DefaultFormatPrecision when missing or outside byte range, so "3" gives
    /// 3 while "-1" or "300" give the default.
    /// </summary>
    private NumericalFormatting? CreateFormattingSpecification(string propertyNameType, string propertyNamePrecision)
    {
        string? stringDataType = GetProperty(propertyNameType);
        if (string.IsNullOrEmpty(stringDataType))
        {
            return null;
        }

        if (!Enum.TryParse(stringDataType, true, out NumericalFormattingType datatype))
        {
            return null;
        }

        // Mapping null to an empty string only makes the failed parse explicit; byte.TryParse
        // returns false for both.
        string stringPrecision = GetProperty(propertyNamePrecision) ?? "";
        byte precision = byte.TryParse(stringPrecision, out byte result)
            ? result
            : DoubleFormatting.DefaultFormatPrecision;

        return new NumericalFormatting
        {
            Type = datatype,
            Precision = precision,
        };
    }

    /// <summary>
    /// Matching is exact and case-sensitive on the property name; with duplicate entries the first
    /// wins, and the result is null when Setting is null or no entry matches.
    /// </summary>
    private string? GetProperty(string propertyName)
    {
        return this.reportContentItem.Setting
            ?.FirstOrDefault(setting => setting.Property == propertyName)
            ?.Value;
    }

    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any case with surrounding whitespace; anything
    /// else, such as "yes", "1" or a missing setting, yields defaultValue.
    /// </summary>
    private bool GetPropertyBool(string propertyName, bool defaultValue = false)
    {
        string? setting = GetProperty(propertyName);
        return bool.TryParse(setting, out bool resultBool) ? resultBool : defaultValue;
    }
}
