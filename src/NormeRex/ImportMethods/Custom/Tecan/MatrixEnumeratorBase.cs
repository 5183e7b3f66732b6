/*
 * Recognises where each data block of a Tecan worksheet starts and which kind of block it is, from
 * the trimmed text in the row's first cell. IsDataStartRow and DetermineMatrixType use the same
 * rule: one of four fixed keywords, or, for Spark files only, a well position that fits the layout
 * size. Callers find start rows with IsDataStartRow, classify them with DetermineMatrixType, then
 * map the result to the shared MatrixType with ConvertMatrixType.
 */
using System;
using System.Linq;
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal abstract class MatrixEnumeratorBase : WorkbookReaderBase
    {
        /// <summary>
        /// Text in the first cell of a row that marks where each block type starts.
        /// </summary>
        private const string EndpointDataKey = "<>";
        private const string KineticsDataKey = "Cycle Nr.";
        private const string SpectralDataKey = "Wavel.";
        private const string ScanDataKey = "Well";

        /// <summary>
        /// IsDataStart checks this list, so a key added here but not to the switch in
        /// DetermineMatrixType would pass as a start row and then throw.
        /// </summary>
        private static readonly string[] KnownDataKeys = new[] { EndpointDataKey, KineticsDataKey, SpectralDataKey, ScanDataKey };

        /// <summary>
        /// Turns on the Spark-only rule that lets a well position such as "A1" start a scan area.
        /// </summary>
        protected TecanFileType TecanFileType { get; }

        protected MatrixEnumeratorBase(Worksheet worksheet, TecanFileType tecanFileType) : base(worksheet)
        {
            TecanFileType = tecanFileType;
        }

        protected TecanMatrixType DetermineMatrixType(string key, int layoutWidth, int layoutHeight)
        {
            switch (key)
            {
                case EndpointDataKey:
                    return TecanMatrixType.Endpoint;
                case KineticsDataKey:
                    return TecanMatrixType.Kinetics;
                case SpectralDataKey:
                    return TecanMatrixType.Spectral;
                case ScanDataKey:
                    return TecanMatrixType.Scan;
                default:
                    // Spark scan areas begin with a well position such as "A1" instead of a
                    // keyword.
                    if (TecanFileType == TecanFileType.Spark && PositionHelpers.TryParsePositionId(key, layoutWidth, layoutHeight, out _))
                        return TecanMatrixType.ScanArea;
                    break;
            }
            // Any other start text throws, so callers must pass only rows that IsDataStartRow
            // accepted.
            throw GetUnrecognizedTypeError();
        }

        /// <summary>
        /// Only column 0 is read, after trimming, so surrounding spaces don't stop a keyword from
        /// matching.
        /// </summary>
        protected bool IsDataStartRow(int row, int layoutWidth, int layoutHeight)
        {
            return IsDataStart(GetStringValue(row, 0), layoutWidth, layoutHeight);
        }

        private bool IsDataStart(string value, int layoutWidth, int layoutHeight)
        {
            return KnownDataKeys.Contains(value) || TecanFileType == TecanFileType.Spark && PositionHelpers.TryParsePositionId(value, layoutWidth, layoutHeight, out _);
        }

        /// <summary>
        /// Also accepts Field and ZFocusScan, which DetermineMatrixType does not return. Scan and
        /// ScanArea both become MatrixType.Scan, so the ScanArea distinction is lost after this
        /// call.
        /// </summary>
        protected MatrixType ConvertMatrixType(TecanMatrixType tecanMatrixType)
        {
            switch (tecanMatrixType)
            {
                case TecanMatrixType.Endpoint:
                    return MatrixType.Endpoint;
                case TecanMatrixType.Kinetics:
                    return MatrixType.Kinetics;
                case TecanMatrixType.Spectral:
                    return MatrixType.Spectral;
                case TecanMatrixType.Field:
                    return MatrixType.Field;
                case TecanMatrixType.ZFocusScan:
                    return MatrixType.ZFocusScan;
                case TecanMatrixType.Scan:
                case TecanMatrixType.ScanArea:
                    return MatrixType.Scan;

                default:
                    // Any unmapped value, such as a new enum member, throws rather than falling
                    // back to a default type.
                    throw new ArgumentOutOfRangeException(nameof(tecanMatrixType), tecanMatrixType, null);
            }
        }
    }
}
