/*
 * Runs a quality-control analysis for one report and folds its outcome into that report before
 * writing the report back to its file. Execute stores the ReportContext, and every later step
 * reads the settings, paths, assay and target report from it. The analysis runs only when the QC
 * license feature is present, the protocol QC exists and its settings are present. A calculated
 * result fills the report's placeholders and, if the protocol asks for it, merges QC content into
 * the report. Otherwise any QC placeholders and their content are stripped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Licensing;
using NormeRex.Desktop.Analysis;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Data.MatrixTransform;
using NormeRex.Analysis.Scripts;
using NormeRex.QualityControl;
using NormeRex.Desktop.QualityControl;
using NormeRex.Data.Xml;
using NormeRex.Data.Analysis;
using NormeRex.Data;
using LicenseFeatures = NormeRex.PlugIns.Licensing.Features;

namespace ImportWizard
{
	class QualityControlReporter
	{
		readonly IDependencyContainer container;
		readonly QualityControlAnalysis qualityControlAnalysis;
		/// <summary>
		/// Set only by Execute; the report-related properties below dereference it, so they throw
		/// NullReferenceException if used before Execute has run.
		/// </summary>
		ReportContext parameters;
		/// <summary>
		/// Read once in the constructor, so the license check is not repeated on each Execute.
		/// </summary>
		readonly bool hasFeature;

		internal QualityControlReporter(IDependencyContainer dependencyContainer)
		{
			var value = dependencyContainer;
			if (dependencyContainer == null)
			{
				{ throw new ArgumentNullException("container"); }
			}

			container = value;
			// Resolved once here, while the services below are resolved from the container on
			// every property access.
			qualityControlAnalysis = Container.Resolve<QualityControlAnalysis>();
			hasFeature = CheckFeature();
		}

		private IDependencyContainer Container
		{
			get { return container; }
		}

		private INotificationService NotificationService
		{
			get { return Container.Resolve<INotificationService>(); }
		}

		private IProtocolQCGateway ProtocolQcGateway
		{
			get { return Container.Resolve<IProtocolQCGateway>(); }
		}

		private PackageContent PackageContent
		{
			get { return Container.Resolve<PackageContent>(); }
		}

		private NormeRex.PlugIns.Logging.ILog Log
		{
			get { return Container.Resolve<NormeRex.PlugIns.Logging.ILog>(); }
		}

		private NormeRex.PlugIns.Licensing.ILicenseFeatures Licensing
		{
			get { return Container.Resolve<NormeRex.PlugIns.Licensing.ILicenseFeatures>(); }
		}

		private IProcessorDataFactory ProcessorDataFactory
		{
			get { return Container.Resolve<IProcessorDataFactory>(); }
		}

		private IAnalysisContextFactory AnalysisContextFactory
		{
			get { return Container.Resolve<IAnalysisContextFactory>(); }
		}

		private QualityControlAnalysis QualityControlAnalysis
		{
			get { return qualityControlAnalysis; }
		}

		private ReportContext Parameters
		{
			get { return parameters; }
			set { parameters = value; }
		}

		private NormeRex.Data.Xml.QualityControl Settings
		{
			get { return Parameters.Settings; }
		}

		private string ReportFilePath
		{
			get { return Parameters.ReportFilePath; }
		}

		private Report TargetReport
		{
			get { return Parameters.Report; }
		}

		private string ResultsFilePath
		{
			get { return Parameters.ResultsFilePath; }
		}

		private assay Assay
		{
			get { return Parameters.Assay; }
		}

		private bool IsMta { get { return Parameters.IsMta; } }

		private bool HasFeature { get { return hasFeature; } }

		private bool CheckFeature()
		{
			return Licensing.HasFeature(LicenseFeatures.QC);
		}

		/// <summary>
		/// The steps run in a fixed order: the outcome is computed, applied to the in-memory
		/// TargetReport, and then written to ReportFilePath. The report is saved even when no
		/// analysis was done.
		/// </summary>
		public void Execute(ReportContext context)
		{
			var value = context;
			if (context == null)
			{
				{ throw new ArgumentNullException("parameters"); }
			}

			Parameters = value;
			var outcome = CalculateOutcome();
			ApplyOutcome(outcome);
			SaveReport();
		}

		private AnalysisOutcome CalculateOutcome()
		{
			if (CanPerformAnalysis())
			{
				return AnalysisOutcome.Calculated(PerformAnalysis());
			}
			return AnalysisOutcome.Uncalculated;
		}

		/// <summary>
		/// The license is checked first, so the protocol gateway and settings are not consulted
		/// without the QC feature.
		/// </summary>
		private bool CanPerformAnalysis()
		{
			if (HasFeature)
			{
				return IsConfigurationValid();
			}
			return false;
		}

		/// <summary>
		/// A protocol without QC returns false with no message; QC that exists but has null
		/// Settings is treated as a corrupted configuration and is logged and shown to the user.
		/// </summary>
		private bool IsConfigurationValid()
		{
			if (!ProtocolQcGateway.Exists())
			{
				return false;
			}
			if (Settings != null)
			{
				return true;
			}
			ReportCorruptedConfiguration();
			return false;
		}

		private void ReportCorruptedConfiguration()
		{
			Log.Error("Unable to perform a QC Analysis with the given configuration. QC configuration " + PackageContent.Protocol.QualityControlSettingsPath + " corrupted.");
			var notification =
				NotificationService.Show("Unable to perform a QC Analysis with the given configuration. Please see details in a log file.",
					"QC Analysis Failed", NotificationType.Error);
		}

		private QualityControlAnalysisResult PerformAnalysis()
		{
			return QualityControlAnalysis.PerformAnalysis(Settings, new QcConfiguration(false),
				CreateQualityMeasurement());
		}

		private ResultsQualityMeasurement CreateQualityMeasurement()
		{
			return ResultsQualityMeasurement.CreateCurrent(ProcessorDataFactory, AnalysisContextFactory,
				ReportFilePath, ResultsFilePath, Assay);
		}

		/// <summary>
		/// Placeholders are filled whenever a result exists, even when QC is not included in the
		/// report. The merged flag makes the QC placeholders go away in the other cases: no result,
		/// or a result that is not merged.
		/// </summary>
		private void ApplyOutcome(AnalysisOutcome outcome)
		{
			var merged = false;
			if (outcome.IsCalculated)
			{
				ReplacePlaceholders(outcome.Result.EnumerateVariables());
				if (ProtocolQcGateway.IsIncludedToReport())
				{
					Report qcReport =
						CreateQcReport(outcome.Result);
					MergeQcReport(qcReport);
					merged = true;
				}
			}
			if (!merged)
			{
				RemoveQcPlaceholders();
			}
		}

		/// <summary>
		/// A successful result supplies its own merged report; a failed one becomes a report
		/// holding a single wrapped, red text with the error message.
		/// </summary>
		private Report CreateQcReport(QualityControlAnalysisResult result)
		{
			if (result.IsSuccess)
			{
				return result.GenerateMergedReport();
			}

			return new Report
			{
				Items = new[] { CreateErrorText(result.ErrorMessage) }
			};
		}

		private BaseReportElement CreateErrorText(string message)
		{
			var text = new ReportText
			{
				WrapText = true,
				WrapTextSpecified = true
			};
			text.Text = new[] { message };
			text.Colour = "red";
			return text;
		}

		private void SaveReport()
		{
			var saved = ModelSerializer.SerializeToFile(TargetReport, ReportFilePath);
		}

		private void ReplacePlaceholders(IEnumerable<VectorVariable> variables)
		{
			var script = Container.Resolve<CalculationStartedScript>();
			// The replacer is disposed as soon as the target report has been processed.
			using (var replacer =
				new ReportPlaceholdersReplacer(
					ProcessorDataFactory, AnalysisContextFactory, script,
					Container.Resolve<IAnalysisSaamService>(), Parameters.Version, variables))
			{
				replacer.ReplacePlaceholders(TargetReport);
			}
		}

		/// <summary>
		/// Non-MTA reports get the QC content at the top. MTA reports get it in place of each QC
		/// placeholder.
		/// </summary>
		private void MergeQcReport(Report report)
		{
			if (!IsMta)
			{
				PrependReport(report);
				return;
			}
			InsertIntoPlaceholders(report);
		}

		/// <summary>
		/// For example, QC items [a, b] and target items [x, y] give [a, b, x, y].
		/// </summary>
		private void PrependReport(Report report)
		{
			TargetReport.Items =
				report.Items.Concat(TargetReport.Items).ToArray();
		}

		/// <summary>
		/// Each pass takes the first remaining placeholder, inserts fresh copies of the QC items at
		/// its index and then removes it. The removal lets ProcessElements move on to the next
		/// placeholder, and each placeholder gets its own copies.
		/// </summary>
		private void InsertIntoPlaceholders(Report report)
		{
			ProcessElements(IsQcPlaceholder, (element, elements) =>
				{
					var placeholder = (BaseReportElementWithId)element;
					var copies = CopyElements(report, placeholder);
					var index =
						elements.IndexOf(
							placeholder);
					elements.InsertRange(index, copies);
					var removed = elements.Remove(
						placeholder);
				});
		}

		/// <summary>
		/// Runs lazily, item by item, when InsertRange enumerates it. Copied ids get the
		/// placeholder id as a prefix: placeholder "P1" and item "Chart" give "P1Chart". Copies
		/// without a sheet name take the placeholder's sheet name.
		/// </summary>
		private static IEnumerable<BaseReportElement> CopyElements(Report report,
			BaseReportElementWithId placeholder)
		{
			var items = report.Items;
			for (var index = 0; index < items.Length; ++index)
			{
				var copy = items[index].CreateCopy();
				var elementWithId = copy as BaseReportElementWithId;
				if (elementWithId != null)
				{
					elementWithId.SheetName = elementWithId.SheetName ??
					                          placeholder.SheetName;
					elementWithId.Id = placeholder.Id + elementWithId.Id;
				}
				yield return copy;
			}
		}

		private void RemoveQcPlaceholders()
		{
			ProcessElements(IsQcPlaceholder, RemovePlaceholderAndContent);
		}

		/// <summary>
		/// Works on a list copy and searches again from the start after each action, so the action
		/// may change the list. The action must remove or change the matched element, or the same
		/// element is found again. The list is written back as the report's items only at the end.
		/// </summary>
		private void ProcessElements(Func<BaseReportElement, bool> predicate,
			Action<BaseReportElement, List<BaseReportElement>> action)
		{
			var elements = TargetReport.Items.ToList();
			for (var element = elements.FirstOrDefault(predicate);
				element != null;
				element = elements.FirstOrDefault(predicate))
			{
				action(element, elements);
			}
			TargetReport.Items = elements.ToArray();
		}

		/// <summary>
		/// An element counts as a placeholder only if its Text contains the token and it has a
		/// non-empty Id, since that Id is later used to prefix or match content.
		/// </summary>
		private static bool IsQcPlaceholder(BaseReportElement element)
		{
			if (element.Text != null &&
			    element.Text.Contains("{QCContentPlaceHolder}"))
			{
				var elementWithId =
					element as BaseReportElementWithId;
				if (elementWithId != null)
				{
					return !string.IsNullOrEmpty(elementWithId.Id);
				}
			}
			return false;
		}

		/// <summary>
		/// Matches only ReportText elements whose Id contains the given id as a substring. This
		/// finds copies made by CopyElements, for example "P1Chart" for "P1".
		/// </summary>
		internal static Func<BaseReportElement, bool> CreateIdMatcher(string id)
		{
			return element =>
			{
				var text = element as ReportText;
				return text != null && text.Id != null && text.Id.Contains(id);
			};
		}

		/// <summary>
		/// The placeholder itself is removed first, so the loop in ProcessElements does not find it
		/// again.
		/// </summary>
		private void RemovePlaceholderAndContent(BaseReportElement element, List<BaseReportElement> elements)
		{
			var placeholder = (BaseReportElementWithId)element;
			var removed = elements.Remove(element);
			// The content goes from the outer pass's list, the one written back to the report.
			elements.RemoveAll(new Predicate<BaseReportElement>(CreateIdMatcher(placeholder.Id)));
		}

		/// <summary>
		/// Pairs a calculated flag with its result. Uncalculated carries a null Result, so callers
		/// check IsCalculated before reading Result.
		/// </summary>
		class AnalysisOutcome
		{
			readonly bool isCalculated;
			readonly QualityControlAnalysisResult result;

			AnalysisOutcome(bool calculated,
				QualityControlAnalysisResult analysisResult)
			{
				isCalculated = calculated;
				result = analysisResult;
			}

			public bool IsCalculated { get { return isCalculated; } }

			public QualityControlAnalysisResult Result { get { return result; } }

			/// <summary>
			/// Each access builds a new instance.
			/// </summary>
			public static AnalysisOutcome Uncalculated
			{
				get { return new AnalysisOutcome(false, null); }
			}

			public static AnalysisOutcome Calculated(QualityControlAnalysisResult result)
			{
				return new AnalysisOutcome(true, result);
			}
		}
	}
}
