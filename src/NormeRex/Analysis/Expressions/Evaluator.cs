/*
 * Turns a user expression into a formula for a Syncfusion CalcEngine and computes it.
 * ExpandExpression runs a fixed text pipeline: it extracts number formatting, substitutes scalar
 * and vector data, expands layout references (sample types, list functions, sample groups, rows,
 * columns, positions and #values), renames dot functions, replaces variables, rejects bare value
 * lists and lets the engine parse the result. Errors are stored in the returned ExpandedExpression
 * rather than thrown. TryEvaluate and Evaluate then compute that parsed formula, format it or
 * convert it to a double. Locks on the instance serialize use of the engine, whose flag for
 * rethrowing library exceptions is switched off only briefly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using App.Expressions;

using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;

using NormeRex.Data.Xml;

using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;

using NormeRex.Analysis.Expressions.Arguments;

using NormeRex.PlugIns.Expressions;
using App.Interop;

using Syncfusion.Calculate;

using LibraryFunction = Syncfusion.Calculate.CalcEngine.LibraryFunction;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;
using CalculationException = App.Expressions.CalculationException;

namespace NormeRex.Analysis.Expressions
{
    public class Evaluator : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Matches an opening parenthesis with optional whitespace on either side. FuncStart
        /// exposes it to the function-call and lookbehind patterns.
        /// </summary>
        private static readonly string startList = @"\s*\(\s*";

        /// <summary>
        /// Strips the number-formatting part from an expression. The extracted format travels in
        /// ExpandedExpression and is applied by FormatResult.
        /// </summary>
        private readonly NumberFormatParser numberFormatParser;
        /// <summary>
        /// A sample group written directly inside one of these function calls is not expanded as a
        /// contextual reference. ShortName turns each name into a negative lookbehind.
        /// </summary>
        private readonly string[] excludedGroupFunctionNames;
        private readonly CalcEngine engine;
        /// <summary>
        /// Holds the names registered with groupListFunction set. The list-function regexes are
        /// rebuilt from it on every expansion, so names added later by AddCustomFunction take
        /// effect on the next expansion.
        /// </summary>
        private readonly List<string> listFunctions;
        private readonly CalculatorAdapter calculator;
        private readonly IProtocolContext protocolContext;
        private readonly IFunctionContext functionContext;
        private readonly VariableContext variables;
        private readonly ILocale locale;
        private readonly ReferenceResolver expressionParser;
        private readonly PositionAverageFunction sampleDataReader;
        private readonly PositionFunctions2 sampleFunctions;
        private readonly ExpressionErrorClassifier resultValidator;
        /// <summary>
        /// Holds the scalars, vectors and current indices. The constructor passes this same
        /// instance to FunctionContext, so expansion and the registered functions read the same
        /// data.
        /// </summary>
        private readonly EvaluatorContext dataContext;

        private bool disposed;

        #endregion Private Fields
        #region Private Methods

        /// <summary>
        /// Replaces each vector name with its values joined by the list separator. Names are tried
        /// longest first so that a short name which is a prefix of a longer one cannot replace part
        /// of it; for example "v2" is handled before "v".
        /// </summary>
        private string ExpandVectorData(string expression)
        {
            // Without vectors the expression is returned unchanged.
            if (DataContext?.Vectors == null) { return expression; }

            var vs = DataContext.Vectors.OrderByDescending(_ => _.Key.Length);

            foreach (var v in vs)
            {
                string key = v.Key.ToLower();

                // The match is case-insensitive because both sides are lowercased.
                if (expression.ToLower().Contains(key))
                {
                    expression = this.ReplaceWithJoin(expression, key, v.Value);
                }
            }

            return expression;
        }

        /// <summary>
        /// Replaces scalar names with their values, formatted raw in the current culture. A name is
        /// only replaced where it is at the start or follows a character that is neither a letter
        /// nor a digit. Occurrences inside evalproperty(...), inside single quotes, or after a
        /// TOVn. prefix are left for later handling.
        /// </summary>
        private string ExpandScalarData(string expression)
        {
            if (DataContext?.Scalars == null) { return expression; }

            string virtualExpr = expression.ToLower();
            // Keeps only scalars whose names occur in the text and sorts them longest first. This
            // stops a short name from replacing part of a longer one.
            var scalars = DataContext.Scalars.Where(_ => virtualExpr.Contains(_.Key.ToLower()))
                .OrderByDescending(_ => _.Key.Length);

            foreach (var s in scalars)
            {
                // Skips a scalar that only occurs embedded in a longer identifier.
                if (!Regex.IsMatch(virtualExpr, "(?<=[^a-zA-Z0-9]|^)" + s.Key,
                    RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace))
                {
                    continue;
                }

                string key = s.Key.ToLower();

                // Collects the start and end offsets of the protected spans. A match that lies
                // entirely inside one of them is kept as written.
                var excluded = new List<Tuple<int, int>>();

                foreach (Regex r in new[]
                {
                    new Regex(@"evalproperty\(" + key + @"#?\d?\)", RegexOptions.IgnoreCase),
                    new Regex(@"\'\s*?" + key + @"#?\d?\s*?\'", RegexOptions.IgnoreCase),
                    new Regex(@"TOV\d+\." + key + @"#?\d?", RegexOptions.IgnoreCase)
                })
                {
                    excluded.AddRange(r.Matches(virtualExpr).OfType<Match>()
                        .Select(_ => new Tuple<int, int>(_.Index, _.Length + _.Index)));
                }

                // The pattern also takes an optional '#' and one digit after the name. A match is
                // replaced only if its '#' presence agrees with the key, so a key "a" leaves "a#2"
                // alone and a key "a#2" leaves a plain "a" alone.
                expression = Regex.Replace(expression, "(?<=[^a-zA-Z0-9]|^)" + key + @"#?\d?", _ =>
                {
                    if (excluded.Any(range => range.Item1 <= _.Index && range.Item2 >= _.Index + _.Length) ||
                        s.Key.Contains('#') != _.Value.Contains('#'))
                    {
                        return _.Value;
                    }

                    return DoubleFormatting.FormatRaw(s.Value, CultureInfo.CurrentCulture);
                }, RegexOptions.IgnoreCase);

                // Refreshes the lowercased copy after each scalar, so the next scalar's protected
                // spans are measured against the current text.
                virtualExpr = expression.ToLower();
            }

            return expression;
        }

        /// <summary>
        /// Joins the values with the locale list separator; for example values 1, 2 and 3 with ";"
        /// become "1;2;3".
        /// </summary>
        private string ReplaceWithJoin(string expression, string old, IEnumerable<double> values)
        {
            var vs = string.Join(ListSeparator, values);

            return StringExtensions.ReplaceRecursively(expression, old, vs, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs the layout steps in a fixed order, each working on the previous output. Quoted
        /// sample types become SAMPLETYPE arguments, group arguments of list functions are
        /// bracketed before sample groups are expanded, contextual group references come next, then
        /// rows and columns, position references and finally #values. When useSampleFunctions is
        /// true, group and position references are computed immediately instead of being written as
        /// evalsamplegroup and evalposid calls.
        /// </summary>
        private string ExpandLayout(string expression, bool useSampleFunctions = false)
        {
            expression = this.ExpandSampleTypes(expression);
            expression = this.ExpandListFunctions(expression);
            expression = this.ExpandSampleGroups(expression);
            expression = this.ExpandContextualSampleGroupReferences(expression, useSampleFunctions);
            expression = this.EvalPositionByRowCol(expression);
            expression = this.EvalExprList(expression, useSampleFunctions);
            expression = this.WrapPosValues(expression);

            return expression;
        }

        /// <summary>
        /// Throws when the expression contains a bare parenthesized list of numbers, because it
        /// could not evaluate to one value. Spaces are removed and runs of '(' are collapsed first,
        /// so "((1, 2))" is checked as "(1,2))". The lookbehind allows a parenthesis after a word
        /// character, so "sum(1,2)" passes while "2*(1,2)" throws.
        /// </summary>
        private string SubstFormulas(string expression)
        {
            if (Regex.IsMatch(Regex.Replace(expression.Replace(" ", ""), @"\(+", "("),
                @"(?<!([\w\d\(]))\((\d+(\.\d+)?)(\,(\d+(\.\d+)?))+\)"))
            {
                throw new ExpressionValidationException(expression,
                    "The expression must evaluate to a single value.");
            }

            return expression;
        }

        /// <summary>
        /// Rewrites f.inv and f.dist, with any single character between the f and the rest, into
        /// fdotinv and fdotdist, which AddStatsFunctions registers. The letter case is kept, so
        /// "F.INV" becomes "FdotINV". The lookarounds stop a match inside a longer name such as
        /// "xf.inv".
        /// </summary>
        private string RenameDotFunctions(string expression)
        {
            foreach (string name in new[] { "([fF])(.)([iI][nN][vV])", "([fF])(.)([dD][iI][sS][tT])" })
            {
                string pattern = @"(?<![\p{L}\d_\.])" + name + @"(?![\p{L}\d_\.])";

                expression = Regex.Replace(expression, pattern, "$1dot$3");
            }

            return expression;
        }

        /// <summary>
        /// Finds double-quoted names that match SampleTypeRegex and replaces each with the
        /// SAMPLETYPE argument built by EvalSampleTypeForInfo.
        /// </summary>
        private string ExpandSampleTypes(string expression)
        {
            var rx = new Regex(string.Format("\"{0}\"", ExpressionParser.SampleTypeRegex), RegexOptions.IgnoreCase);

            return rx.Replace(expression, this.ReplaceSampleType);
        }

        private string EvalSampleTypeForInfo(string name)
        {
            // Evaluate SAMPLETYPE(SampleType) by replacing with its unique identifier.
            int id = Layout.FindSampleTypeByName(name).Id;

            return ArgumentHelper.FormatArgument(new RawArgument
                (ParameterType.KeyWord, 0, "SAMPLETYPE", id.ToString(), false));
        }

        /// <summary>
        /// Matches the text directly inside a pair of parentheses that is one list-function call on
        /// a single sample group, optionally followed by a separator and a second such call. In
        /// each match the group references are wrapped in square brackets by ExpandListFunction.
        /// </summary>
        private string ExpandListFunctions(string expression)
        {
            string list = string.Join("|", ListFunctionNames);
            string args_offset = string.Format(@"\s*\(\s*{0}\s*\)\s*", ExpressionParser.SampleGroupRegex);

            var rx = new Regex(string.Format(@"(?<=\()\s*({0}){1}((\s*{2}\s*({0}){1}))?\s*(?=\))", list,
                args_offset, ListSeparator), RegexOptions.IgnoreCase);

            return rx.Replace(expression, _ =>
            {
                return this.ExpandListFunction(_.ToString());
            });
        }

        /// <summary>
        /// Turns rowN and colN into a list of position ids joined by the list separator, skipping flagged or empty
        /// positions. The regex needs N to be 1 or greater and not preceded by a letter, so
        /// "arrow2" is left unchanged. Errors quote the expression as it was before the row step.
        /// </summary>
        private string EvalPositionByRowCol(string exp)
        {
            // Evaluate row and colnum

            string original = exp;

            // The cheap substring test avoids running the regex on most expressions.
            if (exp.ToLower().Contains("row"))
            {
                // For example, with a layout 12 wide, "row2" becomes the ids of positions at
                // indices 12 to 23, minus any that are flagged or empty.
                exp = KnownRegEx.CreateRegExIgnoreCase(@"(?<!\p{L})row(?<Number>[1-9][0-9]*)")
                    .Replace(exp, _ => this.ReplaceRowReference(original, _));
            }

            // The column step runs on the text already produced by the row step.
            if (exp.ToLower().Contains("col"))
            {
                return KnownRegEx.CreateRegExIgnoreCase(@"(?<!\p{L})col(?<Number>[1-9][0-9]*)")
                    .Replace(exp, _ => this.ReplaceColReference(original, _));
            }

            return exp;
        }

        /// <summary>
        /// Wraps every sample group match in square brackets, the form the error in ReplaceGroupRef
        /// asks users to write when they want each data point.
        /// </summary>
        private string ExpandListFunction(string exp)
        {
            return ExpressionParser.SampleGroupRegex.Replace(exp, _ => string.Format("[{0}]", _));
        }

        /// <summary>
        /// Builds one regex from four parts: an optional list-function call prefix, lookbehinds for
        /// the excluded function names, the sample group and any trailing list separators. Each
        /// match is handed to ReplaceGroupRef, together with the expression as it was before this
        /// step so that errors can quote it.
        /// </summary>
        private string ExpandContextualSampleGroupReferences(string exp, bool useSampleFunctions = false)
        {
            string gfunc = GroupFunctionCalls();
            string shortName = ShortName();
            string sampleGroup = ExpressionParser.SampleGroupRegex?.ToString();

            var s = new Regex(gfunc + shortName + sampleGroup + PostCommaPattern(), RegexOptions.IgnoreCase);

            return s.Replace(exp, _ =>
            {
                return this.ReplaceGroupRef(exp, _, useSampleFunctions);
            });
        }

        private string ExpandSampleGroups(string expression)
        {
            return ExpressionParser.ReplaceSampleGroups(expression, this.JoinSampleGroupValues);
        }

        /// <summary>
        /// Captures zero or more list separators after a group as PostComma.
        /// </summary>
        private string PostCommaPattern()
        {
            return "(?<PostComma>" + ListSeparator + ")*";
        }

        /// <summary>
        /// Captures zero or more list-function names each followed by an opening parenthesis as
        /// GroupFunctionCall.
        /// </summary>
        private string GroupFunctionCalls()
        {
            string list = string.Join("|", ListFunctionNames);

            return string.Format(@"(?<GroupFunctionCall>({0}){1})*", list, FuncStart);
        }

        /// <summary>
        /// Concatenates one negative lookbehind per excluded name, for example
        /// "(?&lt;!IsGroupFlagged\s*\(\s*)".
        /// </summary>
        private string ShortName()
        {
            return string.Join("", excludedGroupFunctionNames.Select(BuildNotPrecededByFunction));
        }

        /// <summary>
        /// Handles three cases. A group directly inside a list function is replaced now by its
        /// unflagged values. Such a group followed by a separator is rejected as ambiguous. Any
        /// other group becomes an evalsamplegroup call, or its value is computed at once when
        /// useSampleFunctions is set.
        /// </summary>
        private string ReplaceGroupRef(string exp, Match m, bool useSampleFunctions)
        {
            Group gfunc = m.Groups["GroupFunctionCall"];
            Group postcomma = m.Groups["PostComma"];
            Group samplegroup = m.Groups["ContextualSampleGroup"];

            // A match without the group part, such as a bare list-function prefix, cannot be
            // resolved.
            if (!samplegroup.Success)
            {
                throw new ExpressionValidationException(exp, "Invalid group reference.");
            }

            if (gfunc.Success)
            {
                if (postcomma.Success)
                {
                    string error = "Multiple sample group references inside a list operation is ambiguous " + 
                        "and is not supported. Use square-brackets [] around sample group references to extract " +
                        "each data point.";
                    throw new ExpressionValidationException(exp, error);
                }

                string sgref = samplegroup.Value;

                var sa = ExpressionParser.ParseSampleGroup(sgref);

                // Values come from the sample reader with ToggleState.Disabled and are joined with
                // the list separator after the function prefix. For example "mean(" followed by
                // three values becomes "mean(" plus "v1;v2;v3" when the separator is ";".
                var vals = SampleDataReader.GetValues(sa, ToggleState.Disabled).ToArray();

                // An empty result means every position of the group is flagged, so no list can be
                // formed.
                if (!vals.Any()) { throw new CalculationException("All positions of " + sgref + " are flagged."); }

                var evalsamplegroup = string.Join(ListSeparator, vals);

                return string.Format("{0}{1}", gfunc, evalsamplegroup);
            }

            // One trailing separator is taken off before quoting the reference and put back after
            // the generated call, so the list around it stays intact.
            string pre = m.ToString();
            bool commastr = false;

            if (pre.EndsWith(ListSeparator))
            {
                pre = pre.Substring(0, pre.Length - 1); commastr = true;
            }

            string evfunc = "evalsamplegroup (\"" + pre + "\")";

            if (useSampleFunctions)
            {
                // Passes the same quoted argument text the engine would pass, so the result is
                // computed during expansion.
                evfunc = SampleFunctions.EvaluateSampleGroup("\"" + pre + "\"");
            }

            if (commastr)
            {
                evfunc = evfunc + ListSeparator;
            }

            return evfunc;
        }

        /// <summary>
        /// Rewrites "#3" as "evalposvalue(3)" and "#3.2" as "evalposvalue(3" + separator + "2)".
        /// The lookbehind skips a '#' that follows a digit, and MatrixNum may be digits or a single
        /// letter.
        /// </summary>
        private string WrapPosValues(string expression)
        {
            string rx = this.PosValueRegEx();

            return Regex.Replace(expression, rx, this.ReplaceToEvalPosValue);
        }

        private string PosValueRegEx()
        {
            return @"(?<!\d)#(?<MatrixNum>\p{N}+|\p{L})(\.(?<ContainerNum>\p{N}+))?";
        }

        /// <summary>
        /// Returns the text unchanged without a layout. Otherwise each position reference found by
        /// ReplacePositions becomes an evalposid call, except references that are sample types,
        /// which are kept as written.
        /// </summary>
        private string EvalExprList(string expr, bool useSampleFunctions)
        {
            var cp = ProtocolContext;

            if (cp.Layout == null) { return expr; }

            var rv = ExpressionParser.ReplacePositions(expr, _ =>
            {
                string clean = _.Expression;

                if (ExpressionParser.IsSampleType(clean)) { return clean; }

                return this.ConvertToExprList(clean, useSampleFunctions);
            });

            return rv;
        }
        
        private string ConvertToExprList(string clean, bool useSampleFunctions)
        {
            if (!useSampleFunctions)
            {
                return "evalposid (\"" + clean + "\")";
            }

            return SampleFunctions.EvaluatePositionId("\"" + clean + "\"");
        }

        /// <summary>
        /// Gives 0 and false when no scalars are set or the name is not found. The lookup follows
        /// the dictionary's own key comparison.
        /// </summary>
        private bool TryGetScalar(string name, out double value)
        {
            value = 0d;

            if (DataContext.Scalars != null)
            {
                return DataContext.Scalars.TryGetValue(name, out value);
            }

            return false;
        }

        /// <summary>
        /// Receives the raw argument text from the engine and builds a new AreaUnderCurveFunction
        /// for each call.
        /// </summary>
        private string AreaUndercurve(string args)
        {
            return new AreaUnderCurveFunction(this.FunctionContext, args).Evaluate();
        }

        #endregion Private Methods
        #region Public Constructors

        /// <summary>
        /// Wraps the supplied data and layout in a ProtocolContext.
        /// </summary>
        public Evaluator(Containers<double> pmc, FieldContainers fieldData, SupportedMeasurements measurements, LayoutDetails.Layout layout)
            : this(new ProtocolContext { NumericData = pmc, FieldData = fieldData, Measurements = measurements, Layout = layout }) { }

        /// <summary>
        /// Uses an empty ProtocolContext. With no layout set, every layout expansion step is
        /// skipped.
        /// </summary>
        public Evaluator()
            : this(new ProtocolContext()) { }

        /// <summary>
        /// The order matters. The locale must exist before CreateCalcEngine, because that method
        /// calls AdjustCulture, which reads it. Functions that need only FunctionContext are
        /// registered first; the runtime functions come after ExpressionParser and SampleDataReader
        /// exist, because they are built from them.
        /// </summary>
        private Evaluator(IProtocolContext protocolContext)
        {
            this.numberFormatParser = new NumberFormatParser();
            this.excludedGroupFunctionNames = new[] { "IsGroupFlagged" };
            this.listFunctions = new List<string>();
            // Sets the default indices: container and matrix 1, position 0.
            this.dataContext = new EvaluatorContext { UContainerIndex = 1, UMatrixIndex = 1, UPositionIndex = 0, IsFieldNumeric = false };

            if (protocolContext == null) { throw new ArgumentNullException("protocolContext"); }

            this.protocolContext = protocolContext;
            this.locale = new CultureLocale();
            this.engine = this.CreateCalcEngine();
            this.resultValidator = new ExpressionErrorClassifier(this.Engine);
            this.calculator = new CalculatorAdapter(this.Engine, this.ResultValidator);
            this.functionContext = new FunctionContext(this.Calculator, this.DataContext, this.ProtocolContext, this.Locale);
            this.variables = new VariableContext();

            this.AddStatsFunctions();
            this.AddPmrFunctions();
            this.AddMiscFunctions();
            this.AddXPathFunction();
            this.AddVariableFunctions();
            this.AddScalarFunction();
            this.AddLayoutFunctions();

            // Several functions were already registered above, so changes to ListFunctionNames
            // before this point already shape later expansions.
            this.expressionParser = new ReferenceResolver(this.ProtocolContext, this.Locale);
            this.sampleDataReader = new PositionAverageFunction(this.FunctionContext);
            this.sampleFunctions = new PositionFunctions2(this.FunctionContext, this.ExpressionParser, this.SampleDataReader);

            this.AddRuntimeFunctions();
            this.AddGroupListFunctions();
        }

        #endregion Public Constructors
        #region ListFunctions

        /// <summary>
        /// Forwards to the protocol context's DummyValue in both directions.
        /// </summary>
        public double LayoutReferenceDummyValue
        {
            get { return this.ProtocolContext.DummyValue; }
            set { this.ProtocolContext.DummyValue = value; }
        }

        /// <summary>
        /// The same separator is used to build regex patterns, to join values and, by its first
        /// character, as the engine's argument separator.
        /// </summary>
        private string ListSeparator { get { return this.Locale.ListSeparator; } }

        #endregion ListFunctions
        #region Internal Properties

        private CalcEngine Engine { get { return this.engine; } }
        private List<string> ListFunctionNames { get { return this.listFunctions; } }

        private CalculatorAdapter Calculator { get { return this.calculator; } }
        private IProtocolContext ProtocolContext { get { return this.protocolContext; } }
        private IFunctionContext FunctionContext { get { return this.functionContext; } }

        private VariableContext Variables { get { return this.variables; } }
        private ILocale Locale { get { return this.locale; } }

        private ReferenceResolver ExpressionParser { get { return this.expressionParser; } }
        private PositionAverageFunction SampleDataReader { get { return this.sampleDataReader; } }
        private PositionFunctions2 SampleFunctions { get { return this.sampleFunctions; } }

        private ExpressionErrorClassifier ResultValidator { get { return this.resultValidator; } }

        #endregion Internal Properties
        #region Public Properties

        public Containers<double> NumericData { get { return this.ProtocolContext.NumericData; } }
        public FieldContainers FieldData { get { return this.ProtocolContext.FieldData; } }

        public SupportedMeasurements Measurements { get { return this.ProtocolContext.Measurements; } }

        public LayoutDetails.Layout Layout { get { return this.ProtocolContext.Layout; } }

        /// <summary>
        /// Expansion skips Scalars or Vectors while either is null.
        /// </summary>
        public EvaluatorContext DataContext { get { return this.dataContext; } }

        public IVariableContext VariableContext { get { return this.Variables; } }

        #endregion Public Properties
        #region Public Methods

        /// <summary>
        /// Serialized by locking this instance. Nested locks inside, for example in
        /// TryGetValidEval, are allowed because C# locks are reentrant. The method returns an
        /// ExpandedExpression whether expansion succeeded or not; the known exception types are
        /// stored as they are.
        /// </summary>
        public ExpandedExpression ExpandExpression(string expression)
        {
            lock (this)
            {
                string original = expression;

                try
                {
                    NumericalFormatting formatting;

                    expression = this.numberFormatParser.ExtractFormat(expression, out formatting);
                    expression = this.ExpandScalarData(expression);
                    expression = this.ExpandVectorData(expression);

                    // Layout steps run only when a layout is set, and here they always emit
                    // deferred evalsamplegroup and evalposid calls.
                    if (this.Layout != null)
                    {
                        expression = this.ExpandLayout(expression, false);
                    }

                    // Dot renaming comes after layout expansion, and the single-value check comes
                    // right before parsing, so both see the fully substituted text.
                    expression = this.RenameDotFunctions(expression);
                    expression = this.Variables.ReplaceVariableReferences(expression);
                    expression = this.SubstFormulas(expression);

                    // The engine's parsed form is what TryEvaluate later computes.
                    string parsed = this.Engine.ParseFormula(expression);

                    return new ExpandedExpression(original, parsed, formatting);
                }
                catch (ExpressionExceptionBase ex)
                {
                    return new ExpandedExpression(original, ex);
                }
                catch (CalculationException ex)
                {
                    return new ExpandedExpression(original, ex);
                }
                catch (UserFriendlyMessageException ex)
                {
                    return new ExpandedExpression(original, ex);
                }
                catch (Exception ex)
                {
                    string info;
                    Exception error = this.IsValidInfoExpression(expression, out info)
                        ? new UserFriendlyMessageException(info) : ex;

                    return new ExpandedExpression(original, error);
                }
            }
        }

        /// <summary>
        /// Runs only the layout steps, with group and position values computed immediately. It does
        /// no scalar, vector or variable substitution, no parsing and takes no lock.
        /// </summary>
        public string ExpandLayoutExpressions(string expression)
        {
            if (this.Layout != null)
            {
                expression = this.ExpandLayout(expression, true);
            }

            return expression;
        }

        /// <summary>
        /// Registered as "evalproperty". The engine passes the argument text, which is looked up as
        /// a scalar name and formatted through the function context's Formatter. Throws
        /// FunctionArgumentException when no scalar has that name. ExpandScalarData leaves
        /// evalproperty(name) untouched so that it is resolved here at compute time.
        /// </summary>
        public string EvalProperty(string args)
        {
            double value;

            if (!this.TryGetScalar(args, out value))
            {
                throw new FunctionArgumentException("EvalProperty", 0,
                    "There is no property defined with the name " + args + ".");
            }

            return this.FunctionContext.Formatter.Format(value);
        }

        private CalcEngine CreateCalcEngine()
        {
            var calcBase = new CalcQuickBase();

            // Applies the locale before the engine is used, which also sets the argument
            // separator.
            this.AdjustCulture();

            var eng = calcBase.Engine; eng.ExcelLikeComputations = true;

            // This library will almost always be called in a _ |> try (evaluate _) pattern,
            // which means we need the exceptions raised by libraries to bubble up to base.
            eng.RethrowLibraryComputationExceptions = true;
            return eng;
        }

        /// <summary>
        /// Can be called again after a culture change. ParseArgumentSeparator is static on
        /// CalcEngine, so it applies to every engine in the process, and only the separator's first
        /// character is used.
        /// </summary>
        public void AdjustCulture()
        {
            this.Locale.AdjustCulture();

            // Syncfusion.CalcEngine 15.11 workaround. Parser isn't using culture info for arg sep.
            CalcEngine.ParseArgumentSeparator = this.ListSeparator[0];
        }

        /// <summary>
        /// These are registered without the list flag, so they are not part of the list-function
        /// patterns.
        /// </summary>
        private void AddGroupListFunctions()
        {
            var g = new PositionFunctions(this.FunctionContext);

            this.AddFunction("PosValueByIndex", new LibraryFunction(g.PosValueByIndex));
            this.AddFunction("PosValueByIndexOrDefault", new LibraryFunction(g.PosValueByIndexOrDefault));
            this.AddFunction("PosValueBySampleReplicate", new LibraryFunction(g.PosValueBySampleReplicate));
            this.AddFunction("PosXValuesByIndex", new LibraryFunction(g.PosXValuesByIndex));
            this.AddFunction("PosYValuesByIndex", new LibraryFunction(g.PosYValuesByIndex));
            this.AddFunction("PosYValuesByGroup", new LibraryFunction(g.PosYValuesByGroup));
            this.AddFunction("PosYValuesByType", new LibraryFunction(g.PosYValuesByType));
            this.AddFunction("PosYValuesAll", new LibraryFunction(g.PosYValuesAll));
        }

        /// <summary>
        /// Entries flagged true join ListFunctionNames. min and max are flagged false, so they are
        /// not part of the list-function patterns.
        /// </summary>
        private void AddStatsFunctions()
        {
            var s = new StatisticFunctions(this.FunctionContext);

            this.AddFunction("mean", new LibraryFunction(s.EvaluateMean), true);
            this.AddFunction("average", new LibraryFunction(s.EvaluateMean), true);
            this.AddFunction("median", new LibraryFunction(s.EvaluateMedian), true);
            this.AddFunction("sd", new LibraryFunction(s.EvaluateSd), true);
            this.AddFunction("se", new LibraryFunction(s.EvaluateSe), true);
            this.AddFunction("var", new LibraryFunction(s.EvaluateVar), true);
            this.AddFunction("pcv", new LibraryFunction(s.EvaluatePcv), true);
            this.AddFunction("sum", new LibraryFunction(s.EvaluateSum), true);
            this.AddFunction("count", new LibraryFunction(s.EvaluateCount), true);
            this.AddFunction("min", new LibraryFunction(s.EvaluateMin), false);
            this.AddFunction("max", new LibraryFunction(s.EvaluateMax), false);

            this.AddFunction("mad", new LibraryFunction(s.EvaluateMad), true);
            this.AddFunction("rsd", new LibraryFunction(s.EvaluateRsd), true);

            // These names are the targets of RenameDotFunctions.
            this.AddFunction("fdotinv", new LibraryFunction(s.EvaluateFinv), false);
            this.AddFunction("fdotdist", new LibraryFunction(s.EvaluateFdist), false);
            this.AddFunction("auc", new LibraryFunction(this.AreaUndercurve), false);
        }

        private void AddPmrFunctions()
        {
            var pmr = new NumericFunctions(this.FunctionContext);

            this.AddFunction("isinpmrange", new LibraryFunction(pmr.IsInPmRange), false);
            this.AddFunction("numconsecutiveabove", new LibraryFunction(pmr.NumConsecutiveAbove), false);
            this.AddFunction("numconsecutivebelow", new LibraryFunction(pmr.NumConsecutiveBelow), false);
            this.AddFunction("numabove", new LibraryFunction(pmr.NumAbove), false);
            this.AddFunction("numbelow", new LibraryFunction(pmr.NumBelow), false);
            this.AddFunction("numconsecutiveaboveorbelow", new LibraryFunction(pmr.NumConsecutiveAboveOrBelow), false);
            this.AddFunction("numconsecutiveaboveorbelowrange", new LibraryFunction(pmr.NumConsecutiveAboveOrBelowRange), false);
            this.AddFunction("hasaboveandbelowrange", new LibraryFunction(pmr.HasAboveAndBelowRange), false);
        }

        private void AddMiscFunctions()
        {
            var m = new SequenceFunctions(this.FunctionContext);

            this.AddFunction("join", new LibraryFunction(m.FormatJoin), true);
            this.AddFunction("item", new LibraryFunction(m.FormatItem), true);
            this.AddFunction("head", new LibraryFunction(m.FormatHead), true);
            this.AddFunction("tail", new LibraryFunction(m.FormatTail), true);

            // ifthenelse is bound to the engine's own ComputeIf.
            this.AddFunction("ifthenelse", new LibraryFunction(this.Engine.ComputeIf), false);
        }

        private void AddXPathFunction()
        {
            var x = new XPathFunction(this.FunctionContext);

            this.AddFunction("xpath", new LibraryFunction(x.Evaluate), false);
        }

        private void AddVariableFunctions()
        {
            // Shares Variables with the ReplaceVariableReferences step of ExpandExpression.
            var vf = new VariableFunctions(this.FunctionContext, this.Variables);

            this.AddFunction("evalvariable", new LibraryFunction(vf.EvaluateVariable), false);
            this.AddFunction("IsFlagged", new LibraryFunction(vf.EvaluateIsFlagged), false);
            this.AddFunction("IfFlagged", new LibraryFunction(vf.EvaluateIfFlagged), false);
        }

        private void AddScalarFunction()
        {
            this.AddFunction("evalproperty", new LibraryFunction(EvalProperty), false);
        }

        private void AddRuntimeFunctions()
        {
            // These functions receive the evalposid, evalposvalue and evalsamplegroup calls
            // written during expansion. IsGroupFlagged here is the name listed in
            // excludedGroupFunctionNames. This is a separate PositionFunctions2 instance from
            // sampleFunctions, built from the same arguments.
            var r = new PositionFunctions2(this.FunctionContext, this.ExpressionParser, this.SampleDataReader);

            this.AddFunction("evalposid", new LibraryFunction(r.EvaluatePositionId), false);
            this.AddFunction("evalposvalue", new LibraryFunction(r.EvaluatePositionValue), false);
            this.AddFunction("IsPositionFlagged", new LibraryFunction(r.EvaluateIsPositionFlagged), false);
            this.AddFunction("IfPositionFlagged", new LibraryFunction(r.EvaluateIfPositionFlagged), false);

            this.AddFunction("evalsamplegroup", new LibraryFunction(r.EvaluateSampleGroup), false);
            this.AddFunction("groupvalue", new LibraryFunction(r.EvaluateGroupValue), false);
            this.AddFunction("IsGroupFlagged", new LibraryFunction(r.EvaluateIsGroupFlagged), false);
            this.AddFunction("IfGroupFlagged", new LibraryFunction(r.EvaluateIfGroupFlagged), false);
        }

        private void AddLayoutFunctions()
        {
            var l = new LayoutExpressionFunctions(this.FunctionContext);

            this.AddFunction("posnum", new LibraryFunction(l.GetPositionNumber), false);
            this.AddFunction("posgroup", new LibraryFunction(l.GetPositionGroup), false);
            this.AddFunction("postype", new LibraryFunction(l.GetPositionType), false);
            this.AddFunction("posreplicate", new LibraryFunction(l.GetPositionReplicate), false);
            this.AddFunction("poscontainernum", new LibraryFunction(l.GetContainerNumber), false);

            this.AddFunction("layoutwidth", new LibraryFunction(l.GetLayoutWidth), false);
            this.AddFunction("layoutheight", new LibraryFunction(l.GetLayoutHeight), false);
            this.AddFunction("layoutpositions", new LibraryFunction(l.GetLayoutPositions), false);
            this.AddFunction("layoutnumcontainers", new LibraryFunction(l.GetLayoutNumContainers), false);
            this.AddFunction("layoutnumgroups", new LibraryFunction(l.GetLayoutNumGroups), false);
            this.AddFunction("layoutnumpositions", new LibraryFunction(l.GetLayoutNumPositions), false);
            this.AddFunction("layoutnumusedpositions", new LibraryFunction(l.GetLayoutNumUsedPositions), false);
            this.AddFunction("layoutnumgroupsacrosscontainers", new LibraryFunction(l.GetLayoutNumGroupsAcrossContainers), false);
            this.AddFunction("layoutnumgroupstotal", new LibraryFunction(l.GetLayoutNumGroupsTotal), false);
            this.AddFunction("layoutcommonnumreplicatestype", new LibraryFunction(l.GetLayoutCommonNumReplicatesType), false);

            this.AddFunction("layouttype", new LibraryFunction(l.GetLayoutType), false);
            this.AddFunction("numflaggedgroups", new LibraryFunction(l.GetNumFlaggedGroups), false);
            this.AddFunction("numflaggedpositions", new LibraryFunction(l.GetNumFlaggedPositions), false);
        }

        /// <summary>
        /// Can be called at any time after construction. A function with the same name is replaced,
        /// and with IsGroupListOperation set the name joins the list patterns from the next
        /// expansion on.
        /// </summary>
        public void AddCustomFunction(CustomFunctionDefinition definition)
        {
            this.AddFunction(definition.Name,
                this.CreateLibraryFunction(definition), definition.IsGroupListOperation);
        }

        private LibraryFunction CreateLibraryFunction(CustomFunctionDefinition d)
        {
            // The delegate captures this evaluator, so each call receives the current
            // FunctionContext together with the engine's argument text.
            return new LibraryFunction(_ => d.Function(this.FunctionContext, _));
        }

        private void AddFunction(string functionName, LibraryFunction libFn, bool groupListFunction = false)
        {
            // Removing the upper-cased name first lets a new registration override an existing
            // one, as AddCustomFunction relies on.
            bool b = this.Engine.RemoveFunction(functionName.ToUpper());

            bool a = this.Engine.AddFunction(functionName, libFn);

            // Track names of list function for later below, where things like "join(TOV1.Matrix1,TOV2.Matrix2)"
            // are dealt with.

            if (groupListFunction) { this.ListFunctionNames.Add(functionName); }
        }

        internal IFunctionContext GetFunctionContext() { return this.FunctionContext; }

        /// <summary>
        /// Expands and then computes. The result holds either the formatted value or an error
        /// message, and the return value tells which.
        /// </summary>
        public bool TryEvaluate(string expression, out string result)
        {
            ExpandedExpression expanded = this.ExpandExpression(expression);

            return this.TryEvaluate(expanded, out result);
        }

        private string EvalmsgFormat(string original)
        {
            return string.Format("Failed to evaluate expression \"{0}\".", original);
        }

        /// <summary>
        /// Throws once disposed. A stored expansion error is rethrown by GetParsedExpression, so it
        /// reaches the same handlers. CalculationException and ExpressionExceptionBase messages are
        /// returned as they are, UserFriendlyMessageException gets a prefix, and any other
        /// exception triggers a second run that tries to obtain a validator message.
        /// </summary>
        private bool TryEvaluate(IExpandedExpression expression, out string result)
        {
            if (this.disposed) { throw new InvalidOperationException("Expression Evaluator disposed."); }

            try
            {
                string parsedExpr = this.GetParsedExpression(expression);

                result = this.FormatResult(expression.NumericalFormatting, parsedExpr);

                return true;
            }
            catch (CalculationException ex)
            {
                result = ex.Message; // Don't add "Failed to evaluate expression."
            }
            catch (ExpressionExceptionBase ex)
            {
                result = ex.Message;
            }
            catch (UserFriendlyMessageException ex)
            {
                result = this.EvalmsgFormat(expression.OriginalExpression) + " " + ex.Message;
            }
            catch (Exception ex)
            {
                // Computes the parsed expression again with library rethrow disabled. The
                // validator's message is used when it gives one; otherwise the engine's exception
                // message is quoted.
                string info; bool canadd = this.TryEval(expression.ParsedExpression, out info);

                result = this.EvalmsgFormat(expression.OriginalExpression) + " " + (canadd ? info :
                    "The evaluator reports the following problem: \"" + ex.Message + "\".");
            }

            return false;
        }

        /// <summary>
        /// Returns the text unchanged when there is no format, the format type is All, or the text
        /// does not parse as a number in the current culture. Otherwise it reformats the value with
        /// CultureInfoHolder.Culture.
        /// </summary>
        private string FormatResult(NumericalFormatting nformat, string result)
        {
            if (nformat == null || nformat.Type == NumericalFormattingType.All ||
                !double.TryParse(result, NumberStyles.Float, CultureInfo.CurrentCulture, out double r))
            {
                return result;
            }

            return DoubleFormatting.Format(r, nformat, CultureInfoHolder.Culture);
        }

        private string GetParsedExpression(IExpandedExpression expression)
        {
            // Throws the exception stored during expansion.
            if (!expression.IsValid) { throw expression.EvaluatedException; }

            return this.EngineParse(expression.ParsedExpression);
        }

        /// <summary>
        /// Computes the formula, whereas IsValidInfoExpression only parses it.
        /// </summary>
        private bool TryEval(string xpr, out string message)
        {
            return this.TryGetValidEval((_) => this.EngineParse(_), xpr, out message);
        }

        private bool IsValidInfoExpression(string xpr, out string message)
        {
            return this.TryGetValidEval(this.Engine.ParseFormula, xpr, out message);
        }

        /// <summary>
        /// Returns true only when ResultValidator.TryGetError returns true for the evaluator's
        /// result, and false for any exception. Rethrow is disabled during the call so that library
        /// errors come back in the result text; the finally block restores the true setting that
        /// CreateCalcEngine set.
        /// </summary>
        private bool TryGetValidEval(Func<string, string> evaluator, string xpr, out string message)
        {
            lock (this)
            {
                message = null; // Assume success.

                try
                {
                    this.Engine.RethrowLibraryComputationExceptions = false;

                    var result = evaluator(xpr);

                    return this.ResultValidator.TryGetError(result, out message);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    this.Engine.RethrowLibraryComputationExceptions = true;
                }
            }
        }

        /// <summary>
        /// Despite its name, this computes the formula with ComputeFormula.
        /// </summary>
        private string EngineParse(string xpr)
        {
            return this.ComputeForEngine(this.Engine.ComputeFormula, xpr);
        }

        private string ComputeForEngine(Func<string, string> func, string xpr)
        {
            lock (this)
            {
                // Clears any library exception left by an earlier computation before this one
                // runs, under the same lock.
                this.Engine.ClearLibraryComputationException();
                return TrimExpressionResult(func(xpr));
            }
        }

        /// <summary>
        /// Removes every leading and trailing double quote, so "\"abc\"" gives abc. A null result
        /// stays null.
        /// </summary>
        private static string TrimExpressionResult(string result)
        {
            // String results may include bounding quotes.

            return result?.Trim(new[] { '\"' });
        }

        /// <summary>
        /// Returns null on success with the value in result. On failure it returns a message and
        /// result is NaN.
        /// </summary>
        public string Evaluate(string expression, out double result)
        {
            ExpandedExpression expanded = this.ExpandExpression(expression);

            return this.Evaluate(expanded, out result);
        }

        /// <summary>
        /// TryEvaluate produces the engine's result text, which
        /// CalculatorAdapter.CalculateExpression then converts. Its error message is used when
        /// present, otherwise a generic message quoting the original expression.
        /// </summary>
        public string Evaluate(IExpandedExpression expression, out double result)
        {
            result = double.NaN;

            if (!this.TryEvaluate(expression, out string expr))
            {
                return expr; // Parsing failed.
            }

            var cr = this.Calculator.CalculateExpression(expr);

            if (cr.IsSuccess) { result = cr.Result; return null; }

            return cr.ErrorMessage ?? ("The expression \"" + expression.OriginalExpression + "\" could not be evaluated.");
        }

        /// <summary>
        /// Averages the unflagged values of one sample group; for example values 2, 4 and 6 give 4.
        /// Returns false with NaN when every position is flagged or any exception occurs.
        /// </summary>
        public bool TryEvalSampleGroup(string expression, out double result)
        {
            result = double.NaN;

            try
            {
                var sarg = this.ExpressionParser.ParseSampleGroup(expression);

                var allp = this.SampleDataReader.GetValues(sarg, ToggleState.Disabled).ToList();

                if (!allp.Any()) { return false; }

                result = allp.Average();

                return true;
            }
            catch (Exception) { /* This is just a probe. */ }

            return false;
        }

        #endregion Public Methods
        #region IDisposable Members

        /// <summary>
        /// Calling it more than once has no further effect. After it, TryEvaluate throws
        /// InvalidOperationException.
        /// </summary>
        public void Dispose()
        {
            if (!this.disposed)
            {
                GC.SuppressFinalize(this);

                this.DisposeCore();

                this.disposed = true;
            }
        }

        /// <summary>
        /// Derived classes can extend cleanup; the base version disposes the engine.
        /// </summary>
        protected virtual void DisposeCore() { this.Engine.Dispose(); }

        #endregion IDisposable Members

        #region Local Helpers

        private string ReplaceToEvalPosValue(Match m)
        {
            var matrixNum = m.Groups["MatrixNum"];
            var contNum = m.Groups["ContainerNum"];

            if (contNum.Length == 0)
            {
                return string.Format("{0}({1})", "evalposvalue", matrixNum);
            }

            // The container separator comes from the current thread's culture, not from
            // Locale.ListSeparator.
            string ls = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;

            return string.Format("{0}({1}{2}{3})", "evalposvalue", matrixNum, ls, contNum);
        }

        private string ReplaceSampleType(Match m)
        {
            return this.EvalSampleTypeForInfo(RemoveQuotes(m.Value));
        }

        /// <summary>
        /// Each value is formatted through the function context's Formatter, unlike
        /// ReplaceGroupRef, which joins raw doubles. Throws when no unflagged value remains.
        /// </summary>
        private string JoinSampleGroupValues(SampleExpression sample)
        {
            var values = this.SampleDataReader.GetValues(sample, ToggleState.Disabled).ToList();

            if (!values.Any())
            {
                throw new CalculationException("All positions in " + sample.Expression + " are flagged.");
            }

            return string.Join(ListSeparator, values.Select(_ => this.FunctionContext.Formatter.Format(_)));
        }

        private string ReplaceRowReference(string expression, Match m)
        {
            // The regex guarantees digits, but a number too large for int makes int.Parse throw
            // OverflowException, which ExpandExpression handles in its general catch.
            int row = int.Parse(m.Groups["Number"].ToString());

            // Valid rows run from 1 to Layout.Height; the one-based number is converted to a
            // zero-based row before listing positions.
            if (row <= 0 || row > this.Layout.Height)
            {
                throw new ExpressionValidationException(expression,
                    "Row number is out of range of layout in row reference.");
            }

            return string.Join(ListSeparator, this.ForEachPositionByRow(row - 1));
        }

        private string ReplaceColReference(string expression, Match m)
        {
            int col = int.Parse(m.Groups["Number"].ToString());

            // Valid columns run from 1 to Layout.Width; the one-based number is converted to a
            // zero-based column.
            if (col <= 0 || col > this.Layout.Width)
            {
                throw new ExpressionValidationException(expression,
                    "Col number is out of range of layout in col reference.");
            }

            return string.Join(ListSeparator, this.ForEachPositionByCol(col - 1));
        }

        /// <summary>
        /// Walks the positions of one row, stored row after row. With width 12, row index 1 covers
        /// indices 12 to 23. If every position is flagged or empty, the reference becomes empty
        /// text.
        /// </summary>
        private IEnumerable<string> ForEachPositionByRow(int row)
        {
            for (int col = row * this.Layout.Width; col < (row * this.Layout.Width) + this.Layout.Width; col++)
            {
                if (!IsPositionFlaggedOrEmpty(col)) { yield return this.Layout.GetPositionId(col); }
            }
        }

        /// <summary>
        /// Converts the zero-based index into a one-based position number and asks the sample
        /// reader about it, using a MatrixReference built as (0, 0, false).
        /// </summary>
        private bool IsPositionFlaggedOrEmpty(int index)
        {
            int number = index + 1;

            var pos = new PositionExpression(string.Format("{0}", number), number, new MatrixReference(0, 0, false));

            var result = this.SampleDataReader.GetPosition(pos);

            return result.IsFlaggedOrEmpty();
        }

        /// <summary>
        /// Steps down one column through every row. With width 12, column index 2 gives indices 2,
        /// 14, 26 and so on.
        /// </summary>
        private IEnumerable<string> ForEachPositionByCol(int col)
        {
            for (int row = 0; row < this.Layout.Height; row++)
            {
                int index = (row * this.Layout.Width) + col;

                if (!IsPositionFlaggedOrEmpty(index)) { yield return this.Layout.GetPositionId(index); }
            }
        }

        #endregion Local Helpers

        #region Static Methods

        private static string FuncStart { get { return startList; } }

        /// <summary>
        /// Removes every double quote in the text, not only those at the ends.
        /// </summary>
        internal static string RemoveQuotes(string needswash)
        {
            return needswash.Replace("\"", "");
        }

        /// <summary>
        /// Inserts the function name into the pattern as written; for example "IsGroupFlagged"
        /// gives "(?&lt;!IsGroupFlagged\s*\(\s*)".
        /// </summary>
        internal static string BuildNotPrecededByFunction(string functionName)
        {
            return "(?<!" + functionName + FuncStart + ")";
        }

        #endregion Static Methods
    }
}
