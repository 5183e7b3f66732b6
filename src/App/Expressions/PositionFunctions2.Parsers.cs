using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal partial class PositionFunctions2
    {
        // The address arguments end with the optional matrix reference (text) and container number, which
        // FunctionFactory.CreateReference reads.
        private static readonly ParameterType[] ReferenceParameters = { ParameterType.String, ParameterType.Numeric };

        /// <summary>Sample type and group number, then the optional reference.</summary>
        private ArgumentBase[] ParseSampleArguments(string argumentsString, string name)
        {
            return Parse(argumentsString, name, ParameterType.Numeric, ParameterType.Numeric);
        }

        /// <summary>
        /// A group expression (text), or a sample type and group number, then the optional reference; the first
        /// argument stays text so that AllPositions can tell the two forms apart.
        /// </summary>
        private ArgumentBase[] ParseFlaggedSampleArguments(string argumentsString, string name)
        {
            var required = new[] { ParameterType.String };
            var optional = new[] { ParameterType.Numeric, ParameterType.String, ParameterType.Numeric };

            return Context.Parser.Parse(argumentsString, new ComplexFunctionSignature(name, required, optional));
        }

        /// <summary>The fallback value, sample type and group number, then the optional reference.</summary>
        private ArgumentBase[] ParseValueAndSampleArguments(string argumentsString, string name)
        {
            return Parse(argumentsString, name, ParameterType.Numeric, ParameterType.Numeric, ParameterType.Numeric);
        }

        /// <summary>The position number, then the optional reference.</summary>
        private ArgumentBase[] ParsePositionArguments(string argumentsString, string name)
        {
            return Parse(argumentsString, name, ParameterType.Numeric);
        }

        /// <summary>The fallback value and the position number, then the optional reference.</summary>
        private ArgumentBase[] ParseValueAndPositionArguments(string argumentsString, string name)
        {
            return Parse(argumentsString, name, ParameterType.Numeric, ParameterType.Numeric);
        }

        private ArgumentBase[] Parse(string argumentsString, string name, params ParameterType[] required)
        {
            return Context.Parser.Parse(argumentsString, new ComplexFunctionSignature(name, required, ReferenceParameters));
        }
    }
}
