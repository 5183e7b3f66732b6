/*
 * Wraps one curve fit, built by CurveFitFactory from the input data, fit method, weights and
 * optional inverse equation, and runs it at most once while keeping the outcome as a
 * TransformCurveFitResult. Coefficient constraints and the parameter confidence interval reach the
 * fit only when it is a NonLinearFitBase. For any other fit, the constraint setters throw
 * NotSupportedException and the confidence interval is skipped without notice. Fit turns any
 * exception from the fit into a failed result. Because later Fit calls return early, changes made
 * after the first call are never fitted again.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Fitting;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear;

namespace NormeRex.Analysis.Fitting
{
	/// <summary>
	/// Represents Transform Curve Fit logic.
	/// </summary>
	public partial class TransformCurveFit : ITransformCurveFit
	{
		/// <summary>
		/// Set after the first Fit call whether fitting succeeded or failed, and nothing clears it,
		/// so each instance fits only once.
		/// </summary>
		private bool _isFitted;
 
		private readonly CurveFitBase _curveFit;
		private readonly CurveFitData _curveFitData;
		private readonly IFitInfo _fitInfo;
		private TransformCurveFitResult _fitResult;
		
		/// <summary>
		/// The weights come from FitHelper, using the settings and the fit info's weight method
		/// string. The inverse equation is null when fitSettings.Method is null.
		/// </summary>
		public TransformCurveFit(CurveFitData curveFitData, IFitInfo fitInfo, IFitSettings fitSettings)
		{
			_curveFitData = curveFitData;
			_fitInfo = fitInfo;

			var fitMethodString = fitInfo.FitMethodString;
			var useWeights = FitHelper.GetWeight(fitSettings, fitInfo.WeightMethodStr);
			_curveFit = CurveFitFactory.Create(
				fitMethodString, useWeights, curveFitData,
				true,
				fitSettings.Method?.Inverse);

			// Applied only to nonlinear fits; for other fits the configured interval is dropped
			// without error.
			SetParameterConfidenceInterval(fitInfo.FitParameterConfidenceInterval);
		}

		/// <summary>
		/// This overload leaves _fitInfo null, so FitInfo returns null, and it sets no confidence
		/// interval.
		/// </summary>
		public TransformCurveFit(CurveFitData curveFitData, string fitMethod, Weights weightMethod = null, string equationInverse = null)
		{
			_curveFitData = curveFitData;
			_curveFit = CurveFitFactory.Create(fitMethod, weightMethod, curveFitData, true, equationInverse);
		}

		#region Properties

		private bool IsFitted 
		{ 
			get { return _isFitted; }
			set { _isFitted = value; }
		}

		public CurveFitBase CurveFit 
		{
			get { return _curveFit; }
		}
		
		public CurveFitData InputData 
		{
			get { return _curveFitData; }
		}

		public IFitInfo FitInfo
		{
			get { return _fitInfo; }
		}

		public Weights Weights
		{
			get { return CurveFit.Weights; }
		}

		public int NumCalibrators
		{
			get { return CurveFit.NumCalibrators; }
		}

		public TransformCurveFitResult FittedResult 
		{
			get { return _fitResult; }
			private set { _fitResult = value; }
		}

		#endregion

		#region Public API
 
		#region FitConstraints

		public void SetFixedConstraint(string coeff, double value)
		{
			// Throwing here, instead of relying on the null-conditional call below, tells callers
			// that the constraint was rejected rather than skipped.
			if (!IsConstraintsSupported())
			{
				throw new NotSupportedException();
			}

			GetNonLinearFit()?.SetCoeffConstraintFixed(coeff, value);
		}

		public void SetLowerBoundConstraint(string coeff, double value)
		{
			if (!IsConstraintsSupported())
			{
				throw new NotSupportedException();
			}

			GetNonLinearFit()?.SetCoeffConstraintLowerBound(coeff, value);
		}

		public void SetUpperBoundConstraint(string coeff, double value)
		{
			if (!IsConstraintsSupported())
			{
				throw new NotSupportedException();
			}
			
			GetNonLinearFit()?.SetCoeffConstraintUpperBound(coeff, value);
		}
		
		#endregion

		public void Fit(LogTransform.LogType xLogType = LogTransform.LogType.None, LogTransform.LogType yLogType = LogTransform.LogType.None)
		{
			if (IsFitted)
				return;

			var fitResult = GetFitResult(xLogType, yLogType);

			// A failed result keeps only the error message; the goodness measures and parameters
			// are taken only on success.
			FittedResult = fitResult.Success
				? TransformCurveFitResult.Success(fitResult.Fit.GoodnessMeasures, fitResult.Fit.FitParameters, fitResult.Fit.DataTransformed)
				: TransformCurveFitResult.Failed(fitResult.ErrorMessage);

			IsFitted = true;
		}

		/// <summary>
		/// Any exception from the underlying fit becomes an unsuccessful FitResult carrying its
		/// message, so Fit records a failure instead of throwing.
		/// </summary>
		private FitResult GetFitResult(LogTransform.LogType xLogType, LogTransform.LogType yLogType)
		{
			try
			{
				return CurveFit.Fit(xLogType, yLogType);
			}
			catch (Exception ex)
			{
				return new FitResult(false, ex.Message, CurveFit);
			}
		}

		/// <summary>
		/// Predictions go straight to the underlying fit and do not check whether Fit has run.
		/// </summary>
		public PredictResult CalculateX(double y)
		{
			return CurveFit.CalculateX(y);
		}

		public PredictResult CalculateY(double x)
		{
			return CurveFit.CalculateY(x);
		}

		#endregion

		#region Private methods

		private void SetParameterConfidenceInterval(double value)
		{
			if (!IsConstraintsSupported())
			{
				return;
			}

			GetNonLinearFit()?.SetParameterConfidenceInterval(value);
		}

		/// <summary>Only a nonlinear fit takes coefficient constraints.</summary>
		public bool IsConstraintsSupported()
		{
			return GetNonLinearFit() != null;
		}

		/// <summary>
		/// Returns null for any fit that is not a NonLinearFitBase, which is the test behind
		/// IsConstraintsSupported and every constraint setter.
		/// </summary>
		private NonLinearFitBase GetNonLinearFit()
		{
			return CurveFit as NonLinearFitBase;
		}

		#endregion
	}
}
