/*
 * Turns a separator-delimited argument string into typed argument objects for a function
 * signature. Each Parse call builds a fresh ParseSession holding the calculator, signature and
 * text. The session splits the text, pairs each piece with the signature's parameter type at its
 * position, and checks count and types over the whole list. Only then are arguments built: String
 * parameters keep their raw text, and every other parameter is evaluated by the calculator into a
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Analysis.Expressions.Arguments;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal class ArgumentsParser : IArgumentsParser
    {
        private readonly ICalculator _calculator;
        public ArgumentsParser(ICalculator calculator)
        {
            if (calculator == null)
                throw new ArgumentNullException(nameof(calculator));
            _calculator = calculator;
        }
        private ICalculator Calculator => _calculator;
        public ArgumentBase[] Parse(string args, FunctionSignatureBase signature)
        {
            return new ParseSession(Calculator, signature, args).BuildArguments();
        }
        private class ParseSession
        {
            private readonly ICalculator _calculator;
            private readonly FunctionSignatureBase _signature;
            private readonly string _args;
            public ParseSession(ICalculator calculator, FunctionSignatureBase signature, string args)
            {
                if (calculator == null)
                    throw new ArgumentNullException(nameof(calculator));
                _calculator = calculator;
                _signature = signature;
                _args = args;
            }
            private ICalculator Calculator => _calculator;
            private FunctionSignatureBase Signature => _signature;
            private string Args => _args;
            public ArgumentBase[] BuildArguments()
            {
                // ToArray runs the lazy split once, so Validate and CreateArguments index the same
                // list and ArgumentHelper.CreateArgument is not called again for the second pass.
                var rawArguments = GetRawArguments().ToArray();
                Validate(rawArguments);
                return CreateArguments(rawArguments).ToArray();
            }
            private IEnumerable<RawArgument> GetRawArguments()
            {
                // The index is the position after empty pieces are dropped, so with separator ";"
                // the text "1;;2" yields indices 0 and 1. A piece past the signature's parameters
                // gets ParameterType.None, which IsValid later rejects.
                return SplitArgs().Select
                (
                    (value, index) => ArgumentHelper.CreateArgument
                    (
                        value, 
                        Signature.HasArg(index) ? Signature.GetParameter(index).Type : ParameterType.None,
                        index
                    )
                );
            }
            /// <summary>
            /// RemoveEmptyEntries makes an empty string produce zero pieces, so the count is 0.
            /// Whitespace-only pieces are not empty and are kept.
            /// </summary>
            private string[] SplitArgs() => Args.Split(new[] { Calculator.ArgumentSeparator }, StringSplitOptions.RemoveEmptyEntries);
            private void Validate(IReadOnlyList<RawArgument> rawArguments)
            {
                ValidateCount((rawArguments).Count);
                ValidateTypes(rawArguments);
            }
            private void ValidateCount(int count)
            {
                // This shorter message applies only to a signature with minimum 1 and no maximum.
                // With minimum 1 and maximum 3, a count of 0 falls through to the general minimum
                // message below.
                if (Signature.MinParameters == 1 && !Signature.MaxParameters.HasValue && count == 0)
                    throw new FunctionSignatureException(Signature.Name, "At least 1 argument is required.");
                if (Signature.MinParameters != null && count < Signature.MinParameters.Value)
                {
                    var minimum = Signature.MinParameters.Value;
                    throw new FunctionSignatureException(Signature.Name, $"A minimum of {minimum}" + " " + Pluralizer.Pluralize("argument", minimum) + " " + Pluralizer.GetBeVerb(minimum) + " expected, " + $"only {count} provided.");
                }
                // Example: with minimum 2 and maximum 3, a count of 4 passes the minimum test and
                // throws here.
                if (Signature.MaxParameters != null && count > Signature.MaxParameters.Value)
                {
                    var maximum = Signature.MaxParameters.Value;
                    throw new FunctionSignatureException(Signature.Name, $"A maximum of {maximum}" +" "+ Pluralizer.Pluralize("argument", maximum) +" "+ Pluralizer.GetBeVerb(maximum) + " expected, " + $"{count} provided.");
                }
            }
            private void ValidateTypes(IReadOnlyList<RawArgument> rawArguments)
            {
                // Only the first failing argument in index order is reported.
                var invalid = rawArguments.FirstOrDefault
                ((argument) => !IsValid(argument));
                if (invalid != null)
                    throw new FunctionInvalidArgumentValueException(Signature.Name, invalid.Index, invalid.Value);
            }
            /// <summary>
            /// An argument is valid when its parameter type is known. A quoted value is rejected
            /// only for Double parameters, so a quoted String argument passes.
            /// </summary>
            private bool IsValid(RawArgument argument) => argument.Type != ParameterType.None && (argument.Type != ParameterType.Double || !argument.IsQuotedString);
            /// <summary>
            /// Because this is a lazy iterator, an exception from Evaluate surfaces during the
            /// ToArray in BuildArguments. Building stops at the first argument that fails.
            /// </summary>
            private IEnumerable<ArgumentBase> CreateArguments(IReadOnlyList<RawArgument> rawArguments)
            {
                for (int index = 0; index < rawArguments.Count; index++)
                {
                    var argument = rawArguments[index];
                    if (argument.Type == ParameterType.String)
                    {
                        yield return new StringArgument(index, argument.Value, argument.Name);
                        continue;
                    }
                    var number = Evaluate(argument);
                    yield return new DoubleArgument(index, number, argument.Name);
                }
            }
            /// <summary>
            /// A failed calculation with no message becomes an invalid-value error carrying the raw
            /// text. A failed calculation with a message passes the calculator's message on with
            /// the argument index.
            /// </summary>
            private double Evaluate(RawArgument argument)
            {
                CheckNumericValue(argument);
                var result = Calculator.CalculateArgument(argument.Value);
                if (result.IsSuccess)
                    return result.Result;
                if (string.IsNullOrEmpty(result.ErrorMessage))
                    throw new FunctionInvalidArgumentValueException(Signature.Name, argument.Index, argument.Value);
                throw new FunctionArgumentException(Signature.Name, argument.Index, result.ErrorMessage);
            }
            /// <summary>
            /// Empty text and the ':' range symbol are rejected before the calculator ever sees the
            /// value.
            /// </summary>
            private void CheckNumericValue(RawArgument argument)
            {
                var value = argument.Value;
                if (string.IsNullOrEmpty(value))
                    throw new FunctionArgumentException(Signature.Name, argument.Index, "An empty string is not a valid numeric argument.");
                if (value.IndexOf(':') > -1)
                    throw new FunctionArgumentException(Signature.Name, argument.Index, "Cell range symbol ':' is not supported.");
            }
        }
    }
}
