/*
 * Stores a mutable row and column pair for an X position and another for a Y position. All four
 * start at zero and change only through their setters, which accept any integer without checks.
 */
namespace Charting {
    internal class SeriesPosition {
        private int currentSeriesXRow;
        private int currentSeriesXColumn;
        private int currentSeriesYRow;
        private int currentSeriesYColumn;
        public SeriesPosition() {
        }
        internal int CurrentSeriesXRow {
            get => currentSeriesXRow;
            set => currentSeriesXRow = value;
        }
        internal int CurrentSeriesXColumn {
            get => currentSeriesXColumn;
            set => currentSeriesXColumn = value;
        }
        internal int CurrentSeriesYRow {
            get => currentSeriesYRow;
            set => currentSeriesYRow = value;
        }
        internal int CurrentSeriesYColumn {
            get => currentSeriesYColumn;
            set => currentSeriesYColumn = value;
        }
    }
}
