/*
 * Reads kinetic blocks in two layouts, told apart by the label in column zero of the row just
 * below the block start. A time label means one shared time row. A temperature label means each
 * well has its own X row below its header. The detected layout drives both the header and row
 * enumerators.
 */
using Aspose.Cells;
using NormeRex.Data;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class KineticsMatrixImporter : KineticMatrixImporterBase
    {
        private const string TimeSeconds = "Time [s]";
        private const string TimeMilliseconds = "Time [ms]";
        private const string TempCelsius = "Temp. [°C]";

        /// <summary>
        /// Set by the first detection and kept afterwards, so every later block read by this
        /// instance uses the same layout.
        /// </summary>
        private DataFormattingType? FormattingType { get; set; }

        private enum DataFormattingType
        {
            SingleTimeRow,
            Interleaved,
            Unknown
        }

        public KineticsMatrixImporter(Worksheet worksheet, SupportedMeasurements measurements) : base(worksheet, measurements)
        {

        }

        protected override IHeaderCellEnumerator InitializeHeaderCellEnumerator(int row)
        {
            switch (ResolveDataFormattingType(row))
            {
                // With a single time row, headers start three rows below the block on consecutive
                // rows. With the interleaved layout, they start two rows down and every second row
                // is a header, because the step is the offset plus one.
                case DataFormattingType.SingleTimeRow: return new VerticalHeaderCellEnumerator(3, 0);
                case DataFormattingType.Interleaved: return new VerticalHeaderCellEnumerator(2, 1);
                default: throw GetUnrecognizedTypeError();
            }
        }

        protected override IRowCellEnumerator InitializeRowCellEnumerator(int row)
        {
            switch (ResolveDataFormattingType(row))
            {
                    // Single time row: X comes from the row after the block start. Interleaved: X
                    // comes from the row after each header.
                    case DataFormattingType.SingleTimeRow: return new HorizontalRowCellEnumerator(row, 1, 1, false);
                    case DataFormattingType.Interleaved: return new HorizontalRowCellEnumerator(row, 1, 1, true);
                    default: throw GetUnrecognizedTypeError();
            }
        }

        private DataFormattingType ResolveDataFormattingType(int row)
        {
            if (FormattingType.HasValue)
            {
                return FormattingType.Value;
            }

            string timesRowHeader = GetStringValue(row + 1, 0);

            switch (timesRowHeader)
            {
                case TimeSeconds:
                    FormattingType = DataFormattingType.SingleTimeRow;
                    break;
                case TempCelsius:
                    FormattingType = DataFormattingType.Interleaved;
                    break;
                default:
                    FormattingType = DataFormattingType.Unknown;
                    break;
            }

            return FormattingType.Value;
        }
    }
}
