/*
 * Produces report cell content from qualification rules. FormatContent binds the given variables
 * to the evaluator and asks the rule provider for the rules that apply under it. It then writes
 * each rule's label and visual style into one content object, or returns a fixed placeholder when
 * no rule applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;
namespace Generated
{
    internal class RuleReportFormatter : IReportContentFormatter
    {
        private readonly IContextualEvaluator evaluator;

        private readonly IRuleCollectionProvider<QualificationRule> ruleCollection;

        public RuleReportFormatter(IContextualEvaluator evaluator, IRuleCollectionProvider<QualificationRule> ruleCollection)
        {
            IContextualEvaluator contextualEvaluator = evaluator;
            
            if (evaluator == null)
            {
                throw new ArgumentNullException("evaluator");
            }
            
            this.evaluator = contextualEvaluator;
            // Both dependencies are required; a null for either one throws at construction.
            this.ruleCollection = ruleCollection ?? throw new ArgumentNullException("ruleCollection");
        }

        private IContextualEvaluator Evaluator
        {
            get
            {
                return evaluator; 
            }
        }
        
        private IRuleCollectionProvider<QualificationRule> RuleCollection
        {
            get
            {
                return ruleCollection; 
            }
        }

        public FormattedRepContent FormatContent(VariableDictionary variables)
        {
            IContextualEvaluator contextualEvaluator = Evaluator.WithVars(variables);
            return FormatRules(contextualEvaluator);
        }
        
        private FormattedRepContent FormatRules(IContextualEvaluator contextualEvaluator)
        {
            IReadOnlyCollection<QualificationRule> rules = RuleCollection.GetRules(contextualEvaluator);
            
            // An empty rule set yields valid content reading (No result) rather than empty
            // content.
            if (!rules.Any())
            {
                return FormattedRepContent.CreateValid("(No result)");
            }
            
            FormattedRepContent content = FormattedRepContent.CreateEmpty(true);
            
            // Labels are appended and styles applied in the order the provider returns the rules.
            foreach (QualificationRule rule in rules)
            {
                content.AppendLabel(rule.Label);
                content.UpdateCellVisualStyle(rule);
            }
            
            return content;
        }
    }
}
