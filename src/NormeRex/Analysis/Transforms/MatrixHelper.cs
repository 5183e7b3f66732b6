/*
 * Provides helpers over matrix positions. One helper lazily turns a position's valid points into
 * plottable (X, Y) pairs and scales time X values to a chosen unit. The other copies points
 * between matrices at given indexes while carrying over and adding flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;


namespace NormeRex.Analysis.Transforms
{
	/// <summary>
	/// Contains helper methods for generic Matrix workings.
	/// </summary>
	public static class MatrixHelper
	{
		/// <summary>
		/// This is an iterator, so nothing runs and nothing throws until the result is enumerated.
		/// Skipped points still advance the index, which leaves gaps in the 1-based X values.
		/// </summary>
		public static IEnumerable<Point2D<double>> EnumeratePositionPoints(IPosition position, XYPlotReportXAxisData xAxisData, XAxisTimeViewType timeViewType)
		{
			var conversionValue = GetConversionValue(timeViewType);
			for (var index = 0; index < position.NumPoints; index++)
			{
				var point = position[index];
				if ((point is { HasValue: false }) || (point.IsFlagged))
					continue;

				if (point is Point1D<double> p1d)
					yield return new Point2D<double>(index + 1, p1d.Value);
				else if (point is Point2D<double> p2d)
				{
					switch (xAxisData)
					{
						case XYPlotReportXAxisData.Time:
							// The time X value (seconds) is scaled by the factor for the chosen time view
							// type.
							yield return new Point2D<double>(p2d.X * conversionValue, p2d.Y);
							break;
						case XYPlotReportXAxisData.ComputationCycles:
							yield return new Point2D<double>(index + 1, p2d.Y);
							break;
						default:
							throw new NotSupportedException("The given position type is not supported.");
					}
				}
				else
					throw new ArgumentOutOfRangeException(nameof(xAxisData), xAxisData, null);
			}
		}

		static double GetConversionValue(XAxisTimeViewType timeViewType)
		{
			switch (timeViewType)
			{
				// Each factor converts seconds to the chosen unit; for example, 120 s with Minutes
				// gives 120 × 1/60 = 2.
				case XAxisTimeViewType.Seconds:
					return 1;
				case XAxisTimeViewType.Minutes:
					return 1 / 60d;
				case XAxisTimeViewType.Hours:
					return 1 / 3600d;
				case XAxisTimeViewType.Days:
					return 1 / 86400d;
				default:
					throw new ArgumentOutOfRangeException(nameof(timeViewType), timeViewType, null);
			}
		}
		
		/// <summary>
		/// A flagged source position only flags the target position and copies no points. Otherwise
		/// missing or flagged points become flagged copies, and markFlagged flags the rest.
		/// flaggedPositionIndexes flags positions afterwards, and the target is returned for
		/// chaining.
		/// </summary>
		public static T CopyValuesFromMatrix<T>(this T targetMatrix, T sourceMatrix, IEnumerable<int> positions, bool markFlagged, IReadOnlyList<int> flaggedPositionIndexes = null)
			where T : IMatrix<double>
		{
			foreach (var i in positions)
			{
				var s = sourceMatrix[i];
				var t = targetMatrix[i];

				if (s.IsFlagged)
				{
					t.IsFlagged = true;
					continue;
				}

				for (var j = 0; j < s.NumPoints; j++)
				{
					PointBase point;
					var currentPoint = s[j];
					if (currentPoint.IsFlagged || !currentPoint.HasValue)
						point = currentPoint.CreateFlagged();
					else
						point = currentPoint.CloneWithFlaggedStatus(currentPoint.IsFlagged || markFlagged);

					t[j] = point;
				}

				// flag the position if it is contained in list of flagged positions
				if (flaggedPositionIndexes != null)
				{
					if (flaggedPositionIndexes.Contains(i))
						t.IsFlagged = true;
				}
			}

			return targetMatrix;
		}
	}

}
