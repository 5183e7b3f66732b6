/*
 * Converts per-well measurement records into a one-dimensional matrix holding a single value per
 * well. Parse maps each well's record array through ParsePosition, and ParsePoint reads the value
 * text with the injected ValueParser, parses it with the base-class rules and flags any infinite
 * or NaN result.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal class EndpointMatrixParser : MatrixParserBase
	{
		private ValueParser ValueParser { get; }

		public EndpointMatrixParser(ValueParser valueParser)
		{
			ValueParser = valueParser ?? throw new System.ArgumentNullException(nameof(valueParser));
		}

		public override IMatrix<double> Parse(IEnumerable<measurementData[]> positions)
		{
			return new Matrix1D<double>(positions.Select(ParsePosition));
		}

		private Position1D<double> ParsePosition(measurementData[] data)
		{
			// A null array (no data for that well) and an array with more than one record both
			// give an empty point, so a well never holds more than one value.
			if (data != null && data.Length == 1)
				return new Position1D<double>(ParsePoint(data[0]));

			return new Position1D<double>(Point1D<double>.Empty);
		}

		private Point1D<double> ParsePoint(measurementData data)
		{
			double y;

			// Text that cannot be parsed gives an empty point rather than a flagged NaN.
			if (TryParseResult(ValueParser(data), out y))
				return new Point1D<double>(y, IsFlagged(y));

			return Point1D<double>.Empty;
		}
	}
}
