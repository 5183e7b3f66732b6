/*
 * Defines two sample table column kinds built on an IMatrixFacade, both using the matrix ID as the
 * base column identifier. MatrixColumn takes its column name from the matrix name.
 * ReportContentColumn takes a separate display name and records the report content ID and position
 * it belongs to. The derived properties read the facade on every access rather than copying its
 * values.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Core
{
    class ReportContentColumn : SampleTableColumn
    {
        readonly IMatrixFacade _matrixFacade;
        readonly string _reportContentId;
        readonly SampleTableColumnPosition _reportContentPosition;

        /// <summary>
        /// matrixFacade must be non-null, because its Id is read in the base call before the
        /// constructor body runs.
        /// </summary>
        public ReportContentColumn(IMatrixFacade matrixFacade,
                                   string name,
                                   string reportContentId,
                                   SampleTableColumnPosition reportContentPosition)
            : base(matrixFacade.Id, name)
        {
            _matrixFacade = matrixFacade;
            _reportContentId = reportContentId;
            _reportContentPosition = reportContentPosition;
        }

        public IMatrixFacade MatrixFacade => _matrixFacade;

        public string ReportContentId => _reportContentId;

        /// <summary>
        /// This is the facade's current name, which can differ from the display name passed to the
        /// constructor.
        /// </summary>
        public string MatrixName => MatrixFacade.Name;

        public SampleTableColumnPosition ReportContentPosition => _reportContentPosition;
    }

    class MatrixColumn : SampleTableColumn
    {
        readonly IMatrixFacade _matrixFacade;
        readonly bool _isVisuallyExcluded;

        public MatrixColumn(IMatrixFacade matrixFacade,
                            bool isVisuallyExcluded = false)
            : base(matrixFacade.Id, matrixFacade.Name)
        {
            _matrixFacade = matrixFacade;
            _isVisuallyExcluded = isVisuallyExcluded;
        }

        public IMatrixFacade MatrixFacade => _matrixFacade;

        public bool IsVisuallyExcluded => _isVisuallyExcluded;

        public MatrixType MatrixKind => MatrixFacade.Type;

        public MatrixFieldType FieldKind => MatrixFacade.FieldType;
    }
}
