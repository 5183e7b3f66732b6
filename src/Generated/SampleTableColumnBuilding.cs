/*
 * Declares three internal contracts: one supplies a read-only collection of rules for a given
 * contextual evaluator, one turns a variable dictionary into formatted report content, and one
 * formats a double using a format string.
 */
namespace Generated
{
    #region Using Directives

    using NormeRex.Analysis.CellEvaluation;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Expressions;
    using System.Collections.Generic;

    #endregion

    #region Interfaces

    /// <summary>
    /// The out modifier makes this covariant, so a provider of a derived rule type can stand in for
    /// a provider of its base rule type; new() requires a public parameterless constructor.
    /// </summary>
    internal interface IRuleCollectionProvider<out TRule>
        where TRule : Rule, new()
    {
        IReadOnlyCollection<TRule>
        GetRules
        (IContextualEvaluator evaluator);
    }
    
    internal interface IReportContentFormatter
    {
        FormattedRepContent FormatContent
        (VariableDictionary variables);
    }
    internal interface IValueFormatter
    {
        string Format(string format, 
                      double value);
    }
    #endregion
}
