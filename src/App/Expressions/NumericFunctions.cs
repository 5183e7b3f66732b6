/*
 * Evaluates numeric list functions whose argument string is parsed through the context's parser.
 * The trailing numbers are a threshold, or a center and a range, and the values before them are
 * the data. Results are counts, longest runs or booleans, and all are turned back into strings by
 * the context's formatter. The public methods share the private parse helpers and differ only in
 * the comparison or scan they apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
	internal class NumericFunctions
	{
		readonly NormeRex.PlugIns.Expressions.IFunctionContext context;
		
		public NumericFunctions(NormeRex.PlugIns.Expressions.IFunctionContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			this.context = context;
		}

		NormeRex.PlugIns.Expressions.IFunctionContext Context
		{
			get
			{
				return context;
			}
		}

		public string IsInPmRange(string arguments)
		{
			// The bounds are inclusive: center 10 and range 2 accept values from 8 to 12.
			var (values, center, range) = ParseValuesWithRange(arguments, "isinpmrange");
			double lower = center - range;
			double upper = center + range;
			return Context.Formatter.Format(values.All(value => value >= lower && value <= upper));
		}

		public string NumConsecutiveAbove(string arguments)
		{
			// The comparison is strict, so a value equal to the threshold breaks a run.
			return FormatLongestRun(arguments, "numconsecutiveabove", (double value, double threshold) => value > threshold);
		}

		public string NumConsecutiveBelow(string arguments)
		{
			return FormatLongestRun(arguments, "numconsecutivebelow", (double value, double threshold) => value < threshold);
		}

		string FormatLongestRun(string arguments, string functionName, Func<double, double, bool> comparer)
		{
			var (values, threshold) = ParseValuesWithThreshold(arguments, functionName);
			return Context.Formatter.Format(GetLongestRun(values, value => comparer(value, threshold)));
		}

		/// <summary>
		/// Returns the length of the longest unbroken stretch of values that match. With threshold
		/// 2, the values 3, 4, 1, 5 give runs of 2 and 1, so the result is 2.
		/// </summary>
		int GetLongestRun(IEnumerable<double> values, Func<double, bool> predicate)
		{
			int max = 0;
			int num = 0;

			foreach (double d in values)
			{
				if (predicate(d))
				{
					num++;
				}
				else
				{
					// The run is closed only here or after the loop, so max is updated before the
					// counter resets.
					max = Math.Max(max, num);
					num = 0;
				}
			}

			// A run that lasts to the last value is never closed inside the loop, so it is counted
			// here.
			max = Math.Max(max, num);
			return max;
		}

		public string NumAbove(string arguments)
		{
			return FormatCount(arguments, "numabove", (double value, double limit) => value > limit);
		}

		public string NumBelow(string arguments)
		{
			return FormatCount(arguments, "numbelow", (double value, double limit) => value < limit);
		}

		string FormatCount(string arguments, string functionName, Func<double, double, bool> comparer)
		{
			var (values, threshold) = ParseValuesWithThreshold(arguments, functionName);
			return Context.Formatter.Format(values.Count(value => comparer(value, threshold)));
		}

		public string NumConsecutiveAboveOrBelow(string arguments)
		{
			var (values, threshold) = ParseValuesWithThreshold(arguments, "numconsecutiveaboveorbelow");
			// Passing the threshold as both bounds means only values equal to it count as in
			// between.
			return Context.Formatter.Format(GetLongestAboveOrBelowRun(values, threshold, threshold));
		}

		public string NumConsecutiveAboveOrBelowRange(string arguments)
		{
			var (values, center, range) = ParseValuesWithRange(arguments, "numconsecutiveaboveorbelowrange");
			return Context.Formatter.Format(GetLongestAboveOrBelowRun(values, center - range, center + range));
		}

		/// <summary>
		/// Finds the longest stretch of values that are all above upper or all below lower. Values
		/// inside the bounds end a run. For example, with both bounds at 2, the values 5, 6, 1, 0,
		/// -1 give an above run of 2 and a below run of 3, so the result is 3.
		/// </summary>
		static int GetLongestAboveOrBelowRun(IEnumerable<double> values, double lower, double upper)
		{
			bool flag = false;
			int v = 0;
			int count = 0;

			using (IEnumerator<double> enumerator = values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					double v2 = enumerator.Current;

					// The value is classified as true when above, false when below, and null when
					// in between.
					bool? v3 = v2 > upper ? true : (v2 < lower ? new bool?(false) : null);

					// A null never equals flag, so an in-range value always takes the else branch.
					if (v3 == flag)
					{
						count++;
					}
					else
					{
						v = Math.Max(count, v);
						// A new run starts at 1 if the value is on a side, or at 0 if it is in
						// range. Flipping flag makes the next value on the same side extend the
						// run.
						count = v3.HasValue ? 1 : 0;
						flag = !flag;
					}
				}
			}

			v = Math.Max(count, v);
			return v;
		}

		public string HasAboveAndBelowRange(string arguments)
		{
			var (values, center, range) = ParseValuesWithRange(arguments, "hasaboveandbelowrange");
			return Context.Formatter.Format(HasAboveAndBelow(values, center - range, center + range));
		}

		/// <summary>
		/// Reports whether at least one value lies strictly above upper and at least one strictly
		/// below lower.
		/// </summary>
		bool HasAboveAndBelow(IEnumerable<double> values, double lower, double upper)
		{
			bool flag = false;
			bool flag2 = false;

			using (IEnumerator<double> enumerator = values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					double v = enumerator.Current;
					flag = flag || v > upper;
					flag2 = flag2 || v < lower;

					// Once both sides have been seen the answer cannot change, so the rest of the
					// values are skipped.
					if (flag && flag2)
					{
						break;
					}
				}
			}

			return flag && flag2;
		}

		(IEnumerable<double> Values, double Center, double Range) ParseValuesWithRange(string arguments, string functionName)
		{
			// A minimum of 3 numbers is asked for, because the last two are the center and the
			// range.
			double[] array = ParseNumbers(arguments, functionName, 3);
			double item = array[array.Length - 2];
			double last = array.Last();

			if (last < 0)
			{
				// The error index points at the range, which is the last number in the list.
				throw new FunctionArgumentException(functionName, array.Length - 1, "The range must be a non-negative floating point number.");
			}

			// For example, 1, 2, 3, 10, 2 gives the values 1, 2, 3 with center 10 and range 2.
			return (array.Take(array.Length - 2), item, last);
		}

		(IEnumerable<double> Values, double Threshold) ParseValuesWithThreshold(string arguments, string functionName)
		{
			double[] array = ParseNumbers(arguments, functionName, 2);
			// The last number is the threshold, and all the numbers before it are the values.
			return (array.Take(array.Length - 1), array.Last());
		}

		double[] ParseNumbers(string arguments, string functionName, int minimumCount = 1)
		{
			return Context.Parser.ParseNumeric(arguments, new NumericalFunctionSignature(functionName, minimumCount, null));
		}
	}
}
