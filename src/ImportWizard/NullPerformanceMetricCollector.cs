/*
 * Performance metric collector that records nothing: every setter is empty, Export returns null,
 * and Start returns a scope whose Dispose does nothing, so callers keep their using blocks
 * unchanged.
 */
using System;
using NormeRex.Desktop.Performance;

namespace ImportWizard
{
	internal class NullPerformanceMetricCollector : IPerformanceMetricCollector
	{
		public void CollectMachineData()
		{
		}

		public void SetApplication(string name, Version version = null)
		{
		}

		public void SetApplicationArgument(string name, string value)
		{
		}

		public void SetMetricValue(string id, double value)
		{
		}

		/// <summary>
		/// PerformanceReporter.ExportInternal returns on a null report, so no file or directory is
		/// created.
		/// </summary>
		public ApplicationPerformanceReport Export() => null;

		public IDisposable Start(string id) => new NullMetricScope();

		private class NullMetricScope : IDisposable
		{
			public void Dispose()
			{
			}
		}
	}
}
