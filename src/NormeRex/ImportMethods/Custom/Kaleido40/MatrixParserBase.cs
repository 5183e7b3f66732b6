/*
 * Holds the shared value-parsing rules for the endpoint, kinetic and scan matrix parsers.
 * TryParseResult first checks the infinity keywords and then falls back to an invariant-culture
 * floating-point parse. IsFlagged marks any NaN or infinite result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal abstract class MatrixParserBase
	{
		public abstract IMatrix<double> Parse(IEnumerable<measurementData[]> positions);

		protected bool TryParseResult(string result, out double d)
		{
			return TryParseSpecial(result, out d) || TryParseNumber(result, out d);
		}

		private bool TryParseSpecial(string result, out double d)
		{
			// The keyword match is case-insensitive, so "inf", "+Inf" and "-INF" are all accepted.
			switch (result.ToUpperInvariant())
			{
				case "INF":
				case "+INF":
					d = double.PositiveInfinity;
					break;

				case "-INF":
					d = double.NegativeInfinity;
					break;

				default:
					d = double.NaN;
					break;
			}

			// NaN here only means "no keyword matched", so TryParseResult goes on to the numeric
			// parse.
			return !double.IsNaN(d);
		}

		private static bool TryParseNumber(string result, out double d)
		{
			// The invariant culture always expects '.' as the decimal separator, whatever the
			// machine locale, so "1.5e3" parses to 1500.
			return double.TryParse(result, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}

		protected bool IsFlagged(double y)
		{
			return double.IsNaN(y) || double.IsInfinity(y);
		}
	}
}
