/*
 * Wraps a MatrixDetails so that replacing it raises a change notification; its string form is that
 * of the wrapped matrix, or empty when the matrix is null.
 */
using GalaSoft.MvvmLight;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class MatrixDetailsViewModel : ObservableObject
    {
        private MatrixDetails matrix;

        public MatrixDetailsViewModel(MatrixDetails matrix)
        {
            Matrix = matrix;
        }

        public MatrixDetails Matrix
        {
            get { return matrix; }
            set { Set(ref matrix, value); }
        }

        public override string ToString()
        {
            return string.Format("{0}", Matrix);
        }
    }
}
