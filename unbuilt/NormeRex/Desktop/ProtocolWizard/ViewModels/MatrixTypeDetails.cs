/*
 * Pairs a matrix's details with an integer index so the protocol wizard can bind them as one item,
 * set once through the constructor.
 */
using GalaSoft.MvvmLight;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public class MatrixTypeDetails : ViewModelBase
    {
        #region fields

        private MatrixDetails _matrix;
        private int _index;

        #endregion

        #region constructors

        public MatrixTypeDetails(int index, MatrixDetails matrix)
        {
            Matrix = matrix;
            Index = index;
        }

        #endregion public

        #region public properties

        public MatrixDetails Matrix
        {
            get { return _matrix; }
            // The setters raise no property-change notification, so later changes do not refresh
            // bound views.
            set { _matrix = value; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }
        #endregion
    }
}
