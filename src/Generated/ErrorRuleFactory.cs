/*
 * Builds a new display rule for each evaluation, labelled with its error message in braces (e.g.
 * {Division by zero}), with red text and row highlighting switched off.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;
namespace Generated
{
    internal class ErrorRuleFactory : RuleEvaluatorBase<QualificationRule>
    {
        public ErrorRuleFactory(IReadOnlyCollection<QualificationRule> rules, IValueFormatter formatter) : base(rules, formatter)
        {
        }
        
        protected override QualificationRule SelectRule(RuleEvaluation evaluation)
        {
            QualificationRule rule = new QualificationRule();
            rule.Label = "{" + evaluation.Result.EvaluationErrorMessage + "}";
            // Specified is set so that the false value below counts as given.
            rule.HighlightTableRowSpecified = true;
            rule.HighlightTableRow = false;
            rule.ForeColour = "Red";
            return rule;
        }
    }
}
