/*
 * Exports a report by passing the XML report to the reporting core for conversion. It turns the
 * result into a success carrying the results folder, or into an error. Conversion warnings can be
 * shown as notifications, and help links inside them become actions that open the matching help
 * topic.
 */
namespace ImportWizard
{
	using System.Linq;
	using NormeRex;
	using NormeRex.Desktop.Reporting;
	using NormeRex.ReportXmlConversion;
	using Packages = NormeRex.PlugIns.Packages;
	using Saam = NormeRex.PlugIns.Saam;

	internal class XmlReportConverter : ExportStrategyBase
	{
		public XmlReportConverter(NormeRex.PlugIns.IDependencyContainer dependencies) : base(dependencies)
		{
		}

		protected override ExportOutcome CreateExportResult(string resultsfolder, ExportRequest request)
		{
			NormeRex.Desktop.Reporting.Reporting reporting = ReportingCore;
			Packages.IAssayPackageContent package = Package;
			string convertedReport = reporting.ConvertXmlReport(package?.Protocol, request.ReportFilePath,
				request.Configuration.GetExportResultsSaveFormat(), resultsfolder, request.TargetType,
				SaamForPdf(request.ShowConversionWarningSaamForPdf));
			// A null or empty string from the conversion counts as failure. On success, the
			// outcome points at the results folder rather than the converted file.
			return !string.IsNullOrEmpty(convertedReport)
				? ExportOutcome.ForFilePath(resultsfolder)
				: ExportOutcome.ForError(StringToRichTextMessageConverter.ToRichText("Failed to export report."));
		}

		/// <summary>
		/// When warnings are turned off, a handler that does nothing is passed, so the conversion
		/// always has a handler to call.
		/// </summary>
		private SaamNotificationHandler SaamForPdf(bool showSaamForPdf) => showSaamForPdf
			? new SaamNotificationHandler(ReportConversionWarningSaam)
			: new SaamNotificationHandler((info, links) => { });

		private LinkAction LinkAction(LinkActionBase requestedAction)
		{
			// Only open-help links get behaviour; any other link type becomes an action that does
			// nothing.
			var openHelpLinkdAction = TryCastToOpenHelpLinkActionCaster.TryCast(requestedAction);
			return openHelpLinkdAction == null
				? new LinkAction(info => { })
				: new LinkAction(info => ContextHelp.ShowTopic(openHelpLinkdAction.TopicId, ActiveWindowHolder.ActiveWindow));
		}

		private void ReportConversionWarningSaam(string message, LinkActionBase[] links)
		{
			SaamProvider.Display(Saam.KnownNotifications.XmlConversionWarning,
				Saam.SaamMessageType.Warning, true, true, message, links.Select(LinkAction).ToArray());
		}
	}
}
