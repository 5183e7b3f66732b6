using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report {
    public abstract class TableDataBase : ITableData {
        public string Id { get; set; }
        public string SheetName { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Nullable so that "not set" stays distinct from an explicit false.
        /// </summary>
        public bool? Float { get; set; }
        public bool IsEmpty { get; set; }
    }
    public class TextData : TableDataBase {
        public string Text { get; set; }
        public string Color { get; set; }
        public ReportTextStyle TextStyle { get; set; }
        public bool IsItalic { get; set; }
        public bool IsBold { get; set; }
        public int SheetTextHeight { get; set; }
    }
    public class ThumbPlotTableData : TableDataBase {
        /// <summary>
        /// Each nullable size and scale value stays null when not set, which is distinct from an
        /// explicit zero.
        /// </summary>
        public double? ThumbPlotHeight { get; set; }
        public double? ThumbPlotWidth { get; set; }
        public ThumbAutoScale? ThumbAutoScaleMaxZ { get; set; }
        public ThumbAutoScale? ThumbAutoScaleMaxY { get; set; }
        public ThumbAutoScale? ThumbAutoScaleMaxX { get; set; }
        public ThumbAutoScale? ThumbAutoScaleMinZ { get; set; }
        public ThumbAutoScale? ThumbAutoScaleMinY { get; set; }
        public ThumbAutoScale? ThumbAutoScaleMinX { get; set; }
        public double? ThumbScaleMaxZ { get; set; }
        public double? ThumbScaleMaxY { get; set; }
        public double? ThumbScaleMaxX { get; set; }
        public double? ThumbScaleMinZ { get; set; }
        public double? ThumbScaleMinY { get; set; }
        public double? ThumbScaleMinX { get; set; }
    }
    public class SampleTableData : ThumbPlotTableData {
        /// <summary>
        /// A const is copied into calling assemblies at compile time, so changing it needs those
        /// assemblies rebuilt too.
        /// </summary>
        public const string EvaluatorFilterVariable = "x";

        public int ZContainerIndex { get; set; }
        /// <summary>
        /// New tables include a header row and use vertical orientation unless set otherwise.
        /// </summary>
        public bool IncludeHeader { get; set; } = true;
        public BaseReportElementWithIdElementAlignment? ElementAlignment { get; set; }
        public bool AutoFitExcel { get; set; }
        public List<Row> Rows { get; set; } = new List<Row>();
        public List<Header> ColumnHeaders { get; set; } = new List<Header>();
        public RepOrientation RepOrientation { get; set; } = RepOrientation.Vertical;
        public string[] Notes { get; set; }
        /// <summary>
        /// The leading fixed columns: sample, sample number and positions. A blank sample or
        /// positions name leaves that column out; the sample number column is shown only when
        /// IncludeSampleNumberColumn is set.
        /// </summary>
        public string SampleColumnName { get; set; } = MatrixTransform.TransformConstants.SampleColumnName;
        public string SampleNumberColumnName { get; set; } = MatrixTransform.TransformConstants.SampleNumberColumnName;
        public string PositionsColumnName { get; set; } = MatrixTransform.TransformConstants.PositionsColumnName;
        public bool IncludeSampleNumberColumn { get; set; }
        /// <summary>
        /// One entry per configured column, counted from the first column after the fixed ones; a
        /// null entry keeps that column's default formatting.
        /// </summary>
        public List<MatrixConditionalFormatting> ConditionalFormattings { get; set; } = new List<MatrixConditionalFormatting>();
        /// <summary>
        /// Zero-based index of the column the row filters read; null means no filtering. A set
        /// SelectedFilterColumnName takes precedence and resolves the index from the header names.
        /// </summary>
        public int? FilterRowsByColumnIndex { get; set; }
        public string SelectedFilterColumnName { get; set; }
        public bool FilterColumnHide { get; set; }
        public string FilterRows { get; set; }
        public string FilterRowsRegularExpression { get; set; }
        /// <summary>
        /// Evaluated by SimpleEvaluator with the cell value in the variable EvaluatorFilterVariable.
        /// </summary>
        public string FilterRowsNumericExpression { get; set; }
        public ISimpleEvaluator SimpleEvaluator { get; set; }
        public bool IsFilterRowsSpecified => !string.IsNullOrEmpty(FilterRows);
        public bool IsFilterRowsRegularExpressionSpecified => !string.IsNullOrEmpty(FilterRowsRegularExpression);
        public bool IsFilterRowsNumericExpressionSpecified => !string.IsNullOrEmpty(FilterRowsNumericExpression);
        public bool IsAtLeastOneFilterRowSpecified =>
            IsFilterRowsSpecified || IsFilterRowsRegularExpressionSpecified || IsFilterRowsNumericExpressionSpecified;
        /// <summary>
        /// Zero-based index of the column the rows are sorted by; null leaves the row order as is.
        /// </summary>
        public int? OrderByColumnIndex { get; set; }
        public bool OrderByDescending { get; set; }
        /// <summary>
        /// Maximum number of rows; zero or less means no limit.
        /// </summary>
        public int LimitRows { get; set; }
        public bool HasNotes {
            get {
                // When Notes is null the lifted comparison is null rather than true, so this
                // returns false for both null and empty arrays.
                return Notes?.Length > 0;
            }
        }
        public class Row {
            public Row() { }
            public Row(int cellCount) {
                // Enumerable.Range(1, cellCount) yields cellCount items, so 3 gives three separate
                // Cell instances; 0 gives an empty list and a negative count throws
                // ArgumentOutOfRangeException.
                Cells = Enumerable.Range(1, cellCount).Select(_ => new Cell()).ToList();
            }
            public string BackgroundColor { get; set; }
            public List<Cell> Cells { get; set; } = new List<Cell>();
            public bool IsBold { get; set; }
        }
        public class Header {
            public string HeaderName { get; set; }
            public bool FormatAsText { get; set; }
            public bool AutoFit { get; set; }
            public bool IsHidden { get; set; }
            public MatrixTransformColourScale ColorScales { get; set; }
            public MatrixConditionalFormatting ConditionalFormatting { get; set; }
        }
    }
    public class GeneralTableData : TableDataBase {
        public class Cell {
            /// <summary>
            /// The value is fixed at construction, so editing a cell means replacing it in its row.
            /// </summary>
            private readonly string _value;
            public Cell(string value) {
                _value = value;
            }
            public string Value { get => _value; }
        }
        public class Row {
            public Row() { }
            private readonly List<Cell> _cells = new List<Cell>();

            public List<Cell> Cells { get => _cells; }
        }
        /// <summary>
        /// Header and Rows have no setters, so callers can only fill these instances and never
        /// replace them; the header row is kept apart from Rows.
        /// </summary>
        private readonly Row _header = new Row();
        public Row Header { get => _header; }
        private readonly List<Row> _rows = new List<Row>();

        public List<Row> Rows { get => _rows; }
    }
    public class TransformContentData : TableDataBase {
        public List<ITableData> Items { get; set; }
    }
}
