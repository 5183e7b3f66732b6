/*
 * Finds the smallest and largest numbers in a list of strings, skipping entries that are exactly
 * "NaN". When nothing else is left, it returns false and sets both outputs to NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurveFits.Utility
{
	public class StringMinMax

	{
		public static bool GetMinMax(string csvResults, out double predictMin, out double predictMax)
		{
			var resultSplit = csvResults.SplitCsvAsString(true);
			return GetMinMax(resultSplit, out predictMin, out predictMax);
		}

		public static bool GetMinMax(IEnumerable<string> predictResults, out double predictMin, out double predictMax)
		{
			const string nan = "NaN";
			var results = from x in predictResults where x != nan select x;
			if (!results.Any())
			{
				predictMin = predictMax = Double.NaN;
				return false;
			}

			// double.Parse throws FormatException on any other non-numeric entry, such as an empty
			// string.
			var converted = results.Select(double.Parse).ToArray();
			predictMin = converted.Min();
			predictMax = converted.Max();
			return true;
		}
	}
}
