/*
 * Nonlinear fit whose curve is built from a user equation, given either as a string or as a
 * UserDefinedExpression. Both constructors cap the optimizer at 250 iterations. Only the
 * expression constructor passes the data to the curve, copies the curve's coefficient bounds into
 * the optimizer bound vectors, and sets UserDefinedExpression, which otherwise stays null.
 * Parameter confidence intervals are reported as unsupported.
 */
using System.Linq;

using Extreme.Mathematics;

using CurveFitSupport;

using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits
{
	public class UserDefined : NonLinearFitBase
	{
		private readonly UserDefinedExpression _userDefinedExpression;
		private readonly string _equation;

		public UserDefined(CurveFitData data, string equation, Weights weights = null)
			: base(data, new UserDefinedCurve(equation), weights)
		{
			_equation = equation;
			Init();
		}

		public UserDefined(CurveFitData data, UserDefinedExpression userDefinedExpression, Weights weights = null)
			: base(data, new UserDefinedCurve(userDefinedExpression, data), weights)
		{
			_equation = userDefinedExpression.Expression;
			_userDefinedExpression = userDefinedExpression;
			Init();

			var userDefinedCurve = UserDefinedCurveCast.Cast(NonlinearCurve);

			SetBounds(
				userDefinedCurve.CoefficientLowerBounds,
				userDefinedCurve.CoefficientUpperBounds);
		}

		protected override bool IsParameterConfidenceIntervalSupported => false;

		public UserDefinedExpression UserDefinedExpression => _userDefinedExpression;

		public string Equation => _equation;

		/// <summary>
		/// A side counts as bounded when any entry is not the matching infinity, and its vector is
		/// created only then. For example, lower {-∞, 0} sets LowerBoundsVector, while upper {+∞,
		/// +∞} leaves UpperBoundsVector unset.
		/// </summary>
		private void SetBounds(double[] modelCoefficientLowerBounds, double[] modelCoefficientUpperBounds)
		{
			AnyMinBounds = modelCoefficientLowerBounds.Any(c => !double.IsNegativeInfinity(c));
			AnyMaxBounds = modelCoefficientUpperBounds.Any(c => !double.IsPositiveInfinity(c));

			if (AnyMaxBounds)
				UpperBoundsVector = Vector.Create(modelCoefficientUpperBounds);

			if (AnyMinBounds)
				LowerBoundsVector = Vector.Create(modelCoefficientLowerBounds);
		}

		private void Init() => OptimizerMaxIterations = 250;

		/// <summary>
		/// Delegates to the underlying user-defined curve's CalculateYFromEstimates.
		/// </summary>
		public PredictResult CalculateYFromEstimates(double x)
		{
			var userDefinedCurve = UserDefinedCurveCast.Cast(NonlinearCurve);
			return userDefinedCurve.CalculateYFromEstimates(x);
		}
	}
}
