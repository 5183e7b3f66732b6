/*
 * Wraps a metric collector to time application phases and write the results to an XML file. The
 * constructor registers the executing assembly's name and version. SetLaunchArguments records the
 * package path, raw data path and Calculate flag, and StartMetric returns the collector's
 * disposable timing scope, mapping fixed levels to tag names. SaveReport gathers machine data,
 * exports and serializes to the SetReportPath path or a timestamped default, logging failures
 * without throwing.
 */
using System;
using System.IO;
using System.Reflection;
using JetBrains.Annotations;
using NormeRex.Data;
using NormeRex.Desktop.Performance;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;

namespace ImportWizard
{
	internal class PerformanceReporter
	{
		private const string ReportExtension = ".mad.metrics.xml";

		private readonly IPerformanceMetricCollector _collector;
		private readonly ILog _log;

		/// <summary>
		/// Only Level.Fourth increments it, so successive calculations on one reporter get distinct
		/// tags.
		/// </summary>
		private int _calculationCounter;
		private string _filePath;

		public PerformanceReporter(IPerformanceMetricCollector collector, ILog log)
		{
			_log = log ?? throw new ArgumentNullException(nameof(log));
			_collector = collector ?? throw new ArgumentNullException(nameof(collector));

			Initialize();
		}

		private IPerformanceMetricCollector Collector => _collector;

		private ILog Log => _log;

		private void Initialize()
		{
			var currentAssemblyName = Assembly.GetExecutingAssembly().GetName();
			Collector.SetApplication(currentAssemblyName.Name, currentAssemblyName.Version);
		}

		public void SetLaunchArguments(AnalysisLaunchParameters parameters)
		{
			Collector.SetApplicationArgument("AssayPackageFilePath", parameters.AssayPackageFilePath);
			Collector.SetApplicationArgument("RawDataFilePath", parameters.RawDataFilePath);
			Collector.SetApplicationArgument("Calculate", parameters.Calculate.ToString());
		}

		public IDisposable StartMetric(Level metric)
		{
			var metricTag = GetMetricTag(metric);
			return Collector.Start(metricTag);
		}

		private string GetMetricTag(Level metric)
		{
			switch (metric)
			{
				case Level.First:
					return "Load";
				case Level.Second:
					return "LoadPackage";
				case Level.Third:
					return "Unpack";
				case Level.Fourth:
					// Pre-increment: the first calculation is tagged "Calculation1", the second
					// "Calculation2".
					return $"Calculation{++_calculationCounter}";
				default:
					throw new NotSupportedException($"The {metric} metric is not supported.");
			}
		}

		public IDisposable StartMetric(string id)
		{
			return Collector.Start(id);
		}

		public void SaveReport()
		{
			try
			{
				ExportInternal();
			}
			catch (Exception exception)
			{
				Log.Error("Failed to save the performance report.", exception);
			}
		}

		private void ExportInternal()
		{
			Collector.CollectMachineData();
			// A null report, as the null collector returns, means nothing is written.
			var report = Collector?.Export();
			if (report == null)
			{
				return;
			}

			var filePath = GetFilePath();
			EnsureDirectory(filePath);
			Save(filePath, report);
		}

		private void Save(string filePath, ApplicationPerformanceReport report)
		{
			var result = ModelSerializer.SerializeToFile(report, filePath);
		}

		private void EnsureDirectory(string filePath)
		{
			var directory = Path.GetDirectoryName(filePath);
			// Guards paths with no directory part, for which there is nothing to create.
			if (String.IsNullOrEmpty(directory))
			{
				return;
			}

			if (!Directory.Exists(directory))
			{
				var unused = Directory.CreateDirectory(directory);
			}
		}

		public void SetReportPath(string filePath)
		{
			_filePath = filePath;
		}

		[NotNull]
		private string GetFilePath()
		{
			if (!String.IsNullOrEmpty(_filePath))
			{
				// A relative path resolves against the current working directory at save time.
				return Path.GetFullPath(_filePath);
			}

			return GetDefaultFilePath();
		}

		private static string GetDefaultFilePath()
		{
			// The time uses hyphens instead of colons, which Windows file names reject; two saves
			// within the same second produce the same name.
			var fileName =
				$"PerformanceReport_{DateTime.Now:yyyy-MM-ddTHH-mm-ss}{ReportExtension}";

			// Personal is the user's Documents folder; EnsureDirectory creates the
			// PerformanceReports subfolder if it is missing.
			var directory = Environment.GetFolderPath(
				Environment.SpecialFolder.Personal);

			return Path.Combine(directory, "PerformanceReports", fileName);
		}
	}
}
