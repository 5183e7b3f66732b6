using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex;
using NormeRex.PlugIns;
using Dripper2.Analysis;
using FitMethods;

namespace AssayPlugIns.Analysis
{
	/// <summary>
	/// Goes through all possible combinations of dropping one data point.
	/// Each version is fit and saved.
	/// This allows one to see the impact of dropping one of the data points.
	/// </summary>
	public class MantaFitOutlierDetection : MantaFitMulti
	{
		public MantaFitOutlierDetection(List<FitPoint> fitPoints, string fitMethod, string weightMethod
			, bool isXAxisLog, bool logDataX, bool logDataY
			, double r2GoodEnoughThreshold = 1, double r2TerribleThreshold = 0
			, MantaFitFactory.operationOnMantaFit op = null)
		{
			// skip to the end if this is a virtually perfect fit

			AddFit(fitPoints, fitMethod, weightMethod, isXAxisLog, logDataX, logDataY, op);

			// The skip checks run only on a successful full fit; a failed one always goes on to
			// the leave-one-out refits.
			if (this.FitWithoutOutlierDetection.success)
			{
				double fitR2 = this.FitWithoutOutlierDetection.result.mantaFit.GetR2();
				// The default thresholds of 1 and 0 switch each check off, so a fit with R2
				// exactly 1 is not skipped by default.
				if (r2GoodEnoughThreshold != 1)
				{
					if (fitR2 > r2GoodEnoughThreshold)
					{
						return; // fit too good so not point creating outliers
					}
				}
				if (r2TerribleThreshold != 0)
				{
					if (fitR2 < r2TerribleThreshold)
					{
						return; // fit too awful so not point creating outliers
					}
				}
			}

			// go through each version with one outlier omitted
			IEnumerable<List<FitPoint>> datasetsWithOneOmission = CreateDataSetsWithOneOmission(fitPoints);
			// With n points this adds n more fits, each on n-1 points, in point order, so index
			// i+1 leaves out point i.
			foreach (var dataPointsWithOneOmission in datasetsWithOneOmission)
			{
				AddFit(dataPointsWithOneOmission, fitMethod, weightMethod, isXAxisLog, logDataX, logDataY, op);
			}
		}

		private static IEnumerable<List<FitPoint>> CreateDataSetsWithOneOmission(List<FitPoint> dataPointsOriginal)
		{
			int count = dataPointsOriginal.Count;
			for (var i = 0; i < count; i++)
			{
				// The lambda captures the loop variable, so each list must be built here with
				// ToList before the next iteration changes i.
				var listDropFirstPoint = dataPointsOriginal.Where((item, index) => index != i).ToList();
				yield return listDropFirstPoint;
			}
		}

		public MantaFitResultWithMethod FitWithoutOutlierDetection
		{
			get
			{
				return this[0];
			}
		}

		/// <summary>
		/// Return the points that are NOT part of the selectedMethod
		/// </summary>
		public List<FitPoint> GetDetectedOutlierPoints(MantaFitResultWithMethod selectedMethod)
		{
			List<FitPoint> outliers = new List<FitPoint>();
			var fitWithoutOutlierDetection = FitWithoutOutlierDetection;

			// Compare the selected fit to the fit with ALL points,
			// which is always the first entry.
			List<FitPoint> allFitDataPoints = fitWithoutOutlierDetection.fitPoints;
			List<FitPoint> subsetFitDataPoints = selectedMethod.fitPoints;

			// equal counts mean the selected fit used all the points.
			// Otherwise, the subset would have one fewer point
			if (subsetFitDataPoints.Count == allFitDataPoints.Count)
			{
				return outliers;
			}

			// Except compares by FitPoint equality and removes duplicates, so repeated points may
			// yield fewer outliers than expected.
			return allFitDataPoints.Except(subsetFitDataPoints).ToList();
		}
	}
}
