/*
 * Ties a typed matrix to the DataPointReference that locates it and to a display name. All three
 * values are required, and a null argument throws ArgumentNullException at construction, so
 * readers of the properties need no null checks. Only the references are fixed here.
 */
using System;
using NormeRex.Data.Pmc;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    public class MatrixData<T>
    {
        private readonly DataPointReference address;

        private readonly IMatrix<T> matrix;

        private readonly string matrixName;

        public MatrixData(DataPointReference matrixAddress, IMatrix<T> matrix, string matrixName)
        {
            this.address = matrixAddress ?? throw new ArgumentNullException(nameof(matrixAddress));
            this.matrix = matrix ?? throw new ArgumentNullException(nameof(matrix));
            this.matrixName = matrixName ?? throw new ArgumentNullException(nameof(matrixName));
        }

        public DataPointReference Address
        {
            get
            {
                return this.address;
            }
        }

        public IMatrix<T> Matrix
        {
            get
            {
                return this.matrix;
            }
        }

        public string MatrixName
        {
            get
            {
                return this.matrixName;
            }
        }
    }
}
