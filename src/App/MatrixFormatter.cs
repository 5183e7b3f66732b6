/*
 * Produces a label for a matrix by choosing a formatter from its shape: a matrix that casts to one
 * dimension goes to the indexed exporter, one that casts to two dimensions goes to the X;Y
 * formatter, and any other type raises NotSupportedException. Both helpers are built once from the
 * same context, matrix definition and index, so they share this formatter's settings.
 */
namespace App
{
    using System;

    using NormeRex.Data;
    using NormeRex.Data.Xml;

    using Xml = NormeRex.Data.Xml;

    internal class MatrixFormatter : MatrixRendererBase<NormeRex.Data.Pmc.IMatrix<double>>
    {
        private readonly Matrix1DExporter indexedFormatter;
        private readonly XyMatrixFormatter xyFormatter;

        public MatrixFormatter(ExportContext context, Xml.Matrix matrix, int index) : base(context, matrix, index)
        {
            this.indexedFormatter = new Matrix1DExporter(context, matrix, index);
            this.xyFormatter = new XyMatrixFormatter(context, matrix, index);
        }

        private Matrix1DExporter IndexedFormatter { get { return this.indexedFormatter; } }

        private XyMatrixFormatter XyFormatter { get { return this.xyFormatter; } }

        protected override string RenderPosition(NormeRex.Data.Pmc.IMatrix<double> matrix, int positionIndex)
        {
            // GetLabel hands the whole matrix to the indexed or X;Y formatter, which render the positions.
            throw new NotSupportedException();
        }

        public override string GetLabel(NormeRex.Data.Pmc.IMatrix<double> matrix)
        {
            // The 1D cast is tried first, so a matrix that both casters accept is labelled as
            // indexed values.
            var matrix1D = Matrix1DCaster.AsMatrix1D(matrix);
            if (matrix1D != null)
            {
                return this.IndexedFormatter.GetLabel(matrix1D);
            }
            else
            {
                var matrix2D = Matrix2DCaster.AsMatrix2D(matrix);
                if (matrix2D != null)
                {
                    return this.XyFormatter.GetLabel(matrix2D);
                }
                else
                {
                    // The message names the runtime type of the matrix that matched neither cast.
                    throw new NotSupportedException(string.Format("The {0} matrix type is not supported.", matrix.GetType()));
                }
            }
        }
    }
}
