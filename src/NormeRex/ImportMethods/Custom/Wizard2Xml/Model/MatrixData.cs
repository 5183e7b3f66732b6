using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Model
{
    /// <summary>
    /// The positions of one matrix in the order they were read, with the type of the matrix.
    /// </summary>
    public class MatrixData<T> : List<PositionData<T>>
    {
        public MatrixType MatrixType { get; }

        public MatrixData(MatrixType matrixType)
        {
            MatrixType = matrixType;
        }
    }
}
