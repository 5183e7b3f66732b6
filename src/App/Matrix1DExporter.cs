/*
 * Builds the text for each position of a one-dimensional matrix as one formatted string per point,
 * leaving row assembly and point formatting to the base class.
 */
using System.Collections.Generic;
using System.Linq;

namespace App
{
    internal class Matrix1DExporter : MatrixRowFormatter<NormeRex.Data.Pmc.Matrix1D<double>>

    {
        public Matrix1DExporter(ExportContext context, NormeRex.Data.Xml.Matrix matrix, int matrixIndex) : base(context, matrix, matrixIndex)
        {
        }

        protected override IEnumerable<string> GetPointStrings(NormeRex.Data.Pmc.Matrix1D<double> matrix, int positionIndex)
        {
            return matrix[positionIndex].Select(FormatPoint);
        }
    }
}
