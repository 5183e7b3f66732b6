/*
 * Read-only holder for per-container dose values, a flag for the common container and a common
 * doses array; the array is stored and returned as the same reference, so callers can change its
 * elements.
 */
using NormeRex.Data.Pmc;

namespace NormeRex.Desktop.Controls
{
	public class DosesData
	{
		private readonly Containers<double> containers;
		private readonly bool useCommonContainer;
		private readonly double[] commonDoses;

		public DosesData(Containers<double> containers, bool useCommonContainer, double[] commonDoses)
		{
			this.containers = containers;
			this.useCommonContainer = useCommonContainer;
			this.commonDoses = commonDoses;
		}

		public Containers<double> Containers => containers;

		public bool UseCommonContainer => useCommonContainer;

		public double[] CommonDoses => commonDoses;
	}
}
