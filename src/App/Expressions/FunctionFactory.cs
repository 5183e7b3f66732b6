/*
 * Builds matrix reference, position and sample expressions from a function's argument array.
 * Numbers come from DoubleArgument values truncated to int, and a reference comes from a
 * StringArgument read as an integer or a letter index. CreatePosition and CreateSample use their
 * own leading numbers, then pass the remaining arguments to CreateReference. The caller's member
 * name flows through CallerMemberName into any error.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using NormeRex.Data;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal class FunctionFactory
    {
        public FunctionFactory()
        {
        }

        /// <summary>
        /// Slot 0 holds the reference text and slot 1 the integer. Missing slots fall back through
        /// ElementAtOrDefault to 0 and to an unflagged descriptor at 0.
        /// </summary>
        public MatrixReference CreateReference(
            ArgumentBase[] args,
            [CallerMemberName] string argMemberName = "")
        {
            return new MatrixReference(
                GetIntValue(args.ElementAtOrDefault(1)),
                ParseReferenceArgument(args.ElementAtOrDefault(0), argMemberName));
        }

        public PositionExpression CreatePosition(
            ArgumentBase[] args,
            [CallerMemberName] string argMemberName = "")
        {
            // The remaining slots shift down for CreateReference, so the arguments [5, "B", 2]
            // give position 5, reference "B" and integer 2.
            var fromMin = GetAbsoluteTargetPositionFromArgument(args.ElementAtOrDefault(0), 0);
            var range = CreateReference(args.Skip(1).ToArray(), argMemberName);

            return new PositionExpression(
                $"position: {fromMin}",
                fromMin,
                range);
        }

        public SampleExpression CreateSample(
            ArgumentBase[] args,
            [CallerMemberName] string argMemberName = "")
        {
            var fromMin = GetAbsoluteTargetPositionFromArgument(args.ElementAtOrDefault(0));
            var fromRg = GetAbsoluteTargetPositionFromArgument(args.ElementAtOrDefault(1));
            var range = CreateReference(args.Skip(2).ToArray(), argMemberName);
            // Bounds 3 and 4 give the type name "3.4".
            var typeName = $"{fromMin}.{fromRg}";
            return new SampleExpression(
                typeName,
                new NormeRex.Data.Layout.LayoutDetails.SampleInfo(fromMin, fromRg, null),
                range);
        }

        public FieldDescriptor ParseReferenceArgument(
            ArgumentBase arg,
            [CallerMemberName] string argMemberName = "")
        {
            var strArg = arg as StringArgument;

            // Any non-string argument, null included, yields 0 unflagged instead of an error. Only
            // text that can't be read throws.
            if (strArg == null)
                return new FieldDescriptor(0, false);

            var position = ParseReferenceFromString(strArg.Value);

            if (position == null)
                throw UnableToRecognizeValueException(
                    strArg, 
                    argMemberName,
                    "matrix reference");

            return position;
        }

        public int GetIntValue(ArgumentBase arg)
        {
            return GetAbsoluteTargetPositionFromArgument(arg, 0);
        }

        FieldDescriptor ParseReferenceFromString(string str)
        {
            // Digits are tried before letters, so "12" becomes an unflagged 12 and letter text
            // becomes a flagged index.
            if (int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out var val))
                return new FieldDescriptor(val, false);
            else if (PositionHelpers.TryParseIndexFromLetters(str, out val))
                return new FieldDescriptor(val, true);
            else
                return null;
        }

        int GetAbsoluteTargetPositionFromArgument(ArgumentBase arg, int defaultValue = 0)
        {
            var intArg = arg as DoubleArgument;
            // The cast truncates toward zero, so 2.9 gives 2 and -1.5 gives -1.
            return intArg == null 
                ? defaultValue 
                : (int)intArg.Value;
        }

        Exception UnableToRecognizeValueException(
            StringArgument invalidStrArg,
            string argName,
            string conversionDestinationName)
        {
            var invalidArg = argName;
            var indexWithinExpression = invalidStrArg.Index;
            return new FunctionArgumentException(
                invalidArg,
                indexWithinExpression,
                "Unable to recognize \"" + invalidStrArg.Value + "\" as a " + conversionDestinationName + ".");
        }
    }
}
