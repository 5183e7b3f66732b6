using System;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// The result of a calculated calibrator.
    /// </summary>
    public class CalibratorCalculationResult
    {
        private readonly CalibratorAxisCalculationResult _xAxis;
        private readonly CalibratorAxisCalculationResult _yAxis;

        /// <summary>
        /// Initializes the <see cref="CalibratorCalculationResult"/> model.
        /// </summary>
        /// <param name="xAxis">The calibrator x-axis.</param>
        /// <param name="yAxis">The calibrator y-axis.</param>
        public CalibratorCalculationResult(CalibratorAxisCalculationResult xAxis,
            CalibratorAxisCalculationResult yAxis)
        {
            // Both axes are required, so HasErrors can always read them without null checks.
            _xAxis = xAxis ?? throw new ArgumentNullException("xAxis");
            _yAxis = yAxis ?? throw new ArgumentNullException("yAxis");
        }

        /// <summary>
        /// Determines whether the calibrator has errors.
        /// </summary>
        public bool HasErrors
        {
            // A calibrator counts as erroneous if either axis failed; both must succeed for it to
            // be usable.
            get { return !XAxis.IsSuccess || !YAxis.IsSuccess; }
        }

        /// <summary>
        /// Gets the calibrator x-axis.
        /// </summary>
        public CalibratorAxisCalculationResult XAxis
        {
            get { return _xAxis; }
        }

        /// <summary>
        /// Gets the calibrator y-axis.
        /// </summary>
        public CalibratorAxisCalculationResult YAxis
        {
            get { return _yAxis; }
        }
    }
}
