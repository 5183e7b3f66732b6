using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.LayoutRendering.Renderers;
using NormeRex.PlugIns.LayoutRendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace App.Heatmap
{
    /// <summary>
    ///     Renders each job's container wells as an overlay of data curves.
    /// </summary>
    internal class TrendRenderer : LayoutRenderer
    {
        private const float RimSize = 5f;

        public TrendRenderer()
            : base()
        {
        }

        /// <summary>
        ///     Verify Matrix not null.
        /// </summary>
        /// <param name="settings">Rendering settings for which to validate.</param>
        /// <exception cref="System.ArgumentNullException">When <see cref="RenderSettings.Matrix"/> is null.</exception>
        protected override void PrepareRenderSettings(RenderSettings settings)
        {
            if (settings.Matrix == null)
            {
                // This check runs before the base preparation so that CreateSeries never indexes a
                // null Matrix.
                throw new ArgumentNullException(nameof(settings.Matrix));
            }

            base.PrepareRenderSettings(settings);
        }

        /// <summary>
        ///     Draws an inner graph for the container well position.
        /// </summary>
        /// <param name="args">Renderer arguments for this image.</param>
        /// <param name="settings">Render settings for the job.</param>
        /// <param name="g">Graphics reference for the image.</param>
        /// <param name="rct">Rectangle of the well for the image.</param>
        /// <param name="plateIndex">Concatenated index to determine sub-matrix.</param>
        /// <param name="wellIndex">Well within plateIndex of sub-matrix.</param>
        /// <param name="wellFont">Font for the wells.</param>
        /// <param name="labelFont">Font for the labels.</param>
        protected override void DrawCellContent(RendererBase.LayoutMetrics args, RenderSettings settings, Graphics g, RectangleF rct, int plateIndex, int wellIndex, Font wellFont, Font labelFont)
        {
            // The series are rebuilt on every call. Each call scales a fresh set of points, so
            // scaling is never applied twice.
            var flattenedDataPoints = this.ComputeDataPoints(settings, args.PositionSize);

            // plateIndex and wellIndex are 1-based. For example, plateIndex 2 with layout width 12
            // and wellIndex 3 gives 12 + 2 = 14.
            int index = ((plateIndex - 1) * settings.LayoutDetails.Width) + wellIndex - 1;
            // Wells whose matrix item has no points have no entry, so they get no chart.
            if (!flattenedDataPoints.ContainsKey(index))
            {
                return;
            }

            // RimSize is taken off each side. A PositionSize of 40 gives a 30 pixel chart, which
            // matches the size ComputeScaledPoints scales into.
            float gridSize = args.PositionSize - 10f;

            var dataPoint = flattenedDataPoints[index];
            using (var pen = new Pen(Color.Black, 0.66f))
            using (var brush = new SolidBrush(dataPoint.Color))
            {
                // The container restores the translation and smoothing mode, so later cells are
                // not offset.
                var originalState = g.BeginContainer();

                g.TranslateTransform(rct.Left + RimSize, rct.Top + RimSize);
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.FillRectangle(brush, 0f, 0f, gridSize, gridSize);
                // DrawLines needs at least two points, so a well with one reading shows only its
                // fill.
                if (dataPoint.Points.Count > 1)
                {
                    g.DrawLines(pen, dataPoint.Points.ToArray());
                }

                using (var blackPen = new Pen(Color.DimGray, 0.5f))
                {
                    g.DrawRectangle(blackPen, 0f, 0f, gridSize, gridSize);
                }

                g.EndContainer(originalState);
            }
        }

        /// <summary>
        ///     Draws a special icon for the well if it is flagged.
        /// </summary>
        /// <param name="args">Renderer arguments for this image.</param>
        /// <param name="settings">Render settings for the job.</param>
        /// <param name="g">Graphics reference for the image.</param>
        /// <param name="rct">Rectangle of the well for the image.</param>
        /// <param name="plateIndex">Concatenated index to determine sub-matrix.</param>
        /// <param name="wellIndex">Well within plateIndex of sub-matrix.</param>
        protected override void DrawCellOverlay(RendererBase.LayoutMetrics args, RenderSettings settings, Graphics g, RectangleF rct, int plateIndex, int wellIndex)
        {
            var flattenedDataPoints = this.ComputeDataPoints(settings, args.PositionSize);

            int index = ((plateIndex - 1) * settings.LayoutDetails.Width) + wellIndex - 1;
            if (!flattenedDataPoints.ContainsKey(index))
            {
                return;
            }

            // The cross runs corner to corner, 2 pixels inside the well rectangle, and is drawn
            // over the chart.
            if (flattenedDataPoints[index].IsFlagged)
            {
                using (var pen = new Pen(Color.DarkOrange, 4f))
                {
                    g.DrawLine(pen, rct.Left + 2, rct.Top + 2, rct.Left + rct.Width - 2, rct.Top + rct.Height - 2);
                    g.DrawLine(pen, rct.Left + rct.Width - 2, rct.Top + 2, rct.Left + 2, rct.Top + rct.Height - 2);
                }
            }
        }

        /// <summary>
        ///     Determines known color fill for a well location. Always White.
        /// </summary>
        /// <param name="settings"><see cref="RenderSettings"/> for the rendering.</param>
        /// <param name="runAssayIndex">Index of the assay to get well points for.</param>
        /// <param name="wellIndex">Well point array index to get.</param>
        /// <returns>Color for the well filling.</returns>
        protected override Color GetCellColor(RenderSettings settings, int runAssayIndex, int wellIndex)
        {
            // The trend fill comes from each series' colour in DrawCellContent, not from this
            // method.
            return Color.White;
        }

        /// <summary>
        ///     Scale the data points to fit within the image bound.
        /// </summary>
        /// <param name="settings">Render settings for the job.</param>
        /// <param name="wellSize">Size of a well so the scaling fits within the bounds.</param>
        /// <returns>Dictionary of scaled points and color info for rendering.</returns>
        private Dictionary<int, TrendSeries> ComputeDataPoints(RenderSettings settings, float wellSize)
        {
            var dataPoints = this.CreateSeries(settings);
            // The points are scaled in place inside the dictionary that CreateSeries just built.
            ComputeScaledPoints(dataPoints, wellSize);

            return dataPoints;
        }

        /// <summary>
        ///     Get all the data points for plot rendering.
        /// </summary>
        /// <param name="settings">Render settings for the job.</param>
        /// <returns>Dictionary of data points and color info for rendering.</returns>
        internal Dictionary<int, TrendSeries> CreateSeries(RenderSettings settings)
        {
            var dataPoints = new Dictionary<int, TrendSeries>();

            // Get actual sample set for current container being rendered.
            var matrix = this.GetLayout(settings).Containers[settings.ContainerIndex].Positions
                                 .ToArray();

            // Iterate through the matrix for that container.
            for (int index = 0; index < matrix.Length; index++)
            {
                if (!matrix[index].IsUsed)
                {
                    continue;
                }

                // settings.Matrix is indexed by position in the full container grid, as the
                // layout is.
                var matrixItem = settings.Matrix[index];
                if (matrixItem.HasPoints)
                {
                    var point = new TrendSeries
                    {
                        Color = this.GetSampleColor(settings, matrix[index]),
                    };

                    var assayContainerPoints = matrixItem.AsEnumerable().ToArray();
                    for (int i = 0; i < assayContainerPoints.Length; i++)
                    {
                        var pt = assayContainerPoints[i];
                        // Flagged and valueless readings are dropped, but X stays at the reading's
                        // position i + 1, so a gap widens the segment instead of shifting later
                        // readings.
                        if (pt.HasValue && !pt.IsFlagged)
                        {
                            point.Points.Add(new PointF(i + 1, (float)pt.GetValue<double>()));
                        }
                    }

                    // The well-level flag drives the orange cross. This is separate from the
                    // per-reading flags skipped above.
                    point.IsFlagged = matrixItem.IsFlagged;

                    // Keys are positions in the full container grid, which is the same index that
                    // DrawCellContent computes.
                    dataPoints.Add(index, point);
                }
            }

            return dataPoints;
        }

        /// <summary>
        ///     Scales a dictionary of data points so they fit in a given well size.
        /// </summary>
        /// <param name="dataPoints">Collection of plot points.</param>
        /// <param name="wellSize">Size of a well to ensure the plot fits.</param>
        private static void ComputeScaledPoints(Dictionary<int, TrendSeries> dataPoints, float wellSize)
        {
            const float Border = 5f;

            // If no well has two points, nothing is scaled and no lines are drawn anyway.
            // Otherwise one series holds two distinct X values, so xMax is greater than xMin and
            // the X ratio never divides by zero.
            if (dataPoints.All(x => x.Value.Points.Count < 2))
            {
                return;
            }

            // Both axes are scaled across all wells together, so the curves can be compared
            // between wells.
            var allXValues = dataPoints.SelectMany(x => x.Value.Points).Select(y => y.X).ToList();
            var allYValues = dataPoints.SelectMany(x => x.Value.Points).Select(y => y.Y).ToList();

            float xMax = allXValues.Max();
            float xMin = allXValues.Min();
            float yMax = allYValues.Max();
            float yMin = allYValues.Min();

            float relativeSize = wellSize - (2 * Border);
            // When every Y is equal, the ratio is 0 and all points sit on the bottom edge instead
            // of dividing by zero.
            float ySizeToHeightRatio = yMax > yMin ? relativeSize / (yMax - yMin) : 0f;
            float xSizeToWidthRatio = relativeSize / (xMax - xMin);

            var innerWellSize = wellSize - (Border * 2);
            foreach (var dataPoint in dataPoints.Values)
            {
                for (int i = 0; i < dataPoint.Points.Count; i++)
                {
                    // Y is flipped because GDI+ y grows downward. For example, wellSize 30 gives
                    // 20 pixels; with Y from 0 to 10, Y = 10 maps to 20 - 20 = 0, which is the
                    // top, and Y = 0 maps to 20, which is the bottom.
                    dataPoint.Points[i] = new PointF((dataPoint.Points[i].X - xMin) * xSizeToWidthRatio,
                                                      innerWellSize - ((dataPoint.Points[i].Y - yMin) * ySizeToHeightRatio));
                }
            }
        }

        /// <summary>
        ///     Used for plotting chart lines.
        /// </summary>
        internal class TrendSeries
        {
            private bool isFlagged;
            private Color fillColor = Color.White;
            /// <summary>
            /// The list is never replaced; ComputeScaledPoints overwrites its entries in place.
            /// </summary>
            private readonly List<PointF> points = new List<PointF>();

            /// <summary>
            ///     Gets or sets the fill color for the well.
            /// </summary>
            public Color Color
            {
                get { return this.fillColor; }
                set { this.fillColor = value; }
            }

            /// <summary>
            ///     Gets the collection of points for a well.
            /// </summary>
            public List<PointF> Points
            {
                get { return this.points; }
            }

            /// <summary>
            ///     Gets or sets a flag that the well was flagged.
            /// </summary>
            public bool IsFlagged
            {
                get { return this.isFlagged; }
                set { this.isFlagged = value; }
            }
        }
    }
}
