/*
 * Evaluates a condition string against an XML document, either as one XPath expression appended to
 * a root path or, when that throws, as a formula for a Syncfusion CalcEngine that knows only two
 * functions, any and all. The formula route escapes XPath characters before parsing. Each argument
 * given to any or all is unescaped, lowercased and tried as a logical literal, then as an XPath
 * test against the root node's content lowercased in place for the test, then as an engine value.
 * Any failure on the formula route makes the condition false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Syncfusion.Calculate;

namespace NormeRex.Desktop.PropertyEditor.Core
{
    public class XPathConditionEvaluator
    {
        private const string ExtremeEngineErorrStringNotANumber = "NaN";
        private const string ErrorPrefix = "Error: ";
        private readonly XPathNavigator _navigator;
        private readonly XmlNamespaceManager _namespaceManager;
        private readonly string _xPathRoot;
        private readonly CalcEngine _engine;
        
        /// <summary>
        /// Lowercases the root node's inner XML on creation when convert is true and writes the
        /// saved original back on Dispose or finalization, so argument tests match without regard
        /// to case and the document is restored afterwards. The root is looked up even when convert
        /// is false, so a missing root throws either way.
        /// </summary>
        private class XmlLowercaseFormatter : IDisposable
        {
            private readonly bool _convert;
            private readonly XPathNavigator _rootNode;
            private readonly string _originalInnerXml;

            public XmlLowercaseFormatter(XPathNavigator navigator, XmlNamespaceManager namespaceManager, string xPathRoot, bool convert)
            {
                _convert = convert;
                _rootNode = navigator.SelectSingleNode(xPathRoot, namespaceManager);
                if (_rootNode == null) throw new ArgumentException("The given root is invalid.");
                _originalInnerXml = _rootNode.InnerXml;
                if (_convert) _rootNode.InnerXml = _originalInnerXml.ToLowerInvariant();
            }

            private void ReleaseUnmanagedResources()
            {
                if(_convert && _rootNode != null) _rootNode.InnerXml = _originalInnerXml;
            }


            public void Dispose()
            {
                ReleaseUnmanagedResources();
                GC.SuppressFinalize(this);
            }

            ~XmlLowercaseFormatter()
            {
                ReleaseUnmanagedResources();
            }
        }

        public XPathConditionEvaluator(XPathNavigator navigator, XmlNamespaceManager namespaceManager, string xPathRoot)
        {
            _navigator = navigator;
            _namespaceManager = namespaceManager;
            _xPathRoot = xPathRoot ?? "";
            var quickBase = new CalcQuickBase();
            // ParseArgumentSeparator is static, so this sets the separator for every CalcEngine in
            // the process, using the first character of the separator chosen for the current
            // thread's culture.
            CalcEngine.ParseArgumentSeparator = Data.CsvFormatter.DetermineSeparator(Thread.CurrentThread.CurrentCulture)[0];
            _engine = quickBase.Engine;
            _engine.SupportRangeOperands = false;
            _engine.ExcelLikeComputations = false;
            _engine.UseFormulaValues = false;
            _engine.ValidPrecedingChars = "";
            _engine.SupportsSheetRanges = false;
            // With the built-in library cleared, only any and all can be called in formulas, and
            // each returns TRUE or FALSE.
            _engine.LibraryFunctions.Clear();
            _engine.AddFunction("any", args => ExpressionBooleanFunc(args, 
                bools => bools.Any(b => b)
            ));
            _engine.AddFunction("all", args => ExpressionBooleanFunc(args,
                bools => bools.All(b => b)
            ));
        }

        /// <summary>
        /// Escaping keeps slashes, brackets and equals signs out of the formula text, so
        /// any(a/b[c=1]) becomes any(a\\b\[c\EQ\1\]); ConvertXPathExpressions with escape false
        /// reverses the map for each argument.
        /// </summary>
        private static readonly Dictionary<string, string> EscapeMap = new Dictionary<string, string>
        {
            { "/", @"\\" },
            { "[", @"\[" },
            { "]",@"\]" },
            { "=",@"\EQ\" }
        };

        /// <summary>
        /// The whole expression is first tried as a case-sensitive XPath test, and it goes to the
        /// engine only if that throws. bool.Parse ignores case, so TRUE or FALSE parse; any
        /// exception, including an unparseable result, gives false.
        /// </summary>
        public bool Evaluate(string conditionExpression)
        {
            bool xPath;
            if (TryProcessValueAsXPathExpression(conditionExpression, false, out xPath)) return xPath;
            try
            {
                conditionExpression = ConvertXPathExpressions(conditionExpression, true);
                return bool.Parse(_engine.ParseAndComputeFormula(conditionExpression));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unescaping also lowercases the whole text, to match the lowercased document content seen
        /// during argument tests.
        /// </summary>
        private static string ConvertXPathExpressions(string conditionExpression, bool escape)
        {
            foreach (var entry in EscapeMap)
            {
                conditionExpression = escape
                    ? conditionExpression.Replace(@entry.Key, @entry.Value)
                    : conditionExpression.Replace(@entry.Value, @entry.Key);
            }

            if (!escape)
            {
                conditionExpression = conditionExpression.ToLowerInvariant();
            }
            return conditionExpression;
        }

        /// <summary>
        /// With separator ',' and args "1,false", any yields true and returns "TRUE".
        /// </summary>
        private string ExpressionBooleanFunc(string args, Func<IEnumerable<bool>, bool> func)
        {
            return func(SplitParseArgumentsAsBooleans(args)).ToString().ToUpperInvariant();
        }

        private static string[] SplitParseArguments(string args)
        {
            // Arguments are split on the engine's argument separator.
            return args.Split(new[] { CalcEngine.ParseArgumentSeparator.ToString() },
                StringSplitOptions.None);
        }

        private static bool TestStringForSpecialValues(string valueString, out bool result)
        {
            switch (valueString)
            {
                case "1":
                    result = true;
                    return true;
                case "0":
                    result = false;
                    return true;
            }
            result = false;
            return false;
        }

        /// <summary>
        /// Each non-empty piece is tried as a logical literal, then as an XPath test, then as an
        /// engine value that must itself be a logical literal. A piece that passes none adds
        /// nothing, so over no usable pieces all is true and any is false. Exceptions from
        /// CheckArgumentIsValid propagate out of the enumeration.
        /// </summary>
        private IEnumerable<bool> SplitParseArgumentsAsBooleans(string args)
        {
            foreach (var splitArg in SplitParseArguments(args))
            {
                if (string.IsNullOrEmpty(splitArg)) continue;
                bool value;
                string argValue;
                if (TryParseAsLogicalArgument(splitArg, out value) || TryProcessValueAsXPathExpression(splitArg, true, out value))
                {
                    yield return value;
                }
                else if (!string.IsNullOrEmpty(argValue = GetValueFromArgumentAsString(args, splitArg)))
                {
                    if (TryParseAsLogicalArgument(argValue, out value))
                        yield return value;
                }
            }
        }

        /// <summary>
        /// Returns false only when conversion or evaluation throws, for example on invalid XPath or
        /// a missing root; a valid expression that selects nothing still returns true, with a false
        /// result.
        /// </summary>
        private bool TryProcessValueAsXPathExpression(string xPath, bool lowercaseExpression, out bool xPathExpressionResult)
        {
            xPathExpressionResult = false;
            try
            {
                if (lowercaseExpression)
                {
                    xPath = ConvertXPathExpressions(xPath, false);
                }
                xPathExpressionResult = ValidateCondition(xPath, lowercaseExpression);
                return true;
            }
            catch (Exception) {}
            return false;
        }

        private bool TryParseAsLogicalArgument(string arg, out bool value)
        {
            if (TestStringForSpecialValues(arg, out value) || bool.TryParse(arg, out value))
            {
                return true;
            }
            return false;
        }

        private string GetValueFromArgumentAsString(string args, string arg)
        {
            CheckArgumentIsValid(arg, args);
            return _engine.GetValueFromArg(arg);
        }

        /// <summary>
        /// An argument starting with a quote and the error prefix becomes an ArgumentException
        /// carrying the message without the prefix and closing quotes; cell ranges with ':' and
        /// quoted literals are also rejected.
        /// </summary>
        private static void CheckArgumentIsValid(string arg, string args)
        {
            var @error = "\"" + ErrorPrefix;
            if (arg.StartsWith(@error))
                throw new ArgumentException(arg.Replace(@error, "").TrimEnd('"'));
            if (arg == "\u0092n1n0d\u0092")
                throw new ArgumentException(string.Format("Invalid argument ({0}) in expression {1}.", arg, args));
            if (arg.IndexOf(':') > -1)
                throw new ArgumentException(string.Format("cell range symbol ':' not supported in expression {0}.", args));
            if (arg.StartsWith("\"") && arg.EndsWith("\""))
                throw new ArgumentException(string.Format("{0} is an invalid reference.", arg));
        }

        /// <summary>
        /// An empty condition is true, and a leading '!' inverts the result. The condition is
        /// appended to the root as is: with root "/doc", "!/item" evaluates "/doc/item", and no
        /// matches give false ^ true = true. Only a true boolean or a non-empty node-set counts as
        /// true; numbers and strings count as false.
        /// </summary>
        private bool ValidateCondition(string condition, bool lowercaseExpression)
        {
            if (string.IsNullOrEmpty(condition)) return true;
            var invert = false;
            if (condition.StartsWith("!"))
            {
                invert = true;
                condition = condition.Substring(1);
            }
            var xPath = _xPathRoot + condition;
            using (var formatter = new XmlLowercaseFormatter(_navigator, _namespaceManager, _xPathRoot, lowercaseExpression))
            {
                var result = _navigator.Evaluate(xPath, _namespaceManager);
                return ((result is bool && (bool)result) || (result is XPathNodeIterator && ((XPathNodeIterator)result).Count > 0)) ^ invert;
            }
        }
    }
}
