/*
 * Checks whether a specified or computed curve evaluation point can be drawn on a chart, and
 * reports the first failing reason through the Saam service as an error message. The rules are
 * built once in the constructor from lambdas that read the axis types, the X bounds and the
 * current evaluation when they run, so they see the state at validation time. Callers set the
 * source description and then call ValidatePoint for each point. ValidatePoint stores the
 * evaluation in shared state that the message builders read.
 */
using NormeRex.Analysis.Core.Generators.CurveOverlayGenerators;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Saam;
using PluginSaamMessageInfo = NormeRex.PlugIns.Saam.PluginSaamMessageInfo;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.Helpers
{
    internal class EvaluationPointValidator
	{
		private IChartAxisTypeSettings AxisTypeSettings { get; }

		private ChartBounds ChartBounds { get; }

		private bool IsXAxisLog => AxisTypeSettings.XAxisType == ChartAxisType.Logarithmic;

		private bool IsYAxisLog => AxisTypeSettings.YAxisType == ChartAxisType.Logarithmic;

		private Bounds XAxisBounds => ChartBounds.XBounds;

		private IAnalysisSaamService SaamService { get; }

		private string SourceDescription { get; set; }

		private IEvaluation Evaluation { get; set; }

		private ValidationRule[] Rules { get; }

		public EvaluationPointValidator(
			IChartAxisTypeSettings axisTypeSettings,
			ChartBounds chartBounds,
			IAnalysisSaamService saamService)
		{
			AxisTypeSettings = axisTypeSettings ?? throw new ArgumentNullException(nameof(axisTypeSettings));
			ChartBounds = chartBounds ?? throw new ArgumentNullException(nameof(chartBounds));
			SaamService = saamService ?? throw new ArgumentNullException(nameof(saamService));

			// ToArray runs the iterator once, so every validation reuses the same three rules; the
			// lambdas still read AxisTypeSettings and ChartBounds on each call.
			Rules = SetupRules().ToArray();
		}

		private IEnumerable<ValidationRule> SetupRules()
		{
			yield return new ValidationRule(
				point => IsXAxisLog && point.X <= 0,
				point => GetNonPositiveLogValueError("X")
				);

			yield return new ValidationRule(
				 point => IsYAxisLog && point.Y <= 0,
				 point => GetNonPositiveLogValueError("Y")
				 );

			// Applies on every axis type. Rule order matters because only the first match is
			// reported, so a non-positive X on a log axis gives the log error even if it is also
			// out of range.
			yield return new ValidationRule(
				 point => point.X < XAxisBounds.Min || point.X > XAxisBounds.Max,
				 point => "outside the interpolation range of the standards curve so has not been plotted on the chart. "
						  + $"(The {GetPointDescription()} is {point.X} and the interpolation range is x = {XAxisBounds.Min} -> "
						  + $"x = {XAxisBounds.Max})"
				 );
		}

		private static string GetNonPositiveLogValueError(string axisName)
		{
			return $"<= 0 and cannot be displayed on the chart with a logarithmic {axisName} axis";
		}

		public void SetSourceDescription(string description)
		{
			SourceDescription = description;
		}

		public bool ValidatePoint(
			IEvaluation evaluation,
			EvaluationPoint point
			)
		{
			// Must be set before GetFirstError runs, because the range message and BuildMessage
			// both read Evaluation.
			Evaluation = evaluation;

			var error = GetFirstError(point);
			// A null result from GetFirstError means no rule matched.
			if (string.IsNullOrEmpty(error))
			{
				return true;
			}

			DisplayError(error);
			return false;
		}

		private string GetFirstError(EvaluationPoint point)
		{
			// Builds the message only for the first matching rule; ?. yields null when no rule
			// matches.
			return Rules
				.FirstOrDefault(rule => rule.HasError(point))
				?.GetError(point);
		}

		private string GetPointDescription()
		{
			var context = Evaluation.Type == CurveEvaluationType.SpecifiedXCoordinate
				? "specified X value"
				: "computed result";

			return context;
		}

		private void DisplayError(string error)
		{
			var message = BuildMessage(error);
			SaamService.ShowSaam(new PluginSaamMessageInfo(
				MtaKnownNotifications.CreateCustom(),
				message,
				SaamMessageType.Error,
				false,
				false,
				""
				));
		}

		private string BuildMessage(string reason)
		{
			// SourceDescription stays null until SetSourceDescription is called, and string
			// interpolation prints null as empty text.
			return $"The computed evaluation {EvaluationDescription} (for {SourceDescription}) is {reason}.";
		}

		private string EvaluationDescription => Evaluation.Name + ": " + Evaluation.Expression;
	}

}
