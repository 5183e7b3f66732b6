namespace App
{
    using System;
    using NormeRex.Data.Persistence;

    /// <summary>
    /// Holder of the inner exception the scan parsers give their PmcParserException; never
    /// assigned, so it stays null.
    /// </summary>
    internal sealed class FailureHolder
    {
        internal static Exception Failure;
    }

    /// <summary>
    /// Holder of the inner exception the pad-text parser gives the PmcParserException of invalid
    /// data; never assigned, so it stays null.
    /// </summary>
    internal sealed class MessageImportance
    {
        internal static Exception High;
    }

    /// <summary>
    /// Holder of the scan header used before an "X:" header line is read; never assigned, so it
    /// stays null.
    /// </summary>
    internal sealed class ScanMatrixHeaderHolder
    {
        internal static ScanMatrixHeader ScanMatrixHeader;
    }

    /// <summary>
    /// Holder of the parser a null local-culture override selects; never assigned, so it stays
    /// null and localized parsing goes back to the local culture parser.
    /// </summary>
    internal sealed class PmcParserHolder
    {
        internal static IPmcParser PmcParser;
    }

    internal sealed class StringConcatTwo
    {
        /// <summary>
        /// Joins two strings in order; a null part counts as empty.
        /// </summary>
        internal static string Concat(string first, string second) => first + second;
    }

    internal sealed class StringConcatThree
    {
        internal static string Concat(string first, string second, string third) => first + second + third;
    }

    internal sealed class StringConcatFour
    {
        internal static string Concat(string first, string second, string third, string fourth) => first + second + third + fourth;
    }

    /// <summary>
    /// The casters yield null for null or for a matrix of another kind; they never throw on a
    /// wrong type.
    /// </summary>
    internal sealed class IMatrixDoubleCaster
    {
        internal static NormeRex.Data.Pmc.IMatrix<double> AsIMatrix(object value) => value as NormeRex.Data.Pmc.IMatrix<double>;
    }

    internal sealed class MatrixStringCaster
    {
        internal static NormeRex.Data.Pmc.IMatrix<string> AsMatrixString(object value) => value as NormeRex.Data.Pmc.IMatrix<string>;
    }

    internal sealed class Matrix1DCaster
    {
        internal static NormeRex.Data.Pmc.Matrix1D<double> AsMatrix1D(object value) => value as NormeRex.Data.Pmc.Matrix1D<double>;
    }

    internal sealed class Matrix2DCaster
    {
        internal static NormeRex.Data.Pmc.Matrix2D<double> AsMatrix2D(object value) => value as NormeRex.Data.Pmc.Matrix2D<double>;
    }
}
