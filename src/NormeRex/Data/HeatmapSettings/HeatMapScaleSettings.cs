/*
 * Turns a number into a heat-map color. HeatmapScaleSettings normalizes a value into the 0 to 1
 * range between Minimum and Maximum, then passes it to a shared mapper chosen by Function, which
 * blends green through yellow to red. AdjustSettings can recompute Minimum and Maximum from matrix
 * data, but only when AutoScale or force is set. Changing Minimum, Maximum, Type or Function
 * raises ScaleChanged.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Data.HeatmapSettings
{
    /// <summary>
    /// Maps a relative value in the 0 to 1 range to a color; the two subclasses differ only in how
    /// they bend the value before the shared blend.
    /// </summary>
    public abstract class ColorScaleMapperBase
    {
        public abstract Color Convert(double relativeValue);

        private static readonly Lazy<LinearMapper> _linearScaleMapper = new Lazy<LinearMapper>();
        private static readonly Lazy<LogMapper> _logarithmicScaleMapper = new Lazy<LogMapper>();

        /// <summary>
        /// Returns the lazily created linear or logarithmic mapper, shared by all callers; any
        /// other function value throws NotSupportedException.
        /// </summary>
        public static ColorScaleMapperBase GetScaler(ScaleType type, MatrixViewHeatMapScaleFunction function)
        {
            if (function == MatrixViewHeatMapScaleFunction.Linear)
                return _linearScaleMapper.Value;
            else if (function == MatrixViewHeatMapScaleFunction.Logarithmic)
                return _logarithmicScaleMapper.Value;
            throw new NotSupportedException();
        }

        /// <summary>
        /// Moves each RGB channel from "from" toward "to" by coefficient and returns an opaque
        /// color; coefficient must stay within 0 to 1 for the results to fit a byte. Example:
        /// halfway from Green (0,128,0) to Yellow (255,255,0) gives 127.5 and 191.5, truncated to
        /// (127,191,0).
        /// </summary>
        protected Color GetLinearDiff(Color from, Color to, double coefficient)
        {
            return Color.FromArgb((byte)(from.R + coefficient * (to.R - from.R)),
                              (byte)(from.G + coefficient * (to.G - from.G)),
                              (byte)(from.B + coefficient * (to.B - from.B)));
        }

        /// <summary>
        /// Values below 0.5 run green to yellow and the rest yellow to red, with each half
        /// stretched by 2; for example, 0.75 gives coefficient 0.5 between yellow and red.
        /// </summary>
        protected Color GetGreenToRedLinearScaleColor(double relativeValue)
        {
            if (relativeValue < 0.5)
                return GetLinearDiff(Color.Green, Color.Yellow, relativeValue * 2);
            else
                return GetLinearDiff(Color.Yellow, Color.Red, (relativeValue - 0.5) * 2);
        }

        private class LinearMapper : ColorScaleMapperBase
        {
            public override Color Convert(double relativeValue)
            {
                return GetGreenToRedLinearScaleColor(relativeValue);
            }
        }

        private class LogMapper : ColorScaleMapperBase
        {
            public override Color Convert(double relativeValue)
            {
                // Lifts low values but keeps both ends fixed: 0 gives log10(1)=0, 1 gives
                // log10(10)=1, and 0.1 gives log10(1.9), about 0.28.
                relativeValue = Math.Log10(relativeValue * 9 + 1);
                return GetGreenToRedLinearScaleColor(relativeValue);
            }
        }
    }

    public class HeatmapScaleSettings: MarshalByRefObject
    {
        public HeatmapScaleSettings()
        {
        }

        private bool _autoScale;
        public bool AutoScale
        {
            get { return _autoScale; }
            set { _autoScale = value; }
        }

        private const double _epsilon = 1e-3;

        private double _minimum;
        public double Minimum
        {
            get { return _minimum; }
            set
            {
                // A change of at most _epsilon is ignored and raises no event; the negated
                // comparison also returns early when the difference is NaN.
                if (!(Math.Abs(_minimum - value) > _epsilon))
                    return;
                
                _minimum = value;
                OnScaleChanged();
            }
        }

        private double _maximum;
        public double Maximum
        {
            get { return _maximum; }
            set
            {
                if (!(Math.Abs(_maximum - value) > _epsilon))
                    return;
                
                _maximum = value;
                OnScaleChanged();
            }
        }

        private ScaleType _scaleType;
        public ScaleType Type
        {
            get { return _scaleType; }
            set
            {
                if (_scaleType == value)
                    return;

                _scaleType = value;
                OnScaleChanged();
            }
        }

        private MatrixViewHeatMapScaleFunction _scaleFunction;
        public MatrixViewHeatMapScaleFunction Function
        {
            get
            {
                return _scaleFunction;
            }
            set
            {
                if (_scaleFunction == value)
                    return;

                _scaleFunction = value;
                OnScaleChanged();
            }
        }

        public event EventHandler ScaleChanged;

        private void OnScaleChanged()
        {
            // The handler is copied to a local so that removing it between the null check and the
            // call cannot cause a null invocation.
            var scaleChanged = ScaleChanged;
            if (scaleChanged == null)
                return;
            scaleChanged(this, new EventArgs());
        }
        
        /// <summary>
        /// Values below Minimum clamp to 0 and values above Maximum clamp to 1. If Minimum equals
        /// Maximum, a value equal to both maps to 0.
        /// </summary>
        public Color GetTemperature(double value)
        {
            double scaleValue;

            // The clamping runs before the equal-bounds check, so the division never sees a zero
            // range; for example, Minimum 10, Maximum 20 and value 15 give 0.5.
            if (Minimum > value)
                scaleValue = 0;
            else if (Maximum < value)
                scaleValue = 1;
            else if (Maximum == Minimum)
                scaleValue = 0;
            else
                scaleValue = (value - Minimum) / (Maximum - Minimum);

            return ColorScaleMapperBase.GetScaler(Type, Function).Convert(scaleValue);
        }

        /// <summary>
        /// Negative indexes fall back to 0. An index past the end yields null and throws
        /// ArgumentOutOfRangeException. Only containerIndex is passed on, for the layout lookup.
        /// </summary>
        public void AdjustSettings(Layout.LayoutDetails.Layout layout, Containers<double> containers, int containerIndex = -1, int matrixIndex = -1, bool force = false)
        {
            containerIndex = containerIndex > -1 ? containerIndex : 0;
            matrixIndex = matrixIndex > -1 ? matrixIndex : 0;
            var container = containers.ElementAtOrDefault(containerIndex);
            if (container == null)
                throw new ArgumentOutOfRangeException("containerIndex");
            var matrix = container.ElementAtOrDefault(matrixIndex);
            if (matrix == null)
                throw new ArgumentOutOfRangeException("matrixIndex");
            AdjustSettings(matrix, layout, containerIndex: containerIndex, force: force);
        }

        public void AdjustSettings(IMatrix<double> matrix, NormeRex.Data.Layout.LayoutDetails.Layout layout, int containerIndex, bool force = false)
        {
            if (!AutoScale && !force)
                return;

            if (layout == null || matrix == null) return;

            var min = double.PositiveInfinity;
            var max = double.NegativeInfinity;

            // Only positions that the layout marks as used are counted, and only the first value
            // of each; empty positions are skipped. If nothing is counted, Minimum becomes
            // positive infinity and Maximum negative infinity.
            for (var i = 0; i < matrix.NumPositions; i++)
            {
                if (!layout.GetLayoutPosition(containerIndex, i).IsUsed) continue;
                var values = (matrix[i].AsEnumerable()).ToArray();
                if (!values.Any()) continue;
                var value = values[0].GetValue<double>();
                if (value < min)
                    min = value;
                if (value > max)
                    max = value;
            }
            Minimum = min;
            Maximum = max;
            // The event is raised again even if the setters already raised it or skipped a change
            // within _epsilon.
            OnScaleChanged();
        }
    }
}
