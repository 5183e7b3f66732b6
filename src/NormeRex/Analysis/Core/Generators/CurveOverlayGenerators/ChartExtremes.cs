/*
 * Tracks the smallest and largest x and y seen across a run of points and turns them into Bounds.
 * Probe passes each point to four Extremum trackers. A min tracker replaces its value when the new
 * value is smaller, and a max tracker when it is larger. The first probed value always seeds a
 * tracker, so probing x = 5, 2, 8 gives x bounds of (2, 8). With no probes, both bounds read (0,
 * 0).
 */
using System;

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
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

	internal class Extremum<T>
	{
		public T Current { get; private set; }

		private Func<T, T, bool> ProbeFunc { get; }

		private bool _hasValue;

		public Extremum(Func<T, T, bool> probeFunc, T current = default)
		{
			Current = current;
			_hasValue = current != null && !current.Equals(default(T));
			ProbeFunc = probeFunc ?? throw new ArgumentNullException(nameof(probeFunc));
		}

		public void Probe(T value)
		{
			if (Current != null)
			{
				// A starting value equal to default(T) counts as unset and is always replaced;
				// once a value has been probed it is kept unless probeFunc says otherwise.
				if (_hasValue)
				{
					if (!ProbeFunc(Current, value))
						return;
				}
			}
			Current = value;
			_hasValue = value != null;
		}
	}
}
