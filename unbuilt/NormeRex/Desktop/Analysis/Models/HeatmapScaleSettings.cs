/*
 * Holds the range, scale type and function used to colour heatmap cells, and raises ScaleChanged
 * when any of these changes. GetTemperature maps a data value onto the range and turns it into a
 * colour. AdjustSettings can reset the range from the values of one matrix when auto-scaling is
 * on. The container and matrix indexes are remembered between AdjustSettings calls, so later calls
 * can omit them.
 */
using System;
using System.Linq;
using System.Windows.Media;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;

namespace NormeRex.Desktop.Analysis.Models
{
    public class HeatmapScaleSettings
    {
        /// <summary>
        /// This is the tolerance for the Minimum and Maximum setters. A change of 0.001 or less is
        /// ignored and raises no event. Example: setting 10.0005 when 10 is stored changes nothing.
        /// </summary>
        private const double Zero = 0.001;
        private double _minimum;
        private double _maximum;
        private ScaleType _type;
    	private ScaleFunction _function;
        private bool _autoScale;

        public HeatmapScaleSettings()
        {
        }

        public double Minimum
        {
            get
            {
                return this._minimum;
            }

            set
            {
                // The comparison is strict, so a difference of exactly 0.001 is also ignored.
                if (!(Math.Abs(this._minimum - value) > Zero))
                {
                    return;
                }

                this._minimum = value;
                this.OnScaleChanged();
            }
        }

        public double Maximum
        {
            get
            {
                return _maximum;
            }

            set
            {
                if (!(Math.Abs(this._maximum - value) > Zero))
                {
                    return;
                }

                this._maximum = value;
                this.OnScaleChanged();
            }
        }

        public ScaleType Type
        {
            get
            {
                return this._type;
            }

            set
            {
                if (this._type == value)
                {
                    return;
                }

                this._type = value;
                this.OnScaleChanged();
            }
        }

		public ScaleFunction Function
		{
			get
			{
				return this._function;
			}

			set
			{
				if (this._function == value)
				{
					return;
				}

				this._function = value;
				this.OnScaleChanged();
			}
		}

        /// <summary>
        /// Unlike the other settings, changing this flag raises no ScaleChanged event, because it
        /// only decides whether AdjustSettings does anything.
        /// </summary>
        public bool AutoScale
        {
            get
            {
                return this._autoScale;
            }

            set
            {
                this._autoScale = value;
            }
        }

        public event EventHandler ScaleChanged;

        /// <summary>
        /// Both indexes start at 0 and keep the last value chosen by AdjustSettings.
        /// </summary>
        private int matrixIndex;
        private int containerIndex;

        private void OnScaleChanged()
        {
            if (this.ScaleChanged != null)
            {
                this.ScaleChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// returns a color value for a protocol data value
        /// the color is calculated based on the current scale settings
        /// </summary>
        /// <param name="value">protocol data value</param>
        /// <returns>a color value, values out of range are clamped to the scale ends</returns>
        public Color GetTemperature(double value)
        {
            // Maps the value onto 0..1, and values outside the range are clamped. Example: with
            // Minimum 10 and Maximum 30, a value of 25 gives 0.75. If Minimum equals Maximum and
            // the value equals both, the result is 0.
            double temp = this.Minimum > value ? 0 :
                this.Maximum < value ? 1 : this.Maximum == this.Minimum ? 0 : (value - this.Minimum) / (this.Maximum - this.Minimum);

            // A colour calculator is chosen for the current type and function, and the 0..1
            // fraction is then converted to RGB.
            return ScaleToColor.Factory(this.Type, this.Function).GetRGB(temp);
        }

        public void AdjustSettings(
            Layout layout,
            Containers<double> containers,
            int containerIndex = -1,
            int matrixIndex = -1,
            bool force = false)
        {
            // Callers can pass force to recompute the range even when AutoScale is off.
            if (!this.AutoScale && !force)
            {
                return;
            }

            if (layout == null || containers == null)
            {
                return;
            }

            // Starting at the infinities lets the first value found replace both bounds. If no
            // used position holds a value, these infinities are stored as the range.
            var minimum = double.PositiveInfinity;
            var maximum = double.NegativeInfinity;
            var anyAssigned = false;

            if (containers.Count == 0)
            {
                return;
            }

            // A negative index keeps the stored one. The index is capped at the last container.
            this.containerIndex = Math.Min(containerIndex > -1 ? containerIndex : this.containerIndex,
                                      containers.Count - 1);

            // Example: with 3 containers, a request for index 5 becomes 2, and -1 with a stored
            // index of 1 keeps 1.
            var matrix = containers[this.containerIndex];

            if (matrix.Count == 0)
            {
                return;
            }

            // This follows the same rule as the container index, clamped to the matrices in the
            // chosen container.
            this.matrixIndex = Math.Min(matrixIndex > -1 ? matrixIndex : this.matrixIndex, matrix.Count - 1);

            var matrix1D = matrix[this.matrixIndex].As1D();

            if (matrix1D != null)
            {
                for (var index = 0; index < matrix1D.Count; index++)
                {
                    // The layout is looked up by container and position, and positions it marks as
                    // unused are left out of the range.
                    LayoutPosition lp = layout.GetLayoutPosition(this.containerIndex, index);
                    if (!lp.IsUsed) continue;

                    Position1D<double> position1D = matrix1D[index];
                    if (!position1D.Any()) continue;
                    if (!anyAssigned)
                    {
                        anyAssigned = true;
                    }

                    // Only the first value stored at a position takes part in the range.
                    double value = position1D[0].Value;
                    if (value < minimum)
                    {
                        minimum = value;
                    }
                    if (value > maximum)
                    {
                        maximum = value;
                    }
                }
            }
            // Writing the fields directly skips the setter tolerance, so ScaleChanged is raised
            // once even when the range has not moved.
            this._minimum = minimum;
            this._maximum = maximum;
            this.OnScaleChanged();
        }
    }
}
