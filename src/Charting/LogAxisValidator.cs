/*
 * Checks each evaluated curve point against the chart's axis scale types and X bounds, and raises
 * a warning through the analysis message service for the first rule the point breaks. The
 * constructor builds a fixed, ordered array of ValidationRule objects from private test and
 * message methods. ValidatePoint stores the current evaluation, asks the rules in order, and on a
 * hit builds a sentence from the evaluation's name, expression and type plus the source text given
 * earlier through SetSourceDescription. Callers should set the source description before
 * validating; ValidatePoint returns true only for points that pass every rule.
 */
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Saam;
using PluginSaamMessageInfo = NormeRex.PlugIns.Saam.PluginSaamMessageInfo;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Charting
{
    internal class LogAxisValidator
    {
        private readonly IChartAxisTypeSettings axisTypeSettings;

        private readonly AxisBounds chartBounds;
        private readonly IAnalysisSaamService saamService;
        /// <summary>
        /// Set only through SetSourceDescription and kept across calls, so every later warning
        /// names the same source until it is set again.
        /// </summary>
        private string sourceDescription;
        /// <summary>
        /// Replaced on every ValidatePoint call so that the message helpers describe the evaluation
        /// whose point is being checked.
        /// </summary>
        private IEvaluation evaluation;
        private readonly ValidationRule[] rules;

        public LogAxisValidator(IChartAxisTypeSettings axisTypeSettings, AxisBounds chartBounds, IAnalysisSaamService saamService)
        {
            this.axisTypeSettings = axisTypeSettings ?? throw new ArgumentNullException(nameof(axisTypeSettings));
            this.chartBounds = chartBounds ?? throw new ArgumentNullException(nameof(chartBounds));
            this.saamService = saamService ?? throw new ArgumentNullException(nameof(saamService));
            // ToArray runs the iterator once, so the rule list is built a single time per
            // validator rather than on each enumeration.
            this.rules = this.ConfigureRules().ToArray();
        }

        private IChartAxisTypeSettings AxisTypeSettings
        {
            get
            {
                return this.axisTypeSettings;
            }
        }
        private AxisBounds ChartBounds
        {
            get
            {
                return this.chartBounds;
            }
        }
        private bool XUsesLogarithmicScale
        {
            get
            {
                return this.AxisTypeSettings.XAxisType == ChartAxisType.Logarithmic;
            }
        }
        private bool YUsesLogarithmicScale
        {
            get
            {
                return this.AxisTypeSettings.YAxisType == ChartAxisType.Logarithmic;
            }
        }
        private SegmentRange XBounds
        {
            get
            {
                return this.ChartBounds.XBounds;
            }
        }
        private IAnalysisSaamService SaamService
        {
            get
            {
                return this.saamService;
            }
        }
        private string SourceDescription
        {
            get
            {
                return this.sourceDescription;
            }

            set
            {
                this.sourceDescription = value;
            }
        }
        private IEvaluation Evaluation
        {
            get
            {
                return this.evaluation;
            }

            set
            {
                this.evaluation = value;
            }
        }
        private ValidationRule[] Rules
        {
            get
            {
                return this.rules;
            }
        }

        private IEnumerable<ValidationRule> ConfigureRules()
        {
            // Order matters because only the first broken rule is reported: with a logarithmic X
            // axis and X = -2, the X message is shown even if -2 is also below the X bounds.
            yield return new ValidationRule(this.CpuTooSmallForLogarithmicScalingOffChart, delegate (EvaluationPoint ep) { return ErrorFormat("X"); });
            yield return new ValidationRule((this.CpuTooSmallForLogarithmicScalingOnChart), delegate (EvaluationPoint ep) { return ErrorFormat("Y"); });
            // Applies whatever the axis types are, so a point inside the log limits can still fail
            // here.
            yield return new ValidationRule(ep => outOfXRange(ep), ep => whyBeyondXAxisRangeAppearsParenthetically(ep));
        }

        private static string ErrorFormat(string axisName)
        {
            return $"<= 0 and cannot be displayed on the chart with a logarithmic { axisName} axis";
        }

        public void SetSourceDescription(string sourceDescription)
        {
            this.SourceDescription = sourceDescription;
        }

        /// <summary>
        /// Returns true when no rule is broken; otherwise shows one warning and returns false, so
        /// callers can skip plotting that point.
        /// </summary>
        public bool ValidatePoint(IEvaluation evaluation, EvaluationPoint point)
        {
            this.Evaluation = evaluation;

            string errorMessage = this.DetectError(point);
            if (string.IsNullOrEmpty(errorMessage))
                return true;

            this.BroadcastErrorAsSaamMessage(errorMessage);
            return false;
        }

        private string DetectError(EvaluationPoint point)
        {
            // FirstOrDefault stops at the first rule that matches, and null here means the point
            // passed every rule.
            var spec = this.Rules.FirstOrDefault(s => s.IsViolatedBy(point));
            return spec?.BuildError(point);
        }

        private string GetEvaluationTypeDescription()
        {
            // Any evaluation type other than SpecifiedXCoordinate is described as a computed
            // result.
            return (this.Evaluation.Type == CurveEvaluationType.SpecifiedXCoordinate)
                ? "specified X value"
                : "computed result"
                ;
        }

        private void BroadcastErrorAsSaamMessage(string errorMessage)
        {
            var message = this.CreateMessage(errorMessage);

            // Always sent as a Warning, so a rejected point is reported without stopping the
            // caller.
            this.SaamService.ShowSaam(
                new PluginSaamMessageInfo(
                    MtaKnownNotifications.CreateCustom(),
                    message, SaamMessageType.Warning, false, false, ""
                )
            );
        }

        private string CreateMessage(string errorMessage)
        {
            // String.Concat treats a null source description as empty, giving "(for )" when
            // SetSourceDescription was never called.
            return String.Concat(
                "The computed evaluation ", this.evaluationNameAndExpression, " (for ", this.SourceDescription, ") is ", errorMessage, "."
            );
        }

        private string evaluationNameAndExpression
        {
            get
            {
                return $"{this.Evaluation.Name}: {this.Evaluation.Expression}";
            }
        }

        private bool CpuTooSmallForLogarithmicScalingOffChart(EvaluationPoint point)
        {
            // Zero counts as invalid too, since a logarithmic scale cannot show X = 0.
            return this.XUsesLogarithmicScale && (point.X <= 0);
        }
        private bool CpuTooSmallForLogarithmicScalingOnChart(EvaluationPoint point)
        {
            return this.YUsesLogarithmicScale && (point.Y <= 0);
        }

        private bool outOfXRange(EvaluationPoint point)
        {
            // Both bounds are inclusive: with Min 1 and Max 100, X = 100 passes and X = 100.5
            // fails.
            return (point.X < this.XBounds.Min) || (point.X > this.XBounds.Max);
        }

        private string whyBeyondXAxisRangeAppearsParenthetically(EvaluationPoint point)
        {
            // With bounds 1 to 100 and a specified X of 150, this yields "... (The specified X
            // value is 150 and the interpolation range is x = 1 -> x = 100)".
            return 
                "outside the interpolation range of the standards curve so has not been plotted on the chart. " 
                + string.Format("(The {0} is {1} and the interpolation range is x = {2} -> x = {3})", this.GetEvaluationTypeDescription(), point.X, this.XBounds.Min, this.XBounds.Max);
        }
    }
}
