/*
 * Collects brace-delimited placeholder tokens and a set of small static helpers. Holder classes
 * keep a single value in a static field that every caller shares; the value stays until something
 * overwrites it. The remaining classes wrap one-line operations: string concatenation and
 * comparison, casts, array creation, and resetting ref values to their defaults.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Saam;

namespace Core
{
    /// <summary>
    /// The tokens use mixed styles (spaced words, camel case, lower case), so each must be used
    /// exactly as written here.
    /// </summary>
    internal static class PlaceholderNames
    {
        public const string FitMethod = "{Fit Method}";
        public const string BlankType = "{Blank Type}";
        public const string BlankGroup = "{Blank Group}";
        public const string DoseResponseCurvesTypes = "{DoseResponseCurvesTypes}";
        public const string SampleTypes = "{SampleTypes}";
        public const string SampleTypesPlural = "{SampleTypesPlural}";
        public const string Expression = "{expression}";
        public const string Factor = "{factor}";
        public const string FactoredTypes = "{Factored Types}";
        public const string StandardType = "{Standard Type}";
        public const string FileName = "{File name}";
        public const string PredictInput = "{predict input}";
        public const string PredictInputInverse = "{predict input inverse}";
        public const string Peak = "{Peak}";
        public const string Method = "{Method}";
        public const string NumRegressionPoints = "{Num Regression Points}";
        public const string Cursor = "{Cursor}";
        public const string P0 = "{P0}";
        public const string P100 = "{P100}";
        public const string PcvThreshold = "{PCV Threshold}";
        public const string OutliersToRemove = "{Outliers to remove}";
        public const string Parameter = "{Parameter}";
        public const string Output = "{Output}";
        public const string TiterToCalculate = "{Titer to Calculate}";
        public const string ExpressionBySampleType = "{Expression by Sample Type}";
        public const string ExpressionBySampleGroup = "{Expression by Sample Group}";
        public const string Concentrations = "{Concentrations}";
        public const string ClusterCount = "{ClusterCount}";
    }

    internal sealed class MethodHolder
    {
        /// <summary>
        /// Static, so one selection is shared across all callers and threads; setting it replaces
        /// the previous value for everyone.
        /// </summary>
        internal static Method SelectedMethod;
    }

    sealed class ReportsHolder
    {
        internal static IEnumerable<SampleTableReport> Reports;
    }

    internal sealed class CultureHolder
    {
        /// <summary>
        /// This is a separate field. Assigning it does not change CultureInfo.CurrentCulture or the
        /// thread's culture.
        /// </summary>
        internal static System.Globalization.CultureInfo CurrentCulture;
    }

    internal sealed class StringHolder
    {
        internal static string Text;
    }

    internal sealed class StringConcat2
    {
        /// <summary>
        /// The + operator treats null as empty, so Concat(null, "a") returns "a"; the same holds in
        /// the three- and four-part versions.
        /// </summary>
        internal static string Concat(string first, string second) => first + second;
    }

    sealed class MatrixColumnHolder
    {
        internal static MatrixColumn SelectedMatrixColumn;
    }

    sealed class MatrixColumnEnumeratorHolder
    {
        /// <summary>
        /// The enumerator is shared, so every user advances the same position.
        /// </summary>
        internal static IEnumerator<MatrixColumn> MatrixColumnEnumerator;
    }

    internal sealed class StringInequality
    {
        /// <summary>
        /// The string operators compare by value with ordinal rules, not by reference; two nulls
        /// count as equal.
        /// </summary>
        internal static bool IsNotEqual(string first, string second) => first != second;
    }

    internal sealed class StringEquality
    {
        internal static bool IsEqual(string first, string second) => first == second;
    }

    sealed class ColumnEnumeratorReset
    {
        /// <summary>
        /// The variable is passed by ref, so the caller's own variable is overwritten with a
        /// default enumerator that has no list attached.
        /// </summary>
        internal static void Reset(ref List<ReportContentColumn>.Enumerator enumerator) =>
            enumerator = default(List<ReportContentColumn>.Enumerator);
    }

    internal sealed class StringConcat3
    {
        internal static string Concat(string first, string second, string third) =>
            first + second + third;
    }

    internal sealed class MultiplexSettingsCast
    {
        /// <summary>
        /// Uses as, so a value of another type gives null instead of throwing.
        /// </summary>
        internal static MultiplexSettings CastToMultiplexSettings(object value) =>
            value as MultiplexSettings;
    }

    internal sealed class CharBufferFactory
    {
        /// <summary>
        /// A negative length throws OverflowException.
        /// </summary>
        internal static char[] CreateCharArray(int length) =>
            new char[length];
    }

    internal sealed class StringArrayLength
    {
        /// <summary>
        /// Length is never negative, so the conversion to nuint keeps the value unchanged.
        /// </summary>
        internal static nuint GetLength(string[] values) =>
            (nuint)values.Length;
    }

    internal sealed class StringArrayFactory
    {
        internal static string[] CreateStringArray(int length) => new string[length];
    }

    internal sealed class StringArrayConcat
    {
        /// <summary>
        /// Null elements count as empty strings; a null array throws ArgumentNullException.
        /// </summary>
        internal static string Concat(string[] values) => string.Concat(values);
    }

    internal sealed class MatrixColumnCast
    {
        internal static MatrixColumn CastToMatrixColumn(object value) =>
            value as MatrixColumn;
    }

    internal sealed class SaamMessageActionCast
    {
        /// <summary>
        /// Uses a direct cast, unlike the as-casts above: a value of another type throws
        /// InvalidCastException, while null passes through as null.
        /// </summary>
        internal static Action<PluginSaamMessageInfo> CastToAction(object value) =>
            (Action<PluginSaamMessageInfo>)value;
    }

    internal sealed class ExceptionHolder
    {
        /// <summary>
        /// Holds only one exception; each store replaces the one before.
        /// </summary>
        internal static Exception LastException;
    }

    sealed class NullableFormatReset
    {
        /// <summary>
        /// Sets the caller's variable to null, meaning no value.
        /// </summary>
        internal static void Reset(ref MatrixNumericalFormattingType? value) =>
            value = default(MatrixNumericalFormattingType?);
    }

    internal sealed class NullableBoolReset
    {
        internal static void Reset(ref bool? value) =>
            value = default(bool?);
    }

    internal sealed class StringConcat4
    {
        internal static string Concat(string first, string second, string third, string fourth) =>
            first + second + third + fourth;
    }
}
