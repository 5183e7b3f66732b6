/*
 * Draws each plate position as a cell that shows the formatted value of its point from a
 * one-dimensional matrix. Flagged points get an orange cross, and positions with no data are
 * painted white. A zero-based cell maps to a matrix index linearly as row times layout width plus
 * column, both in GetColor and in GetPoint. The cell text size is found once by growing a font
 * until a run of zeros, as long as the longest value text, fills a cell side. It is then cached
 * until the size changes. Group text is suppressed, so only values appear.
 */
using System.Drawing;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using System;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Persistence.RCI
{
    public class EndpointMatrixRenderer : LayoutRenderer
    {
        private const int BorderWidth = 1;
        private readonly Xml.NumericalFormatting numericalFormatting;
        
        /// <summary>
        /// Cached font pixel size for cell text; null means DrawText must recompute it, which
        /// happens on first draw and after every SizeChanged.
        /// </summary>
        private float? textSize = null;

        public EndpointMatrixRenderer(Matrix1D<double> matrix, Layout.LayoutDetails.Layout layout, int zPlateIndex, Xml.NumericalFormatting numericalFormatting = null)
            : base(layout, layout.GetContainerIndexByPlateIndex(zPlateIndex))
        {
            // The base receives the container index derived from this plate index, while the plate
            // index itself is kept here.
            PlateIndex = zPlateIndex;
            Matrix = matrix;
            this.numericalFormatting = numericalFormatting;

            // Drops the cached text size whenever the rendered size changes, since PositionSide
            // may then differ.
            SizeChanged += () => textSize = null;
        }

        protected Xml.NumericalFormatting NumericalFormatting => numericalFormatting;

        protected Matrix1D<double> Matrix { get; }

        protected override void DrawText(Graphics graphics, RectangleF rect, int row, int column, Font groupLabelFont, Font factorLabelFont)
        {
            if (textSize == null)
            {
                // At least 1, so the probe string below is never empty.
                int longestFactorTextLength = GetLongestFactorTextLengthOrDefault(1);

                var text = new string('0', longestFactorTextLength);
                float size = 1;
                var itemFont = new Font(FontName, size, FontStyle.Regular, GraphicsUnit.Pixel);

                // Grows the font in 0.5 px steps from 1 until the probe is at least PositionSide
                // wide; if 4.5 px is the first to reach the side, the loop ends at 4.5 and 4, the
                // last size that fit, is kept.
                while (graphics.MeasureString(text, itemFont).Width < PositionSide)
                {
                    // Each probe font is disposed before it is replaced so its handle is released.
                    itemFont.Dispose();
                    size += 0.5f;
                    itemFont = new Font(FontName, size, FontStyle.Regular, GraphicsUnit.Pixel);
                }
                itemFont.Dispose();

                textSize = size - 0.5f;
            }

            using (var font = new Font(FontName, textSize.Value, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                // Row and column arrive one higher than the zero-based indices GetFactorText
                // expects.
                var text = GetFactorText(row - 1, column - 1); //  Cross-reference is obtained from position 1D axis

                using (var format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                })
                using (var blackBrush = new SolidBrush(Color.Black))
                {
                    graphics.DrawString(text, font, blackBrush, rect, format);
                }
            }
        }

        protected override void DrawFlagged(Graphics graphics, RectangleF rect, int row, int column)
        {
            var point = GetPoint(row - 1, column - 1); //  Cross-reference is obtained from position 1D axis

            // Unused positions and missing points come back as null, so nothing is drawn for them.
            if (point == null || point.IsFlagged == false)
            {
                return;
            }

            using (var pen = new Pen(Color.DarkOrange, 4))
            {
                // Two diagonals inset by 2 px form a cross over the cell.
                graphics.DrawLine(pen, rect.Left + 2, rect.Top + 2, rect.Left + rect.Width - 2, rect.Top + rect.Height - 2);
                graphics.DrawLine(pen, rect.Left + rect.Width - 2, rect.Top + 2, rect.Left + 2, rect.Top + rect.Height - 2);
            }
        }

        protected override string GetGroupText(int zRow, int zCol)
        {
            //  Group/treatment names too long
            return string.Empty;
        }

        protected override string GetFactorText(int zRow, int zCol)
        {
            Point1D<double> point = GetPoint(zRow, zCol);

            if (point == null)
            {
                return string.Empty;
            }

            return GetPointText(point);
        }

        /// <summary>
        /// Empty for a point without a value; otherwise formatted with this renderer's numerical
        /// formatting, or four significant figures when none was given.
        /// </summary>
        private string GetPointText(Point1D<double> point)
        {
            var text = string.Empty;
            if (point != null && point.HasValue)
            {
                text = HeatmapScaleRenderer.GetDoubleFormatedText(point.Value, NumericalFormatting);
            }

            return text;
        }

        /// <summary>
        /// Only the first point of each entry that has points is measured; an empty matrix yields
        /// defaultLength, and the result is never below it.
        /// </summary>
        protected override int GetLongestFactorTextLengthOrDefault(int defaultLength = 0) {

            //  Get the longest value
            return Math.Max(Matrix.Where(p => p.HasPoints)
                                  .Select(p => GetPointText(p.First()).Length)
                                  .DefaultIfEmpty(defaultLength)
                                  .Max(), defaultLength);
        }

        protected override int GetLongestGroupTextLength()
        {
            return 0;
        }

        protected override Color GetColor(int zRow,int zCol)
        {
            Color color = base.GetColor(zRow, zCol);

            int index = LayoutDetails.Width * zRow + zCol;    //  Linear layout (workaround as AllSamples is not filled for RCI)

            // Indices past the matrix end and entries without points are white, otherwise the base
            // colour stays; with width 12, row 1 column 3 gives index 15.
            if (Matrix == null || Matrix.Count <= index || Matrix[ index ].HasPoints == false)
            {
                //  Nothing to show
                return Color.White;
            }

            return color;
        }

        /// <summary>
        /// Returns null for positions the layout marks unused, checked before the matrix lookup,
        /// and otherwise the first point at the linear index, or null if there is none.
        /// </summary>
        protected Point1D<double> GetPoint(int zRow, int zCol)
        {
            var index = zRow * LayoutDetails.Width + zCol;

            if (LayoutDetails.GetSampleAt(ContainerIndex, zRow, zCol).IsUsed == false)
            {
                //  Don't try to show something that is not there
                return null;
            }

            var point = DataAccessHelpers.GetPosition1D(Matrix, index)
                .FirstOrDefault();

            return point;
        }
    }
}
