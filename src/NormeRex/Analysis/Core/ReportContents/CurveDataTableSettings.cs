/*
 * Defines the string keys for the curve data table settings: the curve key column, a virtual
 * sample-numbers column, row highlighting, numeric formatting keys, and flags that choose which
 * columns appear. Every member is a const or static readonly string, so the class holds no
 * changing state and needs no call order. Formatting builds each of its keys from three parts: a
 * measure id, the shared NumericalFormatting id, and a Type or Precision suffix.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Analysis.Transforms;
using NormeRex.PlugIns.Fitting;
using NormeRex.CurveFits.Fits;

namespace NormeRex.Analysis.Core.ReportContents
{
    /// <summary>
    /// Contains all of the settings necessary to control the appearance
    /// of the curve data table.
    /// </summary>
    public static class CurveDataTableSettings
    {
        public const string Key = "CurveKeysColumn";

        /// <summary>
        /// A DataTable property that defines the special "virtual" column that
        /// special properties can cause to be added to the table.
        /// </summary>
        public const string SampleNumbersColumnText = "SampleNumbersText";

        public const string IncludeRowHighlighting = "IncludeRowHighlighting";

        public static class Formatting
        {
            /// <summary>
            /// These private ids are only building blocks; code outside the class sees just the
            /// joined keys. For example, SEType becomes "StandardErrorNumericalFormattingType" and
            /// PCVPrecision becomes "PCVNumericalFormattingPrecision".
            /// </summary>
            private const string numericalFormattingId = "NumericalFormatting";            
            private const string typeId = "Type";
            private const string precisionId = "Precision";
            private const string standardErrorId = "StandardError";
            private const string standardDeviationId = "StandardDeviation";
            private const string pcvId = "PCV";
            private const string percentAccuracyId = "PercentAccuracy";

            /// <summary>
            /// Each of the four measures gets one Type key and one Precision key. Renaming a
            /// private id above changes both of that measure's keys at once.
            /// </summary>
            public static readonly string SEType = standardErrorId + numericalFormattingId + typeId;
            public static readonly string SEPrecision = standardErrorId + numericalFormattingId + precisionId;
            public static readonly string SDType = standardDeviationId + numericalFormattingId + typeId;
            public static readonly string SDPrecision = standardDeviationId + numericalFormattingId + precisionId;
            public static readonly string PCVType = pcvId + numericalFormattingId + typeId;
            public static readonly string PCVPrecision = pcvId + numericalFormattingId + precisionId;
            public static readonly string AccuracyType = percentAccuracyId + numericalFormattingId + typeId;
            public static readonly string AccuracyPrecision = percentAccuracyId + numericalFormattingId + precisionId;
        }

        #region Column Setting Capabilities

        /// <summary>
        /// This class contains all of the possible settings
        /// that control where columns appear in the curve
        /// data table.
        /// </summary>
        public static class Include
        {
            /// <summary>
            /// Member names and values do not always match, so match keys by value, not by name.
            /// For example, RawPcv is "IncludeRawPCV", RawSE is "IncludeRawStandardError" and
            /// Accuracy is "IncludePercentAccuracy".
            /// </summary>
            public const string Raw = "IncludeRaw";

            public const string RawAverage = "IncludeRawAverage";
            
            public const string RawPcv = "IncludeRawPCV";

            /// <summary>
            /// The Input keys carry the word Transform in their value, as in
            /// "IncludeTransformInput", though their member names do not.
            /// </summary>
            public const string Input = "IncludeTransformInput";

            public const string InputAverage = "IncludeTransformInputAverage";

            public const string InputPCV = "IncludeTransformInputPCV";

            public const string InputSD = "IncludeTransformInputSD";

            public const string Calculated = "IncludeCalculated";

            public const string CalculatedPcv = "IncludeCalculatedPCV";

            public const string RawSE = "IncludeRawStandardError";

            public const string CalculatedSE = "IncludeCalculatedStandardError";

            public const string Accuracy = "IncludePercentAccuracy";

            public const string RawSd = "IncludeRawSD";

            public const string SampleNumbers = "IncludeSampleNumbers";

            public const string SamplePositions = "IncludeSamplePositions";
        }
        #endregion
    }
}
