/*
 * Describes a report evaluation table: table-level layout flags and header texts, plus a list of
 * nested Row objects, one per result line. Each Row holds its column texts, an error flag, a
 * style, a highlight flag and an optional stock image for the result. The Resolved properties give
 * fixed header texts when the stored headers are null. The Include and bold flags are stored as
 * given, with no checks between them.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
    public class EvaluationTableData : TableDataBase
    {
        public class Row
        {
            private string _firstColumn;

            private string _description;

            private string _expression;

            private string _result;

            /// <summary>
            /// Stored apart from Result. Nothing ties the flag to the result text.
            /// </summary>
            private bool _isError;

            private ReplicateStyle _style;

            private bool _highlightRow;

            /// <summary>
            /// Null means the row shows no stock image for its result.
            /// </summary>
            private StockImageType? _resultStockImage;

            public Row()
            {
            }

            public string FirstColumn
            {
                get => _firstColumn;
                set => _firstColumn = value;
            }

            public string Description
            {
                get => _description;
                set => _description = value;
            }

            public string Expression
            {
                get => _expression;
                set => _expression = value;
            }

            public string Result
            {
                get => _result;
                set => _result = value;
            }

            public bool IsError
            {
                get => _isError;
                set => _isError = value;
            }

            public ReplicateStyle Style
            {
                get => _style;
                set => _style = value;
            }

            public bool HighlightRow
            {
                get => _highlightRow;
                set => _highlightRow = value;
            }

            public StockImageType? ResultStockImage
            {
                get => _resultStockImage;
                set => _resultStockImage = value;
            }
        }

        /// <summary>
        /// Null when no alignment was set.
        /// </summary>
        private BaseReportElementWithIdElementAlignment? _elementAlignment;

        private bool _includeFirstColumn;

        private bool _includeHeader;

        private bool _includeDescription;

        private bool _includeExpression;

        private string _headerDescription;

        private string _headerResults;

        private string _firstColumnHeader;

        private bool _firstColumnIsBold;

        private bool _descriptionColumnIsBold;

        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        private MatrixConditionalFormatting _matrixConditionalFormatting;

        /// <summary>
        /// Starts as an empty list, so rows can be added to a new object at once. The setter can
        /// still replace it with null.
        /// </summary>
        private List<Row> _rows = new List<Row>();

        public EvaluationTableData()
        {
        }

        public BaseReportElementWithIdElementAlignment? ElementAlignment
        {
            get => _elementAlignment;
            set => _elementAlignment = value;
        }

        public bool IncludeFirstColumn
        {
            get => _includeFirstColumn;
            set => _includeFirstColumn = value;
        }

        public bool IncludeHeader
        {
            get => _includeHeader;
            set => _includeHeader = value;
        }

        public bool IncludeDescription
        {
            get => _includeDescription;
            set => _includeDescription = value;
        }

        public bool IncludeExpression
        {
            get => _includeExpression;
            set => _includeExpression = value;
        }

        /// <summary>
        /// Falls back only on null. HeaderDescription null gives "Description", while an empty
        /// string is returned as is.
        /// </summary>
        public string HeaderDescriptionResolved
        {
            get
            {
                return HeaderDescription ?? "Description";
            }
        }

        public string HeaderDescription
        {
            get => _headerDescription;
            set => _headerDescription = value;
        }

        /// <summary>
        /// Same rule as the description header. HeaderResults null gives "Results", and any
        /// non-null text, even empty, is kept.
        /// </summary>
        public string HeaderResultsResolved
        {
            get
            {
                return HeaderResults ?? "Results";
            }
        }

        public string HeaderResults
        {
            get => _headerResults;
            set => _headerResults = value;
        }

        /// <summary>
        /// Has no resolved fallback like the two headers above, so it stays null until set.
        /// </summary>
        public string FirstColumnHeader
        {
            get => _firstColumnHeader;
            set => _firstColumnHeader = value;
        }

        public bool FirstColumnIsBold
        {
            get => _firstColumnIsBold;
            set => _firstColumnIsBold = value;
        }

        public bool DescriptionColumnIsBold
        {
            get => _descriptionColumnIsBold;
            set => _descriptionColumnIsBold = value;
        }

        public MatrixConditionalFormatting MatrixConditionalFormatting
        {
            get => _matrixConditionalFormatting;
            set => _matrixConditionalFormatting = value;
        }

        public List<Row> Rows
        {
            get => _rows;
            set => _rows = value;
        }
    }
}
