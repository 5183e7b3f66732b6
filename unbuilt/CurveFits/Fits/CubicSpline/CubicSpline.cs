using System.Linq;
using Extreme.Mathematics.Curves;
using CurveFits.Fits;

namespace CurveFits.Fits.CubicSpline
{
    /// <summary>
    /// Cubic spline parent class
    /// </summary>
    public class CubicSpline : CurveFitBase
	{
		protected Extreme.Mathematics.Curves.CubicSpline _spline;
		private readonly CubicSplineKind _kind;

        /// <summary>
        /// Null until FitToTransformedData runs; CalculateXTransformed reads it, so a fit must
        /// happen before any X prediction.
        /// </summary>
        protected CurveFitData AveragedData;

        /// <summary>
        /// Cubic spline
        /// </summary>
        /// <param name="data">Data to fit</param>
        /// <param name="kind">CurveFitBase spline kind</param>
		public CubicSpline(CurveFitData data, CubicSplineKind kind = CubicSplineKind.Standard) : base(data)
		{
			_kind = kind;
		}

		/// <summary>
		/// Perform cubic spline fit
		/// </summary>
		/// <returns>Fit result</returns>
        protected override FitResult FitToTransformedData()
        {
			// Replicates are averaged without weights before the spline is built, so the spline
			// runs through the means, not the raw points.
			AveragedData = CurveFitData.AverageReplicatesNoWeights(DataTransformed);
            _spline = new Extreme.Mathematics.Curves.CubicSpline(AveragedData.X.ToArray(), AveragedData.Y.ToArray(), _kind);
            return FitResult.CreateSuccess(this);
        }

		/// <summary>
		/// Calculate X for given Y on the transformed X axis.
		/// </summary>
		/// <param name="y">Y</param>
		/// <returns>X or error</returns>
        public override PredictResult CalculateXTransformed(double y)
        {
            // The starting guess is the mean X of the averaged data, not the raw data.
            var xPoint = Estimates.XUsingMidXPoint(AveragedData);
			// Which root is returned depends on this starting guess when more than one X gives the
			// same Y. The result is always reported as success.
			var x = _spline.Solve(y, xPoint);
            return PredictResult.CreateSuccess((x));
        }

		/// <summary>
		/// Calculate Y for a given X on the transformed Y axis
		/// </summary>
		/// <param name="x">X</param>
		/// <returns>Y</returns>
		public override PredictResult CalculateYTransformed(double x)
		{
			var y = _spline.ValueAt(x);
			return PredictResult.CreateSuccess(y);
		}

	}

	/// <summary>
	/// Cubic spline without the endpoint effect
	/// </summary>
	internal class CubicSplineNatural : CubicSpline
	{
		public CubicSplineNatural(CurveFitData data) : base(data, CubicSplineKind.Natural) { }
	}

	/// <summary>
	/// Akima cubic spline
	/// </summary>
	internal class CubicSplineAkima : CubicSpline
	{
		public CubicSplineAkima(CurveFitData data) : base(data, CubicSplineKind.Akima) { }
	}

	/// <summary>
	/// Cubic spline with a smoothing parameter
	/// </summary>
	internal class CubicSplineSmoothing : CubicSpline
	{
		private readonly double _smoothingParameter;
		public CubicSplineSmoothing(CurveFitData data, double smoothingParameter) : base(data)
		{
			_smoothingParameter = smoothingParameter;
		}

		/// <summary>
		/// Builds the spline with CreateSmooth instead of the kind constructor, so the Standard
		/// kind passed to the base is not used here.
		/// </summary>
		protected override FitResult FitToTransformedData()
		{
			AveragedData = CurveFitData.AverageReplicatesNoWeights(DataTransformed);
			_spline = Extreme.Mathematics.Curves.CubicSpline.CreateSmooth(AveragedData.X.ToArray(), AveragedData.Y.ToArray(), _smoothingParameter);
			return FitResult.CreateSuccess(this);
		}
	}
}
