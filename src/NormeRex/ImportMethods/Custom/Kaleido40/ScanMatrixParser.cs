/*
 * Converts per-well scan records into a three-dimensional matrix in which each well holds a
 * PositionWidth by PositionHeight grid of points. Each well's records are indexed by their scan
 * coordinates, and the grid is then walked row by row. The injected selector supplies the value
 * text for each point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal class ScanMatrixParser : MatrixParserBase
	{
		private ValueParser ZSelector { get; }

		private int PositionWidth { get; }

		private int PositionHeight { get; }

		public ScanMatrixParser(ValueParser zSelector, int positionWidth, int positionHeight)
		{
			ZSelector = zSelector ?? throw new ArgumentNullException(nameof(zSelector));
			PositionWidth = positionWidth;
			PositionHeight = positionHeight;
		}

		public override IMatrix<double> Parse(IEnumerable<measurementData[]> positions)
		{
			return new Matrix3D<double>(positions.Select(ParsePosition), PositionWidth, PositionHeight, "");
		}

		private Position3D<double> ParsePosition(measurementData[] data)
		{
			if (data != null)
				return new Position3D<double>(EnumeratePoints(data));

			return Position3D<double>.Empty;
		}

		private IEnumerable<Point3D<double>> EnumeratePoints(measurementData[] data)
		{
			// Two records with the same scan coordinates make ToDictionary throw.
			var map = data.ToDictionary(d => GetPositionIndex(d.Point_X, d.Point_Y), d => ZSelector(d));

			// The grid is walked row by row, with x varying fastest and both coordinates starting
			// at 1. Every well therefore yields PositionWidth*PositionHeight points, with empty
			// points where a record is missing or its value cannot be parsed.
			foreach (var y in Enumerable.Range(1, PositionHeight))
				foreach (var x in Enumerable.Range(1, PositionWidth))
				{
					var position = GetPositionIndex(x, y);

					double z;
					if (map.ContainsKey(position) && TryParseResult(map[position], out z))
						yield return new Point3D<double>(x, y, z, IsFlagged(z));
					else
						yield return Point3D<double>.CreateEmpty(x, y);
				}
		}

		private int GetPositionIndex(int x, int y)
		{
			// With 1-based coordinates this key is unique inside the grid. For a width of 3, (1,1)
			// gives 4, (3,1) gives 6 and (1,2) gives 7.
			return y * PositionWidth + x;
		}
	}
}
