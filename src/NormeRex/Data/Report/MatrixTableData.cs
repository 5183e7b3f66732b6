/*
 * Holds a matrix table for a report on top of ThumbPlotTableData: an int header list, rows of
 * titled cell lists, string keys and the matrix types per cell. Colour scaling is held either as
 * one scale for the whole table or as a dictionary of scales keyed by int, with four unsigned row
 * and column bounds. Every member is a plain field-backed property, so no bound is checked against
 * the row or column counts.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
    public class MatrixTableData : ThumbPlotTableData
    {
        /// <summary>
        /// Null until assigned, while the lists below start empty.
        /// </summary>
        private List<int> _header;

        private List<MatrixTableRow> _rows = new List<MatrixTableRow>();

        private List<string> _keys = new List<string>();

        private List<MatrixType> _typesInCell = new List<MatrixType>();

        /// <summary>
        /// Stored on its own and not derived from Rows. An empty Rows list does not set it, and a
        /// set flag does not clear Rows.
        /// </summary>
        private bool _isTableEmpty;

        private bool _includeThumbPlots;

        private MatrixTransformColourScale _wholeTableColourScales;

        /// <summary>
        /// Null until assigned. Keys are plain ints, with no check that they match any row or
        /// column.
        /// </summary>
        private Dictionary<int, MatrixTransformColourScale> _combinedColorScales;

        /// <summary>
        /// These bounds are unsigned, so no negative value can be stored. All four default to 0.
        /// </summary>
        private uint _colourScalesRowStart;

        private uint _colourScalesRowEnd;

        private uint _colourScalesColumnStart;

        private uint _colourScalesColumnEnd;

        public MatrixTableData()
        {
        }

        public List<int> Header
        {
            get => _header;
            set => _header = value;
        }

        public List<MatrixTableRow> Rows
        {
            get => _rows;
            set => _rows = value;
        }

        public List<string> Keys
        {
            get => _keys;
            set => _keys = value;
        }

        public List<MatrixType> TypesInCell
        {
            get => _typesInCell;
            set => _typesInCell = value;
        }

        public bool IsTableEmpty
        {
            get => _isTableEmpty;
            set => _isTableEmpty = value;
        }

        public bool IncludeThumbPlots
        {
            get => _includeThumbPlots;
            set => _includeThumbPlots = value;
        }

        public MatrixTransformColourScale WholeTableColourScales
        {
            get => _wholeTableColourScales;
            set => _wholeTableColourScales = value;
        }

        public Dictionary<int, MatrixTransformColourScale> CombinedColorScales
        {
            get => _combinedColorScales;
            set => _combinedColorScales = value;
        }

        public uint ColourScalesRowStart
        {
            get => _colourScalesRowStart;
            set => _colourScalesRowStart = value;
        }

        public uint ColourScalesRowEnd
        {
            get => _colourScalesRowEnd;
            set => _colourScalesRowEnd = value;
        }

        public uint ColourScalesColumnStart
        {
            get => _colourScalesColumnStart;
            set => _colourScalesColumnStart = value;
        }

        public uint ColourScalesColumnEnd
        {
            get => _colourScalesColumnEnd;
            set => _colourScalesColumnEnd = value;
        }
    }
}
