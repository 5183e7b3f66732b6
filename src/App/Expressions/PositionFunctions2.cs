/*
 * Implements expression functions that read position and sample-group data. Each public Evaluate
 * method parses its argument string against a function signature and turns the arguments into a
 * sample or position expression through ExpressionParser or AddressParser. It then asks DataReader
 * for values, positions or an average, and returns the result through FormatValue. When an average
 * finds no usable values, GetValueOfPositions throws a CalculationException, while the If...
 * functions fall back to a default supplied by the caller.
 */
#region

using NormeRex.Data.Pmc;
using NormeRex.PlugIns.Expressions;
using App.Interop;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

#endregion

namespace App.Expressions
{
    internal partial class PositionFunctions2 : ReaderFunctionBase
    {
        private readonly ReferenceResolver ExpressionParser;
        private readonly PositionAverageFunction DataReader;
        private readonly FunctionFactory AddressParser = new FunctionFactory();

        public PositionFunctions2(IFunctionContext functionContext,
            ReferenceResolver expressionParser,
            PositionAverageFunction dataReader) : base(functionContext)
        {
            // Both collaborators are required and come from the caller, while AddressParser is
            // created fresh for each instance.
            ExpressionParser = expressionParser ?? throw new ArgumentNullException(nameof(expressionParser));
            DataReader = dataReader ?? throw new ArgumentNullException(nameof(dataReader));
        }

        public string EvaluateSampleGroup(string argumentsString)
        {
            var arguments = ParseArgumentsForString(argumentsString, "EvalSampleGroup");

            // The single string argument is resolved as sample-group text rather than built from
            // separate arguments.
            var ss = ExpressionParser.ParseSampleGroup(arguments);

            // Passes ToggleState.Disabled where EvaluateGroupValue passes Enabled, and throws if
            // DataReader yields no values.
            return FormatValue(GetValueOfPositions(ss, ToggleState.Disabled));
        }

        public string EvaluateGroupValue(string argumentsString)
        {
            var arguments = ParseSampleArguments(argumentsString, "GroupValue");
            var p = AddressParser.CreateSample(arguments, "GroupValue");

            return FormatValue(GetValueOfPositions(p, ToggleState.Enabled));
        }

        public string EvaluateIsGroupFlagged(string argumentsString)
        {
            var arguments = ParseFlaggedSampleArguments(argumentsString, "IsGroupFlagged");

            var p = AllPositions(arguments, "IsGroupFlagged");

            // Enumerable.All returns true for an empty sequence, so a group with no positions
            // reports as flagged.
            return FormatValue(DataReader.GetPositions(p, ToggleState.Enabled).All(pos => pos.IsFlagged));
        }

        /// <summary>
        /// Chooses how IsGroupFlagged arguments become a sample. A lone non-numeric string is
        /// parsed as sample-group text. An integer string such as "3" is replaced by a
        /// DoubleArgument holding 3, and the list goes to AddressParser.CreateSample. The
        /// replacement is written into the caller's array.
        /// </summary>
        private SampleExpression AllPositions(ArgumentBase[] arguments, [CallerMemberName] string name = "")
        {
            if (arguments.Length != 0)
            {
                var strArg = arguments[0] as StringArgument;

                if (strArg != null)
                {
                    if (!int.TryParse(strArg.Value, out var digit))
                    {
                        if (arguments.Length == 1)
                        {
                            // Reached only when the text is not an integer and nothing follows it.
                            return ExpressionParser.ParseSampleGroup(strArg.Value);
                        }
                    }

                    arguments[0] = new DoubleArgument(0, digit, strArg.Name);
                }
            }

            return AddressParser.CreateSample(arguments, name);
        }

