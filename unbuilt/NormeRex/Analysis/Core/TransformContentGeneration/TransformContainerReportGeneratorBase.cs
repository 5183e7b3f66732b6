/*
 * Shared base for per-container transform report generators. Derived classes supply a dictionary
 * mapping report item types to generators and an optional analysis chart generator.
 * GenerateReportContent walks the requested report items in order and runs the matching generator.
 * It then drops nulls, logs each result, pairs adjacent equations and stamps every item with
 * transform and container numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
	abstract class TransformContainerReportGeneratorBase<T>
	{
		/// <summary>
		/// Derived classes assign these in their own constructor bodies, after this base
		/// constructor has run, so the base constructor must not read them.
		/// </summary>
		protected abstract Dictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators { get; }
		protected abstract IAnalysisChartGenerator AnalysisChartGenerator { get; }
		
		protected TransformReportGeneratorContext<T> Context { get; }
		protected int ZContainerIndex { get; }
		protected ChartAxisData ChartAxisData { get; }
		protected ICalculationLoggerBase Logger { get; }

		protected TransformContainerReportGeneratorBase(TransformReportGeneratorContext<T> context, int zContainerIndex, ChartAxisData chartAxisData)
		{
			Context = context ?? throw new ArgumentNullException(nameof(context));
			ZContainerIndex = zContainerIndex;
			ChartAxisData = chartAxisData ?? throw new ArgumentNullException(nameof(chartAxisData));
			// Opens a log section for this container, with the index shown one-based, so index 0
			// logs as 1; Logger stays null when the context has no logger.
			Logger = context.Logger?.Write($"Preparing transform content for '{context.TransformName}'. Container index: {ZContainerIndex + 1}");
		}

		public AnalysisControl GenerateAnalysisChart(string id)
		{
			return AnalysisChartGenerator?.Generate(Logger, id);
		}

		public IEnumerable<IReportContent> GenerateReportContent()
		{
			var result = new List<IReportContent>();
			if (Context.ReportContent == null)
			{
				return result;
			}
			
			foreach (var reportItem in Context.ReportContent)
			{
				// Requested items whose type has no registered generator are skipped without
				// notice, and null items a generator returns are dropped below.
				if (ReportGenerators.ContainsKey(reportItem.Type))
				{
					var newReportContent = ReportGenerators[reportItem.Type].Generate(Logger, reportItem).ToArray();
					if (newReportContent.Any())
					{
						result.AddRange(newReportContent.Where(x => x != null));
					}
				}
			}
			
			LogGeneratedReportItems(result);
			ApplyEquationFloat(result);
			foreach (var reportContent in result)
			{
				// Transform numbers are stored one-based while the plate index keeps the
				// zero-based container index: ZTransformIndex 2 with container 0 gives
				// UTransformNumber 3 and ZPlateIndex 0.
				reportContent.UTransformNumber = Context.ZTransformIndex + 1;
				reportContent.ZPlateIndex = ZContainerIndex;
			}

			return result;
		}
		
		private void LogGeneratedReportItems(IEnumerable<IReportContent> reportContent)
		{
			// Logger may be null here, as in the constructor.
			var logSection = Logger?.Write("Report content generation");
			foreach (var report in reportContent)
			{
				logSection?.Write($"'{report.ID}' generated");
			}
		}
		
		/// <summary>
		/// If two equations are next to one another then need to set Float on second one making them render on the same line
		/// </summary>
		private void ApplyEquationFloat(IReadOnlyList<IReportContent> reportContent)
		{
			// Equations are paired two at a time. E, E, E makes only the second one float, because
			// the flag resets after a pair, while E, table, E makes none float.
			var isLastContentEquation = false;
			foreach (var content in reportContent)
			{
				if (!(content is EquationContent equationContent))
				{
					isLastContentEquation = false;
					continue;
				}

				if (isLastContentEquation)
				{
					equationContent.Float = true;
					isLastContentEquation = false;
				}
				else
				{
					isLastContentEquation = true;
				}
			}
		}
	}
}
