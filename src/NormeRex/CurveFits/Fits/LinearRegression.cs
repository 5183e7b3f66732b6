/*
 * Weighted straight-line fit y = m·x + c on the transformed data. FitToTransformedData fits a
 * simple regression model, then fits a linear curve fitter to the same points and weights. The
 * fitter's parameters are cross-checked against the model, and its standard deviations become the
 * parameter standard errors. Slope and intercept are then stored as FitParameters "m" and "c" with
 * goodness measures. Both prediction methods read m and c back by name, so they rely on a
 * successful fit having stored them.
 */
using System;
using System.Linq;

using Extreme.DataAnalysis;
using Extreme.DataAnalysis.Models;
using Math = System.Math;

using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.LinearAlgebra;
using Extreme.Mathematics.Optimization;
using Extreme.Statistics;

using CurveFitSupport;

using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits
{
	public class LinearRegression : CurveFitBase
	{
		public LinearRegression(CurveFitData data, Weights weights = null) : base(data, weights)
		{
		}

		protected override FitResult FitToTransformedData()
		{
			// Two points are the minimum to define a line; fewer gives a failed FitResult rather
			// than an exception.
			if (DataTransformed.Count < 2)
				return FitResult.CreateFail(
					this,
					ThreeStringConcatenator.Concat(
						"At least 2 data points are required to fit linear regression",
						GetDefinedPointsDescription(),
						"."));

			var model = GetSimpleRegressionModel(out var weightVector);
			model.Fit();

			var linearCurveFitter = GetLinearCurveFitter(model, weightVector);
			var curve = linearCurveFitter.Fit();

			// In both objects index 0 is the intercept and index 1 the slope, as
			// UpdateFitParameters also assumes. A mismatch throws instead of returning a failed
			// result.
			for (var i = 0; i < 2; i++)
				FitParameterValidator.ValidateBestFitParameters(
					model.ParameterValues[i],
					linearCurveFitter.BestFitParameters[i]);

			var parameterStandardErrors = linearCurveFitter.GetStandardDeviations();
			UpdateFitParameters(model, parameterStandardErrors);
			UpdateGoodnessMeasures(model);

			return FitResult.CreateSuccess(this);
		}

		private SimpleRegressionModel GetSimpleRegressionModel(out DenseVector<double> weightVector)
		{
			var model = new SimpleRegressionModel(DataTransformed.Y.ToArray(), DataTransformed.X.ToArray());
			weightVector = Weights.GetWeightVector(DataTransformed);
			// The same weight vector is later given to the curve fitter, so both fits weight
			// points identically and their parameters can agree.
			model.Data.Weights.Data = weightVector;
			return model;
		}

		private LinearCurveFitter GetLinearCurveFitter(SimpleRegressionModel model, DenseVector<double> weightVector)
		{
			// The fitter is seeded with the model's regression line and uses the same transformed
			// x and y arrays.
			var linearCurveFitter = new LinearCurveFitter
			{
				Curve = model.GetRegressionLine(),
				XValues = DataTransformed.X.ToArray(),
				YValues = DataTransformed.Y.ToArray(),
				WeightVector = weightVector
			};
			return linearCurveFitter;
		}

		private void UpdateFitParameters(SimpleRegressionModel model, Vector<double> parameterStandardErrors)
		{
			FitParameters = new FitParameters
			{
				new FitParameter(
					"m",
					"Slope",
					model.ParameterValues[1],
					parameterStandardErrors[1],
					ConfidenceIntervalStatics.ConfidenceIntervalSlot),
				new FitParameter(
					"c",
					"Intercept",
					model.ParameterValues[0],
					parameterStandardErrors[0],
					ConfidenceIntervalStatics.ConfidenceIntervalSlot)
			};
		}

		private void UpdateGoodnessMeasures(SimpleRegressionModel model)
		{
			var goodnessMeasures = new GoodnessMeasures
			{
				new GoodnessMeasure(
					GoodnessMeasureType.RSquared,
					model.RSquared),
				new GoodnessMeasure(
					GoodnessMeasureType.AdjustedRSquared,
					model.AdjustedRSquared),
				new GoodnessMeasure(
					GoodnessMeasureType.PValue,
					model.PValue),
				new GoodnessMeasure(
					GoodnessMeasureType.StandardError,
					model.StandardError),
				new GoodnessMeasure(
					GoodnessMeasureType.FStatistic,
					model.FStatistic),
				new GoodnessMeasure(
					GoodnessMeasureType.AIC,
					model.GetAkaikeInformationCriterion()),
				new GoodnessMeasure(
					GoodnessMeasureType.BIC,
					model.GetBayesianInformationCriterion()),
				new GoodnessMeasure(
					GoodnessMeasureType.DWS,
					model.GetDurbinWatsonStatistic()),
				new GoodnessMeasure(
					GoodnessMeasureType.DegreesOfFreedom,
					model.DegreesOfFreedom)
			};

			// The AICc measure is applied to the collection before it is published to
			// GoodnessMeasures.
			ApplyGoodnessMeasuresAICc(goodnessMeasures);

			GoodnessMeasures = goodnessMeasures;
		}

		/// <summary>
		/// For the supplied y (absorption) value, return the x (concentration) value, using the
		/// current fitted line to predict x.
		/// </summary>
		public override PredictResult CalculateXTransformed(double y)
		{
			var m = FitParameters.ByParameter("m").Value;
			var c = FitParameters.ByParameter("c").Value;
			// Solves y = m·x + c for x; for example, m=2, c=1, y=7 gives 3. A slope below 1e-12 in
			// magnitude fails instead of dividing by a near-zero value.
			if (Math.Abs(m) < 1e-12)
				return PredictResult.CreateFail(@"Cannot interpolate when m = 0");
			return PredictResult.CreateSuccess((y - c) / m);
			//m  = gradient
			//c  = intercept
		}

		/// <summary>
		/// For the supplied x (concentration) value, return the y (absorption) value, using the
		/// current fitted line to predict y.
		/// </summary>
		public override PredictResult CalculateYTransformed(double x)
		{
			var m = FitParameters.ByParameter("m").Value;
			var c = FitParameters.ByParameter("c").Value;
			// No failure case: every x maps onto the line.
			return PredictResult.CreateSuccess((m * x) + c);
			//m  = gradient
			//c  = intercept
		}
	}
}
