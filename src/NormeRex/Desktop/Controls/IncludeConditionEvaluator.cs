/*
 * Decides whether an include condition holds. An empty condition is met. A condition that compiles
 * as XPath is evaluated directly against the source document; anything else goes to a
 * LogicalExpressionEvaluator whose engine also knows escape, xpath, xpathvalue and, when an
 * external context is given, context. The XPath check comes first, so an expression that compiles
 * as XPath never reaches the logical evaluator.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Evaluates boolean include condition expressions over the given input.
    /// Depending on the input, the expression is evaluated either as an xpath condition
    /// (optionally inverted with a leading '!') or as a logical expression, e.g. "any(true, not(false))".
    /// </summary>
    internal class IncludeConditionEvaluator : IDisposable
    {
        /// <summary>
        /// Names under which the custom functions can be called inside logical expressions.
        /// </summary>
        private const string XPathFunctionName = "xpath";
        private const string XPathValueFunctionName = "xpathvalue";
        private const string ContextFunctionName = "context";
        private const string EscapeFunctionName = "escape";

        /// <summary>
        /// Both XPath functions resolve paths against the same document, XPath root and namespace
        /// prefixes; a null document or bindings throws ArgumentNullException from their base
        /// constructor.
        /// </summary>
        public IncludeConditionEvaluator(
            IExternalContext externalContext,
            XmlDocument sourceDocument,
            Bindings bindings)
        {
            ExternalContext = externalContext;
            EscapeFunction = new EscapeFunction();

            XPathBooleanEvaluatorFunction = new XPathBooleanResolverFunction(
                sourceDocument,
                bindings);

            XPathValueEvaluatorFunction = new XPathValueResolverFunction(
                sourceDocument,
                bindings);

            LogicalExpressionEvaluator = new LogicalExpressionEvaluator();
            LogicalExpressionEvaluator.AddCustomFunctions(EnumerateFunction());
        }

        private IExternalContext ExternalContext { get; }

        private EscapeFunction EscapeFunction { get; }

        private XPathBooleanResolverFunction XPathBooleanEvaluatorFunction { get; }

        private XPathValueResolverFunction XPathValueEvaluatorFunction { get; }

        private LogicalExpressionEvaluator LogicalExpressionEvaluator { get; }

        public bool Evaluate(string conditionExpression)
        {
            if (string.IsNullOrEmpty(conditionExpression))
            {
                return true;
            }

            if (GetIsExpressionXPath(conditionExpression))
            {
                // The resolver returns "True" or "False", or its default "False" after a logged
                // failure; a result that does not parse as boolean also counts as not met.
                return ExpressionParser.TryParseBoolean(
                    XPathBooleanEvaluatorFunction.Evaluate(conditionExpression), out bool booleanResult)
                    && booleanResult;
            }

            return LogicalExpressionEvaluator.Evaluate(conditionExpression);
        }

        /// <summary>
        /// Valid means the text, after removing surrounding quotes and one leading '!', compiles as
        /// an XPath expression with the bindings' namespace prefixes.
        /// </summary>
        private bool GetIsExpressionXPath(string conditionExpression) =>
            XPathBooleanEvaluatorFunction.IsValid(conditionExpression);

        private IEnumerable<NamedCustomFunction> EnumerateFunction()
        {
            yield return new NamedCustomFunction(EscapeFunctionName, EscapeFunction);
            yield return new NamedCustomFunction(XPathFunctionName, XPathBooleanEvaluatorFunction);
            yield return new NamedCustomFunction(XPathValueFunctionName, XPathValueEvaluatorFunction);
            // Without an external context, context is not among the registered functions.
            if (ExternalContext != null)
            {
                yield return new NamedCustomFunction(
                    ContextFunctionName,
                    new ContextPropertyResolverFunction(ExternalContext));
            }
        }

        /// <summary>
        /// Disposing releases the logical evaluator's calculation engine.
        /// </summary>
        public void Dispose() => LogicalExpressionEvaluator?.Dispose();
    }
}
