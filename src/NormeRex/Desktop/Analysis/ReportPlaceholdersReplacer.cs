/*
 * Fills in a loaded report's placeholders with the results of a stored analysis run. The
 * constructor reads the latest evaluation results and assay run details, builds processor data and
 * an analysis context from them, and may register custom functions produced by a start-up script.
 * ReplacePlaceholders then groups the stored uncalculated expressions by table, container and
 * kind. Quality-control expressions are evaluated into table cells, and Z-table expressions go
 * either to the validation table processor or to standalone paragraphs. Dispose releases the
 * analysis context when that context is disposable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ImportWizard;
using NormeRex.Analysis.Context;
using NormeRex.Analysis.Core;
using NormeRex.Analysis.Core.Generators;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.ReportConverter;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.QualityControl;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripting;
using AdviceTable = NormeRex.Data.Xml.AdviceTable;
using AdviceTableCondition = NormeRex.Data.Xml.AdviceTableCondition;
using EvaluationResultsExpressionExpressionType = NormeRex.Data.Xml.EvaluationResultsExpressionExpressionType;
using EvaluationTable = NormeRex.Data.Xml.EvaluationTable;
using EvaluationTableEvaluation = NormeRex.Data.Xml.EvaluationTableEvaluation;
using ReportText = NormeRex.Data.Xml.ReportText;

namespace NormeRex.Desktop.Analysis
{
	public class ReportPlaceholdersReplacer : IDisposable
	{
		private readonly ICalculationStartedScript m_calculationStartedScript;
		private readonly IAnalysisSaamService m_analysisSaamService;
		private readonly IProcessorData m_processorData;
		private readonly IAnalysisContext m_analysisContext;
		/// <summary>
		/// Assigned as soon as the evaluation results load, so it can be set while the fields after
		/// it stay null.
		/// </summary>
		private readonly EvaluationResultsExpression[] m_uncalculatedExpressions;
		private readonly ConditionValidator m_validator;
		private readonly ValidationTableProcessor m_validationTableProcessor;

		/// <summary>
		/// If either stored file deserializes to null, the constructor returns early and leaves the
		/// processor data, context and validators null; ReplacePlaceholders then does nothing.
		/// </summary>
		public ReportPlaceholdersReplacer(IProcessorDataFactory processorDataFactory,
			IAnalysisContextFactory analysisContextFactory, ICalculationStartedScript calculationStartedScript,
			IAnalysisSaamService analysisSaamService, IAssayPackageResultsVersion latestVersion,
			IEnumerable<VectorVariable> variables)
		{
			if (processorDataFactory == null) throw new ArgumentNullException("processorDataFactory");
			if (analysisContextFactory == null) throw new ArgumentNullException("analysisContextFactory");
			if (latestVersion == null) throw new ArgumentNullException("latestVersion");
			if (variables == null) throw new ArgumentNullException("variables");
			m_calculationStartedScript = calculationStartedScript
				?? throw new ArgumentNullException("calculationStartedScript");
			m_analysisSaamService = analysisSaamService ?? throw new ArgumentNullException("analysisSaamService");

			var evaluationResults = ModelSerializer.DeserializeFile<EvaluationResults>(latestVersion.EvaluationResultFilePath);
			if (evaluationResults == null)//previous version
				return;

			m_uncalculatedExpressions = evaluationResults.UncalculatedExpressions;
			var assayRunDetails = ModelSerializer.DeserializeFile<AssayRunDetails>(latestVersion.AssayRunDetailsFilePath);
			if (assayRunDetails == null)//previous version
				return;

			m_processorData = processorDataFactory.Create(evaluationResults, assayRunDetails,
				ConvertVariablesFromVectors(variables));

			var analysisOutputs = AnalysisOutputs.LoadFromEvaluationResults(evaluationResults);

			// The context must be built before RegisterCustomFunctions, because the script's
			// generator context and the registration both read AnalysisContext.
			m_analysisContext = analysisContextFactory.Build(ProcessorData, analysisOutputs);

			RegisterCustomFunctions();

			m_validator = new ConditionValidator(AnalysisContext.GetEvaluator());
			m_validationTableProcessor = new ValidationTableProcessor(ProcessorData, Validator);
		}

		private ICalculationStartedScript CalculationStartedScript => m_calculationStartedScript;
		private IAnalysisSaamService AnalysisSaamService => m_analysisSaamService;
		private IProcessorData ProcessorData => m_processorData;
		private IAnalysisContext AnalysisContext => m_analysisContext;
		private EvaluationResultsExpression[] UncalculatedExpressions => m_uncalculatedExpressions;
		private ConditionValidator Validator => m_validator;
		private ValidationTableProcessor ValidationTableProcessor => m_validationTableProcessor;

		private void RegisterCustomFunctions()
		{
			var customFunctionDefinitions = ExecuteCalculationStartedScriptIfAvailable();

			AnalysisContext.RegisterCustomFunctions(customFunctionDefinitions);
		}

		/// <summary>
		/// Returns null when the script reports it cannot execute; that null is still passed on to
		/// RegisterCustomFunctions.
		/// </summary>
		private IReadOnlyList<CustomFunctionDefinition> ExecuteCalculationStartedScriptIfAvailable()
		{
			var calculationStartedScript = CalculationStartedScript;
			if (calculationStartedScript == null || !calculationStartedScript.CanExecute())
				return null;

			var generatorContext = new GeneratorContext(AnalysisContext, AnalysisSaamService);
			var evaluatorFacade = new EvaluatorFacade(generatorContext);

			return CalculationStartedScript.Execute(ProcessorData, evaluatorFacade, null);
		}

		/// <summary>
		/// Dictionary.Add throws on a repeated variable name, so the names must be unique; the
		/// values are stored as the same sequences, not copied.
		/// </summary>
		private Dictionary<string, IEnumerable<double>> ConvertVariablesFromVectors(IEnumerable<VectorVariable> variables)
		{
			var convertedVariables = new Dictionary<string, IEnumerable<double>>();
			foreach (var variable in variables)
			{
				convertedVariables.Add(variable.Name, variable.Value);
			}

			return convertedVariables;
		}

		/// <summary>
		/// Every exception in the replacement pass is logged and swallowed, so one failing group
		/// stops all later groups without reaching the caller.
		/// </summary>
		public void ReplacePlaceholders(Report report)
		{
			if (ProcessorData == null)
				return;

			try
			{
				ReplaceWithMatrixTransformEvaluations(report);
			}
			catch (Exception x)
			{
				Common.Logger.Error("Failed to replace QC placeholders with evaluations.", x);
			}
		}

		private void ReplaceWithMatrixTransformEvaluations(Report report)
		{
			// Each group shares one report item, so the table or paragraph lookup runs once per
			// group rather than once per expression.
			var orderedReportPlaceholders = UncalculatedExpressions.GroupBy(x => (x.TableId, x.UContainerIndex, x.ExpressionType));
			foreach (var reportPlaceholders in orderedReportPlaceholders)
			{
				var tableId = reportPlaceholders.Key.TableId;
				var containerIndex = reportPlaceholders.Key.UContainerIndex;
				// The stored container index is passed on reduced by one, so an expression with
				// UContainerIndex 1 looks up container position 0.
				var reportItemId = tableId.GetUniqueReportItemId(ProcessorData.Containers, ProcessorData.Measurements.UsePlexContainers, containerIndex - 1);

				// When no group table has the exact id, paragraphs whose id merely contains it are
				// used instead, and the group is skipped only if both lookups find nothing.
				var groupTable = report.Items.OfType<GroupTable>().FirstOrDefault(gt => gt.Id == reportItemId);
				var groupTableTitle = groupTable == null
					? report.Items.OfType<ReportText>().Where(gt => gt.Id.Contains(reportItemId)).ToArray()
					: null;

				if (groupTable == null
					&& (groupTableTitle == null
					|| !groupTableTitle.Any()))
					continue;

				foreach (var reportPlaceholder in reportPlaceholders)
				{
					switch (reportPlaceholder.ExpressionType)
					{
						// Quality-control expressions only apply to group tables; in a group with
						// just matching paragraphs they are ignored.
						case EvaluationResultsExpressionExpressionType.QualityControl:
							if (groupTable != null)
								ReplaceWithLegacyQualityControlEvaluations(groupTable, reportPlaceholder);
							break;
						case EvaluationResultsExpressionExpressionType.ZTable:
							if (groupTable != null)
								ValidationTableProcessor.ProcessValidation(groupTable, reportPlaceholder);
							else
								ReplaceParagraphText(report, groupTableTitle, reportPlaceholder);
							break;
					}
				}

				if (reportPlaceholders.Key.ExpressionType == EvaluationResultsExpressionExpressionType.QualityControl)
					SetFormattingOnTableFromMatrixTransform(groupTable, ProcessorData.MatrixTransformAnalysis.EvaluationTables.First(et => et.Id == reportPlaceholders.Key.TableId));
			}
		}

		/// <summary>
		/// Header formatting is applied only when at least two rows have a last cell that now
		/// parses as a number in the current culture, for example two evaluated values such as 1.5
		/// and 2.
		/// </summary>
		private void SetFormattingOnTableFromMatrixTransform(GroupTable groupTable, EvaluationTable evaluationTable)
		{
			if (groupTable == null)
				return;

			if (groupTable.Row.Count(r => double.TryParse(r.Col.Last().Text?[0], out _)) < 2)
				return;

			groupTable.Header.Col.Last().ApplyConditionalFormatting(evaluationTable.GetEvaluationTableConditionalFormatting());
		}

		private void ReplaceParagraphText(Report report, ReportText[] paragraphs, EvaluationResultsExpression reportPlaceholder)
		{
			// The paragraph text must equal the placeholder exactly and without braces, unlike
			// table cells, which are matched as {placeholder} while ignoring case.
			var paragraph = paragraphs.FirstOrDefault(p => p.Text.FirstOrDefault() == reportPlaceholder.Placeholder);
			if (paragraph == null)
				return;

			var validationTable = ProcessorData.MatrixTransformAnalysis.AdviceTables.FirstOrDefault(at => at.Id == reportPlaceholder.TableId);
			var adviceTableCondition = validationTable?.Condition.ElementAtOrDefault(reportPlaceholder.ZExpressionIndex);
			if (adviceTableCondition == null)
				return;

			// A Pass result replaces the text with the condition's message, and a Fail result
			// removes the paragraph from the report. Any other result becomes a red error line
			// that names the table, the condition description and the result.
			var result = Validator.CheckCondition(adviceTableCondition, reportPlaceholder);
			if (result.Result.Equals("Pass"))
			{
				paragraph.Text = new[] { adviceTableCondition.Message };
			}
			else if (result.Result.Equals("Fail"))
			{
				report.Items = report.Items.Except(new BaseReportElement[] { paragraph }).ToArray();
			}
			else
			{
				SetErrorProperties(paragraph, $"{{{validationTable.Id} - {adviceTableCondition.Description} is invalid: {result.Result}}}");
			}
		}

		/// <summary>
		/// Besides the red italic error text, merging, the link and the icon are all reset, so the
		/// message shows as one plain line.
		/// </summary>
		private void SetErrorProperties(ReportText paragraph, string errorMessage)
		{
			paragraph.Text = new[] { errorMessage };
			paragraph.Colour = "Red";
			paragraph.Italics = paragraph.ItalicsSpecified = true;
			paragraph.Style = ReportTextStyle.Error;
			paragraph.MergeColumnsForSingleLine = paragraph.MergeColumnsForSingleLineSpecified
				= paragraph.MergeColumnsSpecified = false;
			paragraph.MergeColumns = 0;

			paragraph.Link = null;
			paragraph.LinkDisplayText = null;
			paragraph.IconPosition = default(NormeRex.Data.Xml.IconPosition);
			paragraph.IconPositionSpecified = false;
		}

		/// <summary>
		/// Only the first row whose last cell holds the placeholder is changed; the loop stops once
		/// a row reports it handled the placeholder.
		/// </summary>
		private void ReplaceWithLegacyQualityControlEvaluations(GroupTable groupTable, EvaluationResultsExpression reportPlaceholder)
		{
			var evaluationTable = ProcessorData.MatrixTransformAnalysis.EvaluationTables.FirstOrDefault(et => et.Id == reportPlaceholder.TableId);

			var evaluationTableLabel = evaluationTable?.ReportLabels;

			var evaluationTableEvaluation = evaluationTable?.Evaluation.ElementAtOrDefault(reportPlaceholder.ZExpressionIndex);
			if (evaluationTableEvaluation == null)
				return;

			foreach (var row in groupTable.Row)
			{
				var done = ReplaceWithUncalculatedExpressions(row, reportPlaceholder, evaluationTableEvaluation, evaluationTableLabel);

				if (done)
					break;
			}
		}

		private bool ReplaceWithUncalculatedExpressions(TableRow row,
			EvaluationResultsExpression reportPlaceholder,
			EvaluationTableEvaluation evaluationTableEvaluation,
			Rule[] evaluationTableLabel)
		{
			var cell = row.Col.Last();
			if (cell.Text == null)
				return false;
			// A null first entry is treated as empty text, so it never matches.
			if (!string.Equals(cell.Text[0] ?? "", $"{{{reportPlaceholder.Placeholder}}}",
				StringComparison.OrdinalIgnoreCase))
				return false;

			var contextualEvaluator = AnalysisContext.GetEvaluator().ForPlaceholder(reportPlaceholder);

			double numericalFormat;
			var message = contextualEvaluator
				.TryEvaluateInCurrentCulture(evaluationTableEvaluation.Expression, out numericalFormat);

			// An evaluation message is written in braces and the method returns at once. The cell
			// keeps its colours, and labels are not expanded.
			if (!string.IsNullOrEmpty(message))
			{
				cell.Text[0] = $"{{{message}}}";
				return true;
			}
			else
			{
				// The value is formatted with the invariant culture, whatever the current culture
				// used to evaluate it.
				cell.Text[0] = DoubleFormatting.Format(numericalFormat,
					evaluationTableEvaluation.NumericalFormatting, CultureInfo.InvariantCulture);
				cell.ForeColour = null;
			}

			// The evaluated value is bound as x so that label expressions can test it, for example
			// x > 10.
			contextualEvaluator = contextualEvaluator.WithVar("x", numericalFormat);

			var tableRowInfo = evaluationTableEvaluation.ExpandEvaluationLabels(numericalFormat, evaluationTableLabel,
				contextualEvaluator.TryEvaluateInCurrentCulture);

			// When labels produce results, they replace the formatted number with a CSV of those
			// results.
			if (tableRowInfo.Result.Any())
				cell.Text[0] = tableRowInfo.Result.ConvertToCsv(CultureInfo.InvariantCulture);

			cell.StockImageIcon = tableRowInfo.StockImage.GetValueOrDefault();
			// The icon counts as set only when labels give one; otherwise the default icon value
			// is stored and marked unspecified.
			cell.StockImageIconSpecified = tableRowInfo.StockImage != null;
			cell.ForeColour = tableRowInfo.Style?.ForeColor;
			cell.BackColour = tableRowInfo.Style?.BackColor;
			// Row colour is cleared unless the matched label asks to highlight the whole row.
			row.BackColour = tableRowInfo.HighlightRow ? tableRowInfo.Style?.BackColor : null;
			return true;
		}

		/// <summary>
		/// Safe to call after an early constructor exit, because a null context is skipped.
		/// </summary>
		public void Dispose()
		{
			(AnalysisContext as IDisposable)?.Dispose();
		}
	}
}
