using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Exceptions;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.Analysis.Core.Generators.GeneratorBases
{
	/// <summary>
	/// Base for generators that turn one report element into tables for a single container;
	/// subclasses supply the tables through GeneratePrivate and GenerateEmptyPrivate.
	/// </summary>
	public abstract class ReportItemGeneratorBase : MarshalByRefObject
	{
		/// <exception cref="ArgumentNullException"><paramref name="generatorContext" /> is <see langword="null" />.</exception>
		protected ReportItemGeneratorBase(IGeneratorContext generatorContext, ReportItemBase reportItem, bool evaluateIfExcluded)
		{
			GeneratorContext = generatorContext ?? throw new ArgumentNullException(nameof(generatorContext));
			ReportItem = reportItem;
			EvaluateIfExcluded = evaluateIfExcluded;
		}

		/// <summary>
		/// Process the report element ignoring its <see cref="NormeRex.Data.Xml.ReportItemBase.Include"/> setting.
		/// If true, the element will be processed implicitly, contributing to results that require the processing of
		/// report elements as a dependency.
		/// This is used, for example, to collect values from an excluded report element that is required
		/// to generate the accumulated value of an included report element that contains the execluded one.
		/// </summary>
		public bool EvaluateIfExcluded { get; }

		public IGeneratorContext GeneratorContext { get; }

		/// <summary>
		/// Starts at -1, which is not a valid container index, until a subclass assigns it.
		/// </summary>
		protected int ZContainerNum = -1;

		protected IAnalysisDependencies AnalysisDependencies => GeneratorContext.AnalysisDependencies;
		private int NumContainers => GeneratorContext.GetContainers().NumContainers;
		private IReadOnlyList<int> ActiveContainerIndices => GeneratorContext.GetActiveContainerIndices();

		protected ReportItemBase ReportItem { get; }
		protected ICalculationLoggerBase Logger { get; private set; }

		/// <exception cref="InvalidReportContentConfigurationException">An error occured during the generation of the report element.</exception>
		public IReadOnlyList<ITableData> Generate(int zContainerNum)
		{
			// Logging starts inside the try so that the finally block always closes the element's
			// log section, even when generation throws.
			try
			{
				StartLoggingPerReportElement(zContainerNum);
				return GenerateTables(zContainerNum);
			}
			catch (InvalidConfigurationException ex)
			{
				// Only the message and inner exception are carried over; the element's id and
				// display name are added so the report error points to the element that failed.
				throw new InvalidReportContentConfigurationException(ex.Message, ex.InnerException)
				{
					ReportElementId = ReportItem.Id,
					ReportElementName = ReportElementNameProvider.GetName(ReportItem)
				};
			}
			finally
			{
				FinishLoggingPerReportElement();
			}
		}

		/// <summary>
		/// The container check comes first, so an element outside its container scope is never
		/// evaluated, even when EvaluateIfExcluded is set.
		/// </summary>
		private IReadOnlyList<ITableData> GenerateTables(int zContainerNum)
		{
			if (!ValidateContainerInclusion(zContainerNum))
				return Array.Empty<ITableData>();

			if (ValidateReportItemInclusion())
				return GeneratePrivate(zContainerNum).ToArray();

			// An excluded element is still run for its side effects on dependent results, but its
			// tables are discarded.
			if (EvaluateIfExcluded)
				GeneratePrivate(zContainerNum).ToArray();

			return Array.Empty<ITableData>();
		}

		public IReadOnlyList<ITableData> GenerateEmpty(int zContainerNum)
		{
			// Unlike GenerateTables, EvaluateIfExcluded is ignored here; an excluded element
			// yields no empty tables.
			if (!ValidateContainerInclusion(zContainerNum) || !ValidateReportItemInclusion())
				return Array.Empty<ITableData>();

			return GenerateEmptyPrivate(zContainerNum).ToArray();
		}

		/// <returns>
		/// <see langword="true"/> if the specified <paramref name="zContainerNum"/> should be included in the generation; otherwise, <see langword="false"/>.
		/// </returns>
		public bool ValidateContainerInclusion(int zContainerNum)
		{
			switch (ReportItem.GetContainerInclusion(GeneratorContext.GetUsePlexContainers()))
			{
				case ContainerInclusionType.First:
					// Without an active-container list, the first container is index 0.
					return zContainerNum == (ActiveContainerIndices?.First() ?? 0);

				case ContainerInclusionType.All:
					return true;

				case ContainerInclusionType.Last:
					// Without an active-container list, the last container is NumContainers - 1,
					// e.g. 4 containers gives index 3.
					return zContainerNum == (ActiveContainerIndices?.Last() ?? NumContainers - 1);

				default:
					// Any ContainerInclusionType not handled above ends generation with an
					// exception.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <returns>
		/// <see langword="true"/> if <see cref="ReportItemBase.Include"/> is <see langword="true"/>; otherwise, if <c>false</c> logs a message and returns <see langword="false"/>.
		/// </returns>
		private bool ValidateReportItemInclusion()
		{
			if (ReportItem.Include)
				return true;

			LogSummary("Report element is excluded from the report");
			return false;
		}


		public IContextualEvaluator GetEvaluator() => GeneratorContext.AnalysisContext.GetEvaluator();

		/// <summary>
		/// The literal "Undefined" means no matrix is chosen and yields null; any other id is
		/// looked up in the matrix collection.
		/// </summary>
		protected IMatrixFacade GetMatrix(string matrixId) => string.Equals(matrixId, "Undefined") ? null : GeneratorContext.GetMatrices()[matrixId];

		protected virtual string GetReportItemId(int zContainerNum)
		{
			return AddPlateNumToId(ReportItem.Id, zContainerNum);
		}

		protected string AddPlateNumToId(string id, int zContainerNum)
		{
			return id.GetUniqueReportItemId(GeneratorContext.GetContainers(), GeneratorContext.GetUsePlexContainers(), zContainerNum);
		}

		/// <summary>
		/// Generates the report element and each of its child report elements. The resulting <see cref="ITableData"/>
		/// is not dependent upon it's <see cref="ReportItemBase.Include"/> property. Any parent
		/// report element will affect the reults represented in the <see cref="ITableData"/> result.
		/// </summary>
		protected abstract IEnumerable<ITableData> GeneratePrivate(int zContainerNum);

		protected abstract IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum);

		#region Log Messages

		private void StartLoggingPerReportElement(int zContainerNum)
		{
			// The id falls back to a placeholder so that the start message can be written before
			// ReportItem is used.
			var reportItemId = ReportItem?.Id ?? NormeRex.Data.Analysis.Constants.NotAvailable;
			// The container index is logged one-based, so index 0 appears as 1. The returned
			// logger becomes the parent of every later message for this element.
			Logger = GeneratorContext.Logger.Write($"Starting report \"{reportItemId}\" element generation. Container index: {zContainerNum + 1}", CalculationLogLevel.Summary);
			LogReportItemCommonSettings();
		}

		private void FinishLoggingPerReportElement()
		{
			LogSummary("Report element generation completed");
		}

		private void LogReportItemCommonSettings()
		{
			var summaryLogger = LogSummary("Report Item Common Settings");
			foreach (var reportItemSetting in GetReportItemSettings())
			{
				summaryLogger.Write(reportItemSetting, CalculationLogLevel.Summary);
			}
		}

		private IEnumerable<string> GetReportItemSettings()
		{
			yield return $"Include: {ReportItem.Include}";
			yield return $"Container inclusion: {ReportItem.ContainerInclusion}";
			yield return $"Sheet name: {FormatSettingStringValue(ReportItem.SheetName)}";
			yield return $"Title: {FormatSettingStringValue(ReportItem.Title)}";
		}

		public string FormatSettingStringValue(string value)
		{
			return !string.IsNullOrEmpty(value) ? value : "(Not Specified)";
		}

		protected ICalculationLoggerBase LogSummary(string message) => Write(message, CalculationLogLevel.Summary);
		protected ICalculationLoggerBase LogDetailed(string message) => Write(message, CalculationLogLevel.Detailed);
		protected ICalculationLoggerBase LogError(string message) => Write(message, CalculationLogLevel.Error);
		/// <summary>
		/// Before StartLoggingPerReportElement has run, Logger is null, so writes are dropped and
		/// the helpers return null.
		/// </summary>
		private ICalculationLoggerBase Write(string message, CalculationLogLevel level) => Logger?.Write(message, level);

		#endregion
	}
}
