/*
 * Joins two input matrices position by position into one output matrix, with each position's
 * second-series points placed after its first-series points. For each position, points in range
 * are read from both inputs, and the second series is reindexed and, if the settings ask for it,
 * shifted in X so it continues after the first. The join is then logged, and the points are
 * written to the output with unused or flagged points marked. Usable points are also registered as
 * a fit series. The two inputs are read at indexes 0 and 1, so at least two matrices are needed.
 */
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using System.Collections.Generic;
using System.Linq;

namespace Charting
{
	internal sealed class PositionJoinTransform : XYReductionTransform<TransformSettingsXYJoin>
	{
		public PositionJoinTransform(NormeRex.Data.Xml.Transform transform, ITransformContext context) : base(transform, context)
		{
		}

		/// <summary>
		/// The single-matrix path is not implemented here; output is built by the private
		/// two-matrix overload that SelectOutputMatrices calls.
		/// </summary>
		protected override IMatrix<double> TransformMatrix(IMatrix<double> matrix)
		{
			throw new System.NotSupportedException();
		}

		protected override IEnumerable<IMatrix<double>> SelectOutputMatrices(IReadOnlyList<IMatrix<double>> matrices)
		{
			return new List<IMatrix<double>>() { TransformMatrix(matrices) };
		}

		protected override bool ValidateSettingsCore(out string error)
		{
			error = null;
			return true;
		}

		private IMatrix<double> TransformMatrix(IReadOnlyList<IMatrix<double>> matrices)
		{
			var firstMatrix = matrices[0];
			var secondMatrix = matrices[1];
			var output = firstMatrix.GetEmptyMatrix();
			using (IEnumerator<int> enumerator = GetAllPositions().GetEnumerator())
			{
				int positionNdx;
				while (enumerator.MoveNext())
				{
					positionNdx = enumerator.Current;
					string positionId = base.LayoutDetails.GetPositionId(positionNdx);
					// The position's log is set before reading and shifting, so all messages for
					// this position, including the join summary, go to its own log.
					base.CurrentLog = GetPositionLog(positionNdx);
					List<XYDataPoint> firstPoints = GetPointsInRange(firstMatrix[positionNdx], base.InputMatrices[0].ZIndex, positionNdx, false);
					List<XYDataPoint> secondPoints = GetPointsInRange(secondMatrix[positionNdx], base.InputMatrices[1].ZIndex, positionNdx, false);
					// This must run before the concatenation so the second series' indices and X
					// values continue after the first series.
					secondPoints = ShiftSecondSeries(firstPoints, secondPoints);
					LogJoinedPoints(firstPoints, secondPoints);
					List<XYDataPoint> concatenatedPoints = firstPoints.Concat(secondPoints).ToList();
					if (concatenatedPoints.Any())
					{
						foreach (XYDataPoint item in concatenatedPoints)
						{
							// The flag is true when a point is unused or flagged, which marks it
							// as excluded in the output.
							output.AppendPointToKineticPosition(positionNdx, item.X, item.Y, !item.IsUsed || item.IsFlagged);
						}
						// This uses the same filter as the counts in LogJoinedPoints, so the
						// logged total matches the size of the fit series.
						AddFlaggableSeries(concatenatedPoints.Where(point => point.IsUsed && !point.IsFlagged).ToList(), positionId, PointType.Fit, positionNdx, base.OutputMatrix.ZIndex);
					}
					else
					{
						output.AppendPointToKineticPosition(positionNdx);
					}
					ICalculationLoggerBase currentLog = base.CurrentLog;
					currentLog.Write("Position calculated", CalculationLogLevel.Detailed);
				}
				return output;
			}
		}

		private void LogJoinedPoints(IReadOnlyList<XYDataPoint> firstPoints, IReadOnlyList<XYDataPoint> secondPoints)
		{
			int firstCountUsed = firstPoints.Count((XYDataPoint point) => point.IsUsed && !point.IsFlagged);
			int secondCountUsed = secondPoints.Count((XYDataPoint point) => point.IsUsed && !point.IsFlagged);
			NormeRex.PlugIns.CalculationLogging.ICalculationLoggerBase currentLog = base.CurrentLog;
			currentLog.Write(StringConcatenator2.JoinNoteText($"Joined {firstCountUsed} point from '{base.InputMatrices[0].Name}' matrix and {secondCountUsed} points ", $"from '{base.InputMatrices[1].Name}' matrix. Total points: {firstCountUsed + secondCountUsed}"), CalculationLogLevel.Detailed);
		}

		private List<XYDataPoint> ShiftSecondSeries(List<XYDataPoint> firstPoints, List<XYDataPoint> secondPoints)
		{
			int count = firstPoints.Count;
			double correction = 0.0;
			if (TransformSettings.CorrectSecondMatrixXSpecified)
			{
				switch (TransformSettings.CorrectSecondMatrixX)
				{
				case MatrixTransformAnalysisTransformsTransformSettingsXYJoinCorrectSecondMatrixX.GapIsAverageInterval:
				{
					// The offset is only computed when the first series has at least two points
					// and the second series is not empty; otherwise no offset is applied.
					if (count < 2 || secondPoints.Count == 0)
					{
						break;
					}
					double interval = GetAverageSpacing(firstPoints);
					double currentSecondMatrixFirst = secondPoints.First().X;
					// Worked example: first X values 0, 2 and 4 give an interval of 2 and a target
					// of 6. If the second series starts at X 10, the correction is -4, so it
					// starts at 6.
					double firstMatrixLast = firstPoints.Last().X + interval;
					correction = firstMatrixLast - currentSecondMatrixFirst;
					break;
				}
				}
			}
			return secondPoints.Select(point =>
			{
				// Indices are offset by the first series' count. With three first points, index 0
				// becomes 3.
				int index = point.Index + count;
				// An Index-typed axis is shifted by the count instead of the correction. Y changes
				// only when its axis is Index-typed.
				return new XYDataPoint(index, (XAxisDataType != XYReductionAxisDataType.Index) ? (point.X + correction) : (point.X + count), (YAxisDataType != XYReductionAxisDataType.Index) ? point.Y : point.Y + count, point.IsUsed, point.IsFlagged);
			}).ToList();
		}

		private double GetAverageSpacing(List<XYDataPoint> points)
		{
			// Zip pairs each point with its predecessor, so this is the mean X step, equal to
			// (last − first)/(n − 1). The caller's guard ensures at least two points, so Average
			// never sees an empty sequence.
			return points.Skip(1).Zip(points, (XYDataPoint next, XYDataPoint previous) => next.X - previous.X).Average();
		}

		public override AnalysisControl CreateAnalysisControl(string id)
		{
			return BuildAnalysisControl(id, "Join", "Position", false);
		}
	}
}
