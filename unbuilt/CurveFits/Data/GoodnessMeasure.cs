/*
 * Holds one immutable goodness-of-fit result, pairing a measure kind with its numeric value, and
 * turns that kind into a short display label.
 */
using System;

namespace CurveFits.Data
{
	public class GoodnessMeasure
	{
		private readonly GoodnessMeasureType _type;
		private readonly double _value;

		public GoodnessMeasure(GoodnessMeasureType type, double value)
		{
			_type = type;
			_value = value;
		}

		public GoodnessMeasureType Type
		{
			get { return _type; }
		}

		public double Value
		{
			get { return _value; }
		}

		/// <summary>
		/// Throws for the same kinds that TypeToString rejects.
		/// </summary>
		public string ShortName
		{
			get { return TypeToString(Type); }
		}

		public static string TypeToString(GoodnessMeasureType type)
		{
			switch (type)
			{
					case GoodnessMeasureType.RSquared:
					return "R²";
					case GoodnessMeasureType.AdjustedRSquared:
					return "aR²";
					case GoodnessMeasureType.FStatistic:
					return "F";
					case GoodnessMeasureType.PValue:
					return "P";
					case GoodnessMeasureType.StandardError:
					return "SE";
					case GoodnessMeasureType.RMS:
					return "RMS";
					default:
					// Any value outside the six listed cases lands here, such as an integer cast
					// to the enum.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
