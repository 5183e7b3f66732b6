/*
 * Renders a smoothed spline line, up-sampled tenfold with anti-aliasing, that also carries
 * container and matrix indices and per-point flags. Visibility is handled through stroke colour:
 * the colour given at construction is kept and replaced by Transparent when hidden, and this is
 * recomputed whenever IsStrokeVisible or LineThickness changes.
 */
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Drawing.Common;
using SciChart.Charting.Model.DataSeries;
using SciChart.Data.Model;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.PointMarkers; 
using NormeRex.PlugIns.AnalysisControl;
using NormeRex.Data;

namespace Charting
{
    internal class FlaggableSplineSeries : NormeRex.Desktop.AnalysisControls.CustomSplineSeries.SplineLineRenderableSeries, IFlaggableChartSeries, NormeRex.PlugIns.AnalysisControl.IFlaggable
    {
        private int containerIndex;
        private int matrixIndex;
        private bool isInputField;
        private bool flaggingAllowed;
        /// <summary>
        /// Starts false while the constructor still applies the real colour, so the line shows
        /// until IsStrokeVisible or LineThickness is first set.
        /// </summary>
        private bool isStrokeVisible;
        private readonly System.Windows.Media.Color seriesColor;
        private IEnumerable<DataPoint> pointsInfo;

        public FlaggableSplineSeries(System.Windows.Media.Color color)
            : base()
        {
            this.seriesColor = color;
            this.Stroke = color;
            UpSampleFactor = 10;
            AntiAliasing = true;
        }


        public int ContainerIndex
        {
            get => containerIndex; set => containerIndex = value;
        }
        public int MatrixIndex
        {
            get => matrixIndex; set => matrixIndex = value;
        }
        public bool IsInputField
        {
            get => isInputField; set => isInputField = value;
        }
        public bool FlaggingAllowed
        {
            get => flaggingAllowed; set => flaggingAllowed = value;
        }

        public bool IsStrokeVisible
        {
            get => isStrokeVisible;
            set { isStrokeVisible = value; UpdateStroke(); }
        }
        public int LineThickness
        {
            get => this.StrokeThickness;
            set { StrokeThickness = value; UpdateStroke(); }
        }

        public IEnumerable<DataPoint> PointsInfo
        {
            get => pointsInfo;
            set => pointsInfo = value;
        }

        private void UpdateStroke()
        {
            // A zero thickness also hides the line, so either condition on its own makes it
            // transparent.
            if ((LineThickness == 0) || !IsStrokeVisible)
            {
                this.Stroke = System.Windows.Media.Colors.Transparent;
                return;
            }
            this.Stroke = seriesColor;

        }

        /// <summary>
        /// Adds no point: it finds the first PointsInfo entry whose X and Y exactly equal the
        /// arguments and sets its flag. If nothing matches, First throws InvalidOperationException,
        /// and a null PointsInfo also throws.
        /// </summary>
        public void AddPoint (double x, double y, bool isFlagged)
        {

            var point = PointsInfo.First(p => p.X == x && p.Y == y);
            point.IsFlagged = isFlagged;

        }

    }
}
