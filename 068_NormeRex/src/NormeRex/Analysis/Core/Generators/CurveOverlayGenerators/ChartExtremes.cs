using System;

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
	/// <summary>
	/// Tracks the running minimum and maximum of the probed X and Y values to give the chart
	/// bounds.
	/// </summary>
	internal class ChartExtremes
	{
		private Extremum<double> MinX { get; } = CreateMin();
		private Extremum<double> MaxX { get; } = CreateMax();
		private Extremum<double> MinY { get; } = CreateMin();
		private Extremum<double> MaxY { get; } = CreateMax();

		private static Extremum<double> CreateMin()
		{
			return new Extremum<double>((current, v) => current > v);
		}

		private static Extremum<double> CreateMax()
		{
			return new Extremum<double>((current, v) => current < v);
		}

		public void Probe(double x, double y)
		{
			MinX.Probe(x);
			MaxX.Probe(x);
			MinY.Probe(y);
			MaxY.Probe(y);
		}

		public Bounds GetXBounds()
		{
			return new Bounds(MinX.Current, MaxX.Current);
		}

		public Bounds GetYBounds()
		{
			return new Bounds(MinY.Current, MaxY.Current);
		}
	}

	/// <summary>
	/// Keeps the current extreme value. probeFunc(current, value) returns true when value should
	/// replace current.
	/// </summary>
	internal class Extremum<T>
	{
		public T Current { get; private set; }

		private Func<T, T, bool> ProbeFunc { get; }

		public Extremum(Func<T, T, bool> probeFunc, T current = default)
		{
			Current = current;
			ProbeFunc = probeFunc ?? throw new ArgumentNullException(nameof(probeFunc));
		}

		public void Probe(T value)
		{
			if (Current != null)
			{
				var defaultValue = default(T);
				// A current value equal to default(T), which is 0 for double, counts as unset and
				// is always replaced. So a genuine 0 extreme gets overwritten by the next probe.
				if (!Current.Equals(defaultValue))
				{
					if (!ProbeFunc(Current, value))
						return;
				}
			}
			Current = value;
		}
	}
}
