/*
 * Converts per-well record arrays into a two-dimensional matrix in which each well holds a series
 * of (x, y) points, one per record. The injected ArgParser supplies x and ValueParser supplies the
 * text that is parsed into y.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal class KineticMatrixParser : MatrixParserBase
	{
		private ArgParser ArgParser { get; }

		private ValueParser ValueParser { get; }

		public KineticMatrixParser(ArgParser argParser, ValueParser valueParser)
		{
			ArgParser = argParser ?? throw new System.ArgumentNullException(nameof(argParser));
			ValueParser = valueParser ?? throw new System.ArgumentNullException(nameof(valueParser));
		}

		public override IMatrix<double> Parse(IEnumerable<measurementData[]> positions)
		{
			return new Matrix2D<double>(positions.Select(ParsePosition));
		}

		private Position2D<double> ParsePosition(measurementData[] data)
		{
			if (data != null)
				return new Position2D<double>(data.Select(ParsePoint));

			// A well with no data gives an empty position rather than an empty series.
			return Position2D<double>.Empty;
		}

		private Point2D<double> ParsePoint(measurementData data)
		{
			double x = ArgParser(data);

			double y;
			// Unparsable values are kept as NaN points and not dropped, so each record still
			// yields a point and IsFlagged marks it.
			if (!TryParseResult(ValueParser(data), out y))
				y = double.NaN;

			return Point2D<double>.Create(x, y, IsFlagged(y));
		}
	}
}
