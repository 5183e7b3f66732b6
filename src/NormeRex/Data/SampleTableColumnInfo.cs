/*
 * Extends the base sample table column with a matrix id and an optional matrix type, both set at
 * construction and exposed read-only.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
    #region Column List

    public class SampleTableColumnInfo : SampleTableColumn
    {
        private readonly string _MatrixId;
        private readonly assayMatrixType? _MatrixType;
        /// <summary>
        /// Passes matrixName and transformClassName to the base constructor; matrixType stays null
        /// when omitted.
        /// </summary>
        public SampleTableColumnInfo(string matrixId, string matrixName, assayMatrixType? matrixType = null, ClassName? transformClassName = null)
            : base(matrixName,transformClassName)
        {
            _MatrixId = matrixId;
            _MatrixType = matrixType;
        }		

        public string MatrixId { get { return _MatrixId; } }
        public assayMatrixType? MatrixType { get { return _MatrixType; } }
    }
    
    #endregion
}
