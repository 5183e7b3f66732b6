using System.Globalization;

namespace Charting
{
    /// <summary>
    /// Shared slots the analysis core and its report generators read: the text put where a value is missing (units,
    /// font name, sheet order; empty) and the culture CSV lists are read and written with (unset: the invariant culture).
    /// </summary>
    internal sealed class TextValueHolder
    {
        internal static readonly string TextValue = string.Empty;
    }

    internal sealed class CultureHolder
    {
        internal static CultureInfo Culture;
    }

    /// <summary>
    /// The report generator a transform step gets when it has no dedicated report or no usable data (unset: none, and the
    /// processor writes no summary report for the step).
    /// </summary>
    internal sealed class TransformReportGeneratorHolder
    {
        internal static NormeRex.Analysis.Core.TransformContentGeneration.ITransformReportGenerator TransformReportGenerator;
    }

    /// <summary>
    /// The logger a report generator writes to when its step's context has none (unset: none).
    /// </summary>
    internal sealed class CalculationLoggerHolder
    {
        internal static NormeRex.PlugIns.CalculationLogging.ICalculationLoggerBase CalculationLogger;
    }
}
