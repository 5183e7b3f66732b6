/*
 * Carries the path of an updated analysis report and the paths of its side files to event
 * handlers; both values are set once in the constructor and exposed read-only.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.Analysis.Core
{
	public class AnalysisReportUpdatedEventArgs : EventArgs
	{
		private readonly string reportFilePath;
		private readonly IEnumerable<string> reportSideFilePaths;

		public AnalysisReportUpdatedEventArgs(string reportFilePath, IEnumerable<string> reportSideFilePaths)
		{
			this.reportFilePath = reportFilePath;
			this.reportSideFilePaths = reportSideFilePaths;
		}

		public string ReportFilePath => reportFilePath;

		public IEnumerable<string> ReportSideFilePaths => reportSideFilePaths;
	}
}
