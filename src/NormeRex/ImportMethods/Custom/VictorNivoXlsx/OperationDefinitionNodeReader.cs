/*
 * Reads an operation header and then the matrix name from the rows between that header and the
 * operation's data. After the base reader accepts the header, the header rows are skipped and name
 * text is read until the injected data reader matches a row. The row reached is passed to the
 * definition node together with the name. Spectrum operations search for a wavelength row instead
 * of reading text lines. Every other type falls back to the detection technology name when no text
 * is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx {
    internal class OperationDefinitionNodeReader : OperationHeaderNodeReader {
        private const string DefaultSpectrumMatrixName = "Spectrum";

        /// <summary>
        /// A line ends at the first cell exactly equal to one of these words; the comparison is
        /// case-sensitive.
        /// </summary>
        private static readonly string[] _keywords = {
            "Well", "Cycle", "Plate", "Barcode"
        };

        /// <summary>
        /// Used only to find where the data block starts, which bounds the rows scanned for the
        /// name.
        /// </summary>
        private readonly INodeReader _dataReader;

        public OperationDefinitionNodeReader(NodeWorksheet nodeWorksheet, INodeReader dataReader) : base(nodeWorksheet) {
            _dataReader = dataReader;
        }

        public override bool TryParse(int row, out NodeBase node) {
            if (!base.TryParse(row, out node) || !(node is OperationHeaderNode headerNode)) {
                return false;
            }

            // row now points past the header rows, and ReadMatrixName moves it on to the last row
            // it consumed.
            row = OperationHeaderParser.SkipHeaderRows(Worksheet, row);
            string matrixName = ReadMatrixName(headerNode.Details, ref row);

            node = new OperationDefinitionNode(headerNode, row, matrixName);

            return true;
        }

        private string ReadMatrixName(OperationDetails details, ref int row) {
            // Kinetics, Z-focus scan and all other types read the multi-line name and fall back to
            // the technology. Spectrum reads a wavelength and falls back to "Spectrum".
            switch (details.Type) {
                case MeasurementType.Kinetics: {
                    return GetValueOrTechnology(ReadMultilineMatrixName(ref row), details);
                }
                case MeasurementType.ZFocusScan:
                    return GetValueOrTechnology(ReadMultilineMatrixName(ref row), details);
                case MeasurementType.Spectrum: {
                    return GetValueOrDefault(ReadSpectrumMatrixName(ref row), DefaultSpectrumMatrixName);
                }
                default: {
                    return GetValueOrTechnology(ReadMultilineMatrixName(ref row), details);
                }
            }
        }

        private static string GetValueOrTechnology(string value, OperationDetails details) {
            return GetValueOrDefault(value, $"{details.Technology}");
        }

        private static string GetValueOrDefault(string value, string defaultValue) {
            return !string.IsNullOrEmpty(value) ? value : defaultValue;
        }

        private string ReadSpectrumMatrixName(ref int currentRow) {
            // Only Well sheets are searched; anywhere else, null makes the caller use "Spectrum".
            if (WorksheetType != WorksheetType.Well) {
                return null;
            }

            // Scanning starts below the current row, and currentRow is left unchanged if no row
            // qualifies.
            int lookAheadRow = currentRow + 1;

            // Loops until the data reader matches or the last data row of the sheet is passed.
            while (lookAheadRow <= Worksheet.Cells.MaxDataRow && !_dataReader.IsMatch(lookAheadRow)) {
                string text = GetCellValue(lookAheadRow, 0);

                // The first row whose column 0 passes IsValidName supplies the name from its first
                // non-empty chunk at column 1 or later; a chunk of 450 gives "450nm", and
                // currentRow moves to that row.
                if (SpectrumExtensions.IsValidName(text)) {
                    string result = ReadFirstValidChunk(lookAheadRow);
                    currentRow = lookAheadRow;

                    return $"{result}nm";
                }

                lookAheadRow += 1;
            }

            return null;
        }

        private string ReadMultilineMatrixName(ref int currentRow) {
            // Each row gives one line of chunks from column 0, joined with spaces. Blank lines are
            // dropped and the rest are joined with ". ", so rows "abc" and "def x" followed by the
            // data row give "abc. def x".
            string ReadLine(int lineRow) {
                var chunks = ReadChunksExceptKeywords(lineRow);

                return string.Join(" ", chunks);
            }

            var lines = new List<string>();

            // Unlike the spectrum search, this starts at currentRow itself, so if that row already
            // matches the data reader the name is empty and the technology name is used.
            while (currentRow <= Worksheet.Cells.MaxDataRow && !_dataReader.IsMatch(currentRow)) {
                string text = ReadLine(currentRow);

                if (!string.IsNullOrEmpty(text)) {
                    lines.Add(text);
                }

                currentRow += 1;
            }

            // Leaves currentRow on the last row examined: the row just before the data start, or
            // the sheet's last data row if no data row was found.
            currentRow -= 1;

            return string.Join(". ", lines);
        }

        private string ReadFirstValidChunk(int row) {
            return ReadChunksExceptKeywords(row, 1).FirstOrDefault(t => !string.IsNullOrEmpty(t));
        }

        private IEnumerable<string> ReadChunksExceptKeywords(int lineRow, int startCol = 0) {
            var chunks = Worksheet.ReadCells(lineRow, startCol);

            // Takes cells in order from startCol and stops at the first empty cell or keyword, so
            // nothing after a gap is read; cells abc, Well, def yield only abc.
            return chunks.TakeWhile(text => {
                return !string.IsNullOrEmpty(text) && !_keywords.Contains(text);
            });
        }
    }
}
