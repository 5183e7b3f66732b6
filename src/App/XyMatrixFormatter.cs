/*
 * Renders each point of a two-dimensional matrix position as X and Y joined by a semicolon. X uses
 * the axis 0 formatting read once in the constructor, Y uses the base class's formatting, and both
 * use the same culture.
 */
namespace App
{
    using System.Collections.Generic;
    using System.Linq;

    using NormeRex.Data;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;

    internal class XyMatrixFormatter : MatrixRowFormatter<NormeRex.Data.Pmc.Matrix2D<double>>
    {
        private readonly MatrixNumericalFormatting xAxisFormatting;

        public XyMatrixFormatter(ExportContext context, NormeRex.Data.Xml.Matrix matrix, int index) : base(context, matrix, index)
        {
            this.xAxisFormatting = GetAxisFormatting(0);
        }

        private MatrixNumericalFormatting XAxisFormatting { get { return this.xAxisFormatting; } }

        protected override IEnumerable<string> GetPointStrings(NormeRex.Data.Pmc.Matrix2D<double> matrix, int position)
        {
            // The position picks one entry from the matrix's list of positions, and Select lazily
            // turns each point in it into one string.
            return ((List<Position2D<double>>)matrix)[position].Select<Point2D<double>, string>(this.FormatPoint);
        }

        private string FormatPoint(Point2D<double> point)
        {
            return StringConcatThree.Concat(DoubleFormatting.Format(point.X, XAxisFormatting, Culture), ";", DoubleFormatting.Format(point.Y, this.Formatting, Culture));
        }
    }
}
