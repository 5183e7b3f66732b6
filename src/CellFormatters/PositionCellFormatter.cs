/*
 * Turns the XY positions that a sample's replicates point to into a report Cell. FormatSample gets
 * the sample's indexes from the base class, looks each one up in the matrix as a Position2D, and
 * then formats the result. For thumb plots, each position becomes one string; for the other
 * display types, each becomes a list of points with X and Y formatted separately. The X and Y
 * number formats are read from the matrix axes once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using CultureDefaults = Charting.CultureHolder;

namespace CellFormatters
{
	abstract class PositionCellFormatter : CellEvaluatorBase
	{
		protected PositionCellFormatter(
			ICellEvaluatorContext context,
			IMatrixFacade matrix,
			int repCount)
			: base(context, matrix, repCount)
		{
			// Axis 0 supplies the X format and axis 1 the Y format; when an axis is null, the
			// matrix-wide formatting is used instead.
			XFormatting = Matrix.GetAxis(0)?.NumericalFormatting ?? Matrix.NumericalFormatting;
			YFormatting = Matrix.GetAxis(1)?.NumericalFormatting ?? Matrix.NumericalFormatting;
		}

		private XYDataDisplayType DataDisplayType => Context.XYDataDisplayType;
		private MatrixNumericalFormatting XFormatting { get; }
		private MatrixNumericalFormatting YFormatting { get; }

		
		public override Cell FormatSample(SampleInfo sampleInfo)
		{
			var repIndexes = GetSamplePositions(sampleInfo);
			// PositionsForIndexes is lazy, so GetMatrix and the lookups run only when
			// FormatPositions enumerates the sequence.
			var positions = PositionsForIndexes(repIndexes);
			return FormatPositions(positions);
		}

		private IEnumerable<Position2D<double>> PositionsForIndexes(IEnumerable<int> indexes)
		{
			var matrix = GetMatrix();
			foreach (var index in indexes)
			{
				var position = PositionByIndex(matrix, index);
				yield return position;
			}
		}

		private Cell FormatPositions(IEnumerable<Position2D<double>> positions)
		{
			// The ThumbPlot layout uses single-string reps. The other layouts use point-list reps
			// with X and Y formatted separately.
			List<Rep> reps = DataDisplayType == XYDataDisplayType.ThumbPlot
				? positions.Select(FormatPosition).ToList()
				: positions.Select(FormatPositionPoints).ToList();
			// Each known display type maps to its own RepDataType, and any other value throws
			// ArgumentOutOfRangeException.
			switch (DataDisplayType)
			{
				case XYDataDisplayType.ThumbPlot:
					return new Cell {Type = RepDataType.ThumbPlot, Reps = reps};
				case XYDataDisplayType.XYPairs:
					return new Cell {Type = RepDataType.ListXY, Reps = reps};
				case XYDataDisplayType.YOnlyIndexed:
					return new Cell {Type = RepDataType.ListIndexY, Reps = reps};
				case XYDataDisplayType.YOnly:
					return new Cell {Type = RepDataType.ListY, Reps = reps};
				default:
					throw new ArgumentOutOfRangeException(
						nameof(XYDataDisplayType), DataDisplayType,
						@"Unknown enum type"
					);
			}
		}

		private Rep FormatPositionPoints(Position2D<double> position)
		{
			return Rep.CreateXYRep(PositionToPoints(position), position.IsFlagged, false);
		}

		private IEnumerable<Rep.Point> PositionToPoints(Position2D<double> position)
		{
			// Each point keeps its own flag, and both coordinates are formatted in the shared
			// chart culture.
			return position.Select(
				point => new Rep.Point(
					DoubleFormatting.Format(
						point.X,
						XFormatting, 
						CultureDefaults.Culture
					),
					DoubleFormatting.Format(
						point.Y,
						YFormatting, 
						CultureDefaults.Culture
					),
					point.IsFlagged,
					true
				)
			)
			.ToList();
		}

		public override Rep FormatPosition(int zPositionIndex)
		{
			var matrix = GetMatrix();
			var point = PositionByIndex(matrix, zPositionIndex);
			return FormatPosition(point);
		}

		/// <summary>
		/// Rebuilds a matrix entry as 2D points; an entry with no points gives an empty, unflagged
		/// position.
		/// </summary>
		private Position2D<double> PositionByIndex(IMatrix matrix, int index)
		{
			var position = Position2D<double>.Empty;
			var xyPosition = matrix[index];
			if (!xyPosition.HasPoints) return position;
			position.IsFlagged = xyPosition.HasPoints && xyPosition.IsFlagged;
			var points = xyPosition.AsEnumerable()
				.Select(c => c)
				.ToList();
			position.AddRange(
				points
					.Select((c, i) => {
						if (c is Point1D<double> y1Point) {
							if (c.HasValue) {
								return new Point2D<double>(i + 1, y1Point.Value, c.IsFlagged);
							}
							return new Point2D<double>(i + 1.0, double.NaN, true);
						}
						if (c is Point2D<double> point) {
							if (c.HasValue) {
								return point;
							}
						}
						return new Point2D<double>(double.NaN, double.NaN, true);
					})
			);
			return position;
		}

		private Rep FormatPosition(Position2D<double> position)
		{
			var reps = new List<string>();
			// A position with no points, or whose points all have a NaN Y or are flagged, renders
			// as a flagged "NaN" rep.
			if (!position.HasPoints || position.All(p => double.IsNaN(p.Y) || p.IsFlagged)) return new Rep("NaN", true);
			// Flagged points are skipped, and each remaining point is written as "x;y". The points
			// are joined by commas, so two points give "x1;y1,x2;y2".
			foreach (var point in position.Where(c => !c.IsFlagged)) {
				var x = DoubleFormatting.Format(point.X, ThumbPlotFormatting, CultureDefaults.Culture);
				var y = DoubleFormatting.Format(point.Y, ThumbPlotFormatting, CultureDefaults.Culture);
				reps.Add($"{x};{y}");
			}
			return new Rep(string.Join(",", reps), position.IsFlagged);
		}
	}
}
