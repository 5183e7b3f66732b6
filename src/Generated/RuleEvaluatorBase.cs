/*
 * Evaluates a set of rules with a contextual evaluator and decides which rules to hand back.
 * GetRules stores the evaluator, clones every stored rule and turns each clone's condition into a
 * ConditionResult. ProcessRules then picks one of three outcomes. If a passing rule mentions
 * IsFlagged, it returns all passing rules. Otherwise, if some condition could not be evaluated, it
 * returns the subclass's SelectRule choice for the first such rule. Failing both, it returns all
 * passing rules. Labels of returned passing rules have their variable references replaced through
 * the same stored evaluator, so that evaluator must be set before any evaluation runs.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Xml;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Expressions;

namespace Generated;

internal abstract class RuleEvaluatorBase<TRule> : IRuleCollectionProvider<TRule>
    where TRule : Rule, new()
{
    /// <summary>
    /// Null until GetRules assigns it; both condition evaluation and label variable replacement
    /// read it.
    /// </summary>
    private IContextualEvaluator? _evaluator;
    private readonly IReadOnlyCollection<TRule> _rules;
    private readonly IValueFormatter _labelVariableNumericalFormatter;
    private IContextualEvaluator Evaluator
    {
        get
        {
            return _evaluator;
        }
        set
        {
            _evaluator = value;
        }
    }
    private IReadOnlyCollection<TRule> Rules
    {
        get
        {
            return this._rules;
        }
    }
    private IValueFormatter LabelVariableNumericalFormatter
    {
        get
        {
            return this._labelVariableNumericalFormatter;
        }
    }

    /// <summary>
    /// Called only when no passing rule mentions IsFlagged and at least one condition returned an
    /// error; it receives the first such evaluation, and the rule it returns is sent back alone
    /// with its label left as is.
    /// </summary>
    protected abstract TRule SelectRule(RuleEvaluation evaluation);

    public class RuleEvaluation
	{
        private readonly TRule _rule;
        private readonly ConditionResult _result;
        public RuleEvaluation(TRule rule, ConditionResult result)
        {
            this._rule = rule;
            this._result = result;
        }
        public TRule Rule
        {
            get
            {
                return _rule;
            }
        }
        public ConditionResult Result
        {
            get
            {
                return _result;
            }
        }
    }
    public class ConditionResult
    {
        private readonly bool _isEvaluated;
        private readonly bool _isPass;
        private readonly string? _evaluationErrorMessage;
        /// <summary>
        /// Private so that only three states exist: passed (evaluated and passing), failed
        /// (evaluated, not passing) and error (not evaluated, carrying the message).
        /// </summary>
        private ConditionResult(bool isEvaluated, bool isPass, string? evaluationErrorMessage)
        {
            _isEvaluated = isEvaluated;
            _isPass = isPass;
            _evaluationErrorMessage = evaluationErrorMessage;
        }
        public static ConditionResult Passed
        {
            get
            {
                return new ConditionResult(true, true, StringHolder.Value);
            }
        }
        public static ConditionResult Failed
        {
            get
            {
                return new ConditionResult(true, false, StringHolder.Value);
            }
        }
        public static ConditionResult CreateError(string errorMessage)
        {
            return new ConditionResult(false, false, errorMessage);
        }
        public bool IsEvaluated
        {
            get
            {
                return _isEvaluated;
            }
        }
        public bool IsPass
        {
            get
            {
                return _isPass;
            }
        }
        public string? EvaluationErrorMessage
        {
            get
            {
                return _evaluationErrorMessage;
            }
        }
    }

    protected RuleEvaluatorBase(IReadOnlyCollection<TRule> rules, IValueFormatter labelVariableNumericalFormatter)
    {
        this._rules = rules ?? throw new ArgumentNullException("rules");
        _labelVariableNumericalFormatter = labelVariableNumericalFormatter ?? throw new ArgumentNullException("labelVariableNumericalFormatter");
    }

    public IReadOnlyCollection<TRule> GetRules(IContextualEvaluator evaluator)
    {
        if (evaluator == null)
        {
            throw new ArgumentNullException("evaluator");
        }
        Evaluator = evaluator;
        // ToList runs the lazy ProcessAllRules now, while Evaluator holds this call's evaluator.
        // It also lets ProcessRules scan the results several times without cloning and evaluating
        // again.
        var all = this.ProcessAllRules().ToList();
        return this.ProcessRules(all);
    }

    private IReadOnlyCollection<TRule> ProcessRules(IReadOnlyCollection<RuleEvaluation> rules)
    {
        // Example: A passes, B errors and C passes with an IsFlagged condition, so A and C are
        // returned; without C, the result is SelectRule applied to B.
        if (AnyFlaggedPass(rules))
        {
            return AssignLabelsToPassingRules(rules);
        }
        var firstNotEvaluated = rules.FirstOrDefault(p => !p.Result.IsEvaluated);
        if (firstNotEvaluated != null)
        {
            return new[] { SelectRule(firstNotEvaluated) };
        }
        else
        {
            return AssignLabelsToPassingRules(rules);
        }
    }

    private IReadOnlyCollection<TRule> AssignLabelsToPassingRules(IEnumerable<RuleEvaluation> rules)
    {
        return rules.Where(p => p.Result.IsPass).Select(AssignLabel).ToArray();
    }
    private bool AnyFlaggedPass(IEnumerable<RuleEvaluation> rules)
    {
        return rules.Any(IsFlaggedPass);
    }
    /// <summary>
    /// Label is rewritten on the rule object produced by CloneRule rather than on the entry stored
    /// in Rules.
    /// </summary>
    private TRule AssignLabel(RuleEvaluation firstPassMatch)
    {
        var rule = firstPassMatch.Rule;
        rule.Label = ConvertVariableReferenceToVariableContent(rule.Label);
        return rule;
    }
    private IEnumerable<RuleEvaluation> ProcessAllRules()
    {
        foreach (var rule in CloneRules())
        {
            var result = CreateRuleProcessingResult(rule);
            yield return new RuleEvaluation(rule, result);
        }
    }

    private ConditionResult CreateRuleProcessingResult(TRule rule)
    {
        // A condition made entirely of one double-quoted literal, such as "abc" with its quotes,
        // counts as failed and never reaches the evaluator.
        var literalMatch = Regex.Match(rule.Condition, @"^""(?<Condition>.*?)""$");
        if (literalMatch.Success)
        {
            return ConditionResult.Failed;
        }
        double evaluationResult;
        var error = Evaluator.TryEvaluateInCurrentCulture(rule.Condition, out evaluationResult);
        // Any non-blank message from the evaluator makes the condition an error, whatever value
        // came out.
        if (!string.IsNullOrWhiteSpace(error))
        {
            return ConditionResult.CreateError(error!);
        }
        // Only a strictly positive value passes; 0 or -1 fails.
        if (evaluationResult > 0)
        {
            return ConditionResult.Passed;
        }
        return ConditionResult.Failed;
    }

    private string ConvertVariableReferenceToVariableContent(string literal)
    {
        // Each match's "var" group is evaluated and replaced by its formatted value, while the
        // rest of the label text is kept.
        var labelVariablesRegex = new Regex(RegexPatterns.VariableReference);
        literal = labelVariablesRegex.Replace(literal, ReplaceVariableWithLabel);
        return literal;

    string ReplaceVariableWithLabel(Match match)
    {
        if (!match.Success)
        {
            return match.Value;
        }
        var varib = match.Groups["var"].Value;
        double d;
        // When evaluation reports an error, the original reference text stays in the label
        // unchanged.
        if (!string.IsNullOrEmpty(Evaluator.Evaluate(varib, out d)))
        {
            return match.Value;
        }
        return LabelVariableNumericalFormatter.Format(varib, d);
    }
    }
    private IEnumerable<TRule> CloneRules()
    {
        foreach (var rule in Rules)
        {
            var r = CloneRule(rule);
            yield return r;
        }
    }
    private TRule CloneRule(TRule rule)
    {
        return ModelSerializer.Clone(rule, false);
    }
    internal static bool IsFlaggedPass(RuleEvaluation ruleEvaluationResult)
    {
        if (ruleEvaluationResult.Result.IsPass)
        {
            // The check matches the substring anywhere in the condition, ignoring case, so
            // "isflagged(x) > 0" counts as well.
            return ruleEvaluationResult.Rule.Condition.IndexOf("IsFlagged", System.StringComparison.OrdinalIgnoreCase) > -1;
        }
        return false;
    }
}
