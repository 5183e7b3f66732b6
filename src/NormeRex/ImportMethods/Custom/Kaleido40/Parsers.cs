using System;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	/// <summary>
	/// Contains parsers used to describe matrix data.
	/// </summary>
	internal static class Parsers
	{
		public static ArgParser Time => new ArgParser(GetTime);

		public static ArgParser Repeat => new ArgParser(GetRepeat);

		public static ArgParser Window => new ArgParser(GetWindow);

		public static ValueParser Signal1 => new ValueParser(GetChannel1Signal);

		public static ValueParser Signal2 => new ValueParser(GetChannel2Signal);

		public static ValueParser Result1 => new ValueParser(GetChannel1Result);

		public static ValueParser Result2 => new ValueParser(GetChannel2Result);

		public static ValueParser ResultMP => new ValueParser(GetChannelMPResult);

		public static ValueParser ResultRatio => new ValueParser(GetRatioResult);

		public static ValueParser ResultHTRFRatio => new ValueParser(GetHTRFRatioResult);

		/// <summary>
		/// Gets a filter that accepts all data points (used for plate scan all operations).
		/// </summary>
		/// <returns>Filter accepting all data points.</returns>
		public static DpFilter GetAll()
		{
			return data => true;
		}

		/// <summary>
		/// Gets a filter that accepts datapoints from given step.
		/// </summary>
		/// <param name="step">Repeat number that should be accepted by filter.</param>
		/// <returns>Filter accepting datapoints with a given repeat number.</returns>
		public static DpFilter GetFilterByStep(int step)
		{
			// Accepts only data points whose repeat equals the given step.
			return data => data.Repeat == step;
		}

		private static string GetChannel1Signal(measurementData dp)
		{
			return dp.Signal_Channel_1.Value;
		}

		private static string GetChannel2Signal(measurementData dp)
		{
			return dp.Signal_Channel_2.Value;
		}

		private static string GetChannel1Result(measurementData dp)
		{
			return dp.Result_Channel_1.Value;
		}

		private static string GetChannel2Result(measurementData dp)
		{
			return dp.Result_Channel_2.Value;
		}

		private static string GetRatioResult(measurementData dp)
		{
			return dp.Result_Ratio.Value;
		}

		private static string GetHTRFRatioResult(measurementData dp)
		{
			return dp.Result_HTRFRatio.Value;
		}

		private static string GetChannelMPResult(measurementData dp)
		{
			return dp.Result_mP.Value;
		}

		private static double GetTime(measurementData data)
		{
			// Time is converted to seconds, e.g. "00:01:30.5" gives 90.5.
			return TimeSpan.Parse(data.Time.Value).TotalMilliseconds / 1000.0;
		}

		private static double GetRepeat(measurementData data)
		{
			return data.Repeat;
		}

		private static double GetWindow(measurementData data)
		{
			return data.Window;
		}

		public static DpFilter GetFilter(MatrixAddress address)
		{
			// A null coordinate matches every data point on that axis; both conditions must hold.
			return data => (
                (address.Repeat == null || address.Repeat.Value == data.Repeat) &&
                (address.Window == null || address.Window.Value == data.Window)
			);
		}
	}
}
