/*
 * Holds an id, an enlist flag that defaults to true, and a callback that Add runs; a null callback
 * makes Add do nothing.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	public class ReportElementConfigurationViewModel
	{
		public ReportElementConfigurationViewModel(string id, Action addReport, bool shouldEnlist=true)
		{
			Id = id;
			ShouldEnlist = shouldEnlist;
			AddReportAction = addReport;
		}

		private Action AddReportAction { get; }
		public string Id { get; }
		public bool ShouldEnlist { get; }

		public void Add()
		{
			AddReportAction?.Invoke();
		}
	}
}