        public string EvaluateIfGroupFlagged(string argumentsString)
        {
            var arguments = ParseValueAndSampleArguments(argumentsString, "IfGroupFlagged");
            // A missing or non-numeric first argument makes 0.0 the default result.
            var value = (arguments[0] as DoubleArgument)?.Value ?? 0.0;

            // The arguments after the default value describe the sample.
            var positions = AddressParser.CreateSample(arguments.Skip(count: 1).ToArray(), "IfGroupFlagged");
            var values = DataReader.GetValues(positions, ToggleState.Disabled).ToArray();

            // Unlike GetValueOfPositions this never throws: values {2, 4} give 3, and no values
            // give the default.
            var v = values.Any() ? values.Average() : value;

            return FormatValue(v);
        }

        public string EvaluateIsPositionFlagged(string argumentsString)
        {
            var arguments = ParsePositionArguments(argumentsString, "IsPositionFlagged");

            var p = AddressParser.CreatePosition(arguments, "IsPositionFlagged");
            var position = DataReader.GetPositionItem(p);

            return FormatValue(position.IsFlaggedOrEmpty());
        }

        public string EvaluateIfPositionFlagged(string argumentsString)
        {
            var arguments = ParseValueAndPositionArguments(argumentsString, "IfPositionFlagged");
            var value = (arguments[0] as DoubleArgument)?.Value ?? 0.0;

            var p = AddressParser.CreatePosition(arguments.Skip(count: 1).ToArray(), "IfPositionFlagged");
            var position = DataReader.GetPosition(p);

            // A flagged or empty position yields the supplied default. Otherwise the first entry's
            // Value is returned and any further entries are ignored.
            var v = position.IsFlaggedOrEmpty() ? value : position.First().Value;

            return FormatValue(v);
        }

        public string EvaluatePositionId(string argumentsString)
        {
            var arguments = ParseArgumentsForString(argumentsString, "EvalPosId");
            // Double quotes are trimmed from both ends, so a quoted and an unquoted reference
            // resolve to the same position.
            var p = ExpressionParser.ParsePosition(arguments.Trim('"'));

            var d = DataReader.Average(p);

            return FormatValue(d);
        }

        public string EvaluatePositionValue(string argumentsString)
        {
            LayoutReader.RequirePositionNumber("EvalPosValue");

            var arguments = ParseArguments(argumentsString, "EvalPosValue");
            var s = string.Format("{0}", DefaultIndexes.UPositionIndex);
            // The expression text is the default index written as a string, paired with that same
            // index and a reference built from the string and numeric arguments.
            var p = new PositionExpression(s, DefaultIndexes.UPositionIndex, AddressParser.CreateReference(arguments, "EvalPosValue"));

            var d = DataReader.Average(p);

            return FormatValue(d);
        }

        private double GetValueOfPositions(SampleExpression positions, ToggleState positionType)
        {
            // Materialised once so that Any and Average do not enumerate DataReader's sequence
            // twice.
            var values = DataReader.GetValues(positions, positionType).ToList();

            if (!values.Any())
            {
                // An empty result is reported as all positions flagged, naming the sample's
                // expression text.
                throw new CalculationException("All positions of " + positions.Expression + " are flagged.");
            }

            return values.Average();
        }

        //
        // Parsers
        //

        private ArgumentBase[] ParseArguments(string argumentsString, [CallerMemberName] string name = "")
        {
            var special = Array.Empty<ParameterType>();
            // Expects a string followed by a number.
            var parameters = new ParameterType[] { ParameterType.String, ParameterType.Numeric };

            var signature = new ComplexFunctionSignature(name, special, parameters);

            return Context.Parser.Parse(argumentsString, signature);
        }

        private string ParseArgumentsForString(string argumentsString, [CallerMemberName] string name = "")
        {
            var special = Array.Empty<ParameterType>();
            var parameters = new[] { ParameterType.String };
            var signature = new ComplexFunctionSignature(name, parameters, special);

            // The first parsed argument is cast directly, so a non-string result raises
            // InvalidCastException.
            return ((StringArgument)Context.Parser.Parse(argumentsString, signature)[0]).Value;
        }
    }
}
