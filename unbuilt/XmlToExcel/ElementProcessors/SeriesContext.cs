namespace XmlToExcel.ElementProcessors {
    /// <summary>
    /// Holds the worksheet cell locations of the chart series currently being written.
    /// </summary>
    internal class SeriesContext {

        /// <summary>
        /// Rows and columns are zero-based worksheet indices that SetNextCellLocation fills in.
        /// CreateSeriesTable makes a new instance for each series, so no location carries over from
        /// one series to the next.
        /// </summary>
        private int _currentSeriesXRow;
        private int _currentSeriesXColumn;
        /// <summary>
        /// In a vertical or hidden table, X and Y share a row and sit in adjacent columns. In a
        /// horizontal table, they share a column and sit in adjacent rows.
        /// </summary>
        private int _currentSeriesYRow;
        private int _currentSeriesYColumn;

        /// <summary>
        /// Gets or sets the current series's x value's row number.
        /// </summary>
        internal int CurrentSeriesXRow {
            get { return _currentSeriesXRow; }
            set { _currentSeriesXRow = value; }
        }

        /// <summary>
        /// Gets or sets the current series's x value's column number.
        /// </summary>
        internal int CurrentSeriesXColumn {
            get { return _currentSeriesXColumn; }
            set { _currentSeriesXColumn = value; }
        }

        /// <summary>
        /// Gets or sets the current series's y value's row number.
        /// </summary>
        internal int CurrentSeriesYRow {
            get { return _currentSeriesYRow; }
            set { _currentSeriesYRow = value; }
        }

        /// <summary>
        /// Gets or sets the current series's y value's column number.
        /// </summary>
        internal int CurrentSeriesYColumn {
            get { return _currentSeriesYColumn; }
            set { _currentSeriesYColumn = value; }
        }

    }

}
