/*
 * Renders a three-dimensional matrix as text: first a header line from the header writer, then one
 * line for each non-empty position with its identifier and the Z value of each point.
 */
using System;
using System.Linq;
using NormeRex.Data.Pmc;
using System.Text;

namespace App
{
    using NormeRex.Data;

    internal class Matrix3DExporter : MatrixRendererBase<Matrix3D<double>>
    {
        public Matrix3DExporter(ExportContext context, NormeRex.Data.Xml.Matrix matrix, int matrixIndex) : base(context, matrix, matrixIndex)
        {
        }

        public override string GetLabel(Matrix3D<double> matrix)
        {
            ValidatePositions(matrix);
            var header = new Matrix3DHeaderWriter(matrix, Culture).BuildHeader();
            // An empty header means the matrix has no positions or none holds a full
            // width-by-height set of points, so it cannot be labelled.
            if (string.IsNullOrEmpty(header))
            {
                throw new ArgumentException("The matrix " + Matrix.Id + " has no header.");
            }
            var result = new StringBuilder();
            result.AppendLine(header);
            result.Append(RenderAllPositions(matrix));

            return result.ToString();
        }

        protected override string RenderPosition(Matrix3D<double> matrix, int positionIndex)
        {
            var position = matrix[positionIndex];
            // An empty position returns an empty string, so it adds no line to the output.
            return position.Count == 0 ? string.Empty : GetPositionId(positionIndex) + " " + JoinTokens(position.Select(FormatPoint)) + Environment.NewLine;
        }

        private string FormatPoint(Point3D<double> point)
        {
            return point.HasValue ? 
                NormeRex.Data.DoubleFormatting.Format(point.Z, this.Formatting, Culture) : "-";
        }
    }
}
