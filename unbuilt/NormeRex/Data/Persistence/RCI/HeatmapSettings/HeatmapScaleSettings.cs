/*
 * Holds the limits and style of a heatmap's color scale and turns a value into a color. GetColor
 * scales a value to a fraction between Minimum and Maximum and asks ColorScale for the scale
 * chosen by Type and Function. AdjustFromMatrix scans one matrix of one container and sets Minimum
 * and Maximum to the range of the values found at positions the layout marks as used. It does this
 * only when AutoScale is on or the caller forces it, so calling it before GetColor makes the
 * colors span the data.
 */
using System;
using System.Drawing;
using System.Linq;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using Matrix = NormeRex.Data.Pmc.Matrix1D<double>;

namespace NormeRex.Data.Persistence.RCI.HeatmapSettings
{
    public class HeatmapScaleSettings
    {
        #region Fields
        private bool m_AutoScale;
        private ScaleFunction m_Function;
        private double m_Maximum;
        private double m_Minimum;
        private ScaleType m_Type;
        #endregion


        #region Constructors
        internal HeatmapScaleSettings()
        {

        }
        #endregion


        #region Properties
        public bool AutoScale
        {
            get { return m_AutoScale; }
            set { m_AutoScale = value; }
        }

        public ScaleFunction Function
        {
            get { return m_Function; }
            set { m_Function = value; }
        }

        public double Maximum
        {
            get { return m_Maximum; }
            set { m_Maximum = value; }
        }

        public double Minimum
        {
            get { return m_Minimum; }
            set { m_Minimum = value; }
        }

        public ScaleType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
        #endregion


        #region Methods
        internal Color GetColor(double v)
        {
            // Values outside the limits clamp to 0 or 1, so Minimum 2, Maximum 6 and v 5 give
            // 0.75. When Minimum equals Maximum and v equals both, this gives 0.
            double l = Minimum > v ? 0.0 : Maximum < v ? 1.0 : Maximum == Minimum ? 0.0 : (v - Minimum) / (Maximum - Minimum);
            return ColorScale.GetColorScale(Type, Function).GetColor(l);
        }

        /// <summary>
        /// Negative indices select the first container or matrix, and too-large ones clamp to the
        /// last, so containerIndex 7 with 3 containers picks index 2.
        /// </summary>
        internal void AdjustFromMatrix(Layout.LayoutDetails.Layout layout, Containers<double> containers, int containerIndex = -1, int matrixIndex = -1, bool forceEvenIfDisabled = false)
        {
            if (!AutoScale && !forceEvenIfDisabled) return;
            if (layout == null || containers == null || containers.Count == 0) return;
            // Starting at the infinities lets the first value found set both limits.
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            bool somethingFound = false;

            int actualContainerIndex = 0;
            int actualMatrixIndex = 0;
            if (containerIndex > -1) actualContainerIndex = Math.Min(containerIndex, containers.Count - 1);
            int cI = actualContainerIndex;
            Container<double> container = containers[cI];
            // An empty container returns at once, so the old limits stay.
            if (container.Count == 0) return;
            if (matrixIndex > -1) actualMatrixIndex = Math.Min(matrixIndex, container.Count - 1);
            int mI = actualMatrixIndex;
            Matrix matrix = container[mI].ToMatrix1D();
            if (matrix != null)
            {
                for (int wellIndex = 0; wellIndex < matrix.Count; wellIndex++)
                {
                    // Wells the layout marks as unused are skipped, so they never widen the range.
                    if (layout.GetLayoutPosition(cI, wellIndex).IsUsed)
                    {
                        Position1D<double> wellPosition = matrix[wellIndex];
                        // Only the first value of each well is read, and wells with no values are
                        // ignored.
                        if (wellPosition.Any())
                        {
                            if (!somethingFound) somethingFound = true;
                            double v = wellPosition[0].Value;
                            if (v < min) min = v;
                            if (v > max) max = v;
                        }
                    }
                }
            }
            // When no used well holds a value, the earlier limits are kept. A single value makes
            // Minimum equal Maximum, and GetColor then gives 0 for it.
            if (somethingFound)
            {
                Minimum = min;
                Maximum = max;
            }
        }
        #endregion
    }

    public enum ScaleFunction
    {
        Linear, Log10
    }

    public enum ScaleType
    {
        GreenToRed
    }
}
