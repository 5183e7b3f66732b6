/*
 * Tracks the smallest and largest x and y over the included points and reports them as x and y
 * segment ranges. Each point goes to four trackers, which replace their value when empty or when
 * their comparison favors the offered value.
 */
namespace Charting
{
	internal class RangsolmeVio
	{
		/// <summary>
		/// The probe is true when the current value exceeds the offered one, so this tracker keeps
		/// the minimum.
		/// </summary>
		private readonly ExtremumTracker<double> _minX = new ExtremumTracker<double>((x, y) => x > y);

		private readonly ExtremumTracker<double> _maxX = new ExtremumTracker<double>((x, y) => x < y);

		private readonly ExtremumTracker<double> _minY = new ExtremumTracker<double>((x, y) => x > y);

		private readonly ExtremumTracker<double> _maxY = new ExtremumTracker<double>((x, y) => x < y);

		private ExtremumTracker<double> MinX => _minX;

		private ExtremumTracker<double> MaxX => _maxX;

		private ExtremumTracker<double> MinY => _minY;

		private ExtremumTracker<double> MaxY => _maxY;

		public void IncludePoint(double x, double y)
		{
			MinX.Offer(x);
			MaxX.Offer(x);
			MinY.Offer(y);
			MaxY.Offer(y);
		}

		public SegmentRange GetXRange() => new SegmentRange(MinX.Current, MaxX.Current);

		public SegmentRange GetYRange() => new SegmentRange(MinY.Current, MaxY.Current);
	}

	internal class ExtremumTracker<T>
	{
		private bool _hasValue;

		/// <exception cref="System.ArgumentNullException"><paramref name="probeFunc"/> is <c>null</c>.</exception>
		public ExtremumTracker(System.Func<T, T, bool> probeFunc, T init = default(T))
		{
			if (probeFunc == null)
				throw new System.ArgumentNullException(nameof(probeFunc));

			Current = init;
			// An init equal to default(T), such as 0.0 for double, counts as no value, so the
			// first offer always replaces it.
			_hasValue = init != null && !init.Equals(default(T));
			ProbeFunc = probeFunc ?? throw new System.ArgumentNullException(nameof(probeFunc));
		}

		public T Current { get; private set; }

		private System.Func<T, T, bool> ProbeFunc { get; }

		public void Offer(T value)
		{
			if (Current == null || !_hasValue || ProbeFunc(Current, value))
			{
				Current = value;
				_hasValue = true;
			}
		}
	}
}
