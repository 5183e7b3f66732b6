using System;
using System.Linq;
using Syncfusion.Calculate;

namespace App.Expressions
{
    internal class ExpressionErrorClassifier
    {
        // If one of these error strings appears in a function call, we know it is that error.
        // If none of these error strings appears in a function call, we may have another type of error.

        #region Private Members
        private readonly String[] ErrorStrings;
        private const String Object_reference_not_set = @"Object reference not set to an instance of an object.";
        #endregion
        #region Constructors
        public ExpressionErrorClassifier(CalcEngine engine)
        {
            if (engine == null)
            {
                throw new ArgumentNullException(nameof(engine));
            }

            // The engine's error texts are copied once here. ErrorIndex positions index into this
            // array, so they must match the engine's ordering.
            ErrorStrings = engine.ErrorStrings.OfType<String>().ToArray();
        }
        #endregion
        #region Public & Private Methods
        public Boolean TryGetDivideByZeroError(String text, out String es)
        {
            es = null;
            // This is an exact match, unlike the Contains checks in TryGetError. Text that only
            // embeds the divide-by-zero string is not reported here.
            if (text == ErrorStrings[ErrorIndex.DivideByZero])
            {
                es = @"Attempted to divide by zero.";
                return true;
            }
            return false;
        }
        public Boolean TryGetError(String text, out String es)
        {
            es = null;
            // Null or empty text is never an error and leaves es null.
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }

            // The order of testing here is important.
            if (TryGetDivideByZeroError(text, out es))
            {
                return true;
            }

            // Contains is used, so any text embedding the engine's token error counts, even with
            // surrounding detail.
            if (text.Contains(ErrorStrings[ErrorIndex.UnrecognizedToken]))
            {
                es = @"The expression contains an unrecognized operand.";
                return true;
            }

            // "Syntax error" occurs in some cases where the subject function
            // *is* being recognized. This will occur when there is a real syntax
            // error in the expression, or when the expression contains an
            // unknown *variable*.
            if (text.Contains(ErrorStrings[ErrorIndex.SyntaxError]))
            {
                es = @"The expression contains a syntax error or an unknown variable.";
                return true;
            }

            // This is the exact .NET null-reference message. It is reported the same as an
            // unrecognized operand and must match the whole text.
            if (text == Object_reference_not_set)
            {
                es = @"The expression contains an unrecognized operand.";
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// These are fixed positions in engine.ErrorStrings, not codes the engine returns.
        /// </summary>
        private static class ErrorIndex
        {
            public const Int32 SyntaxError       = 1;
            public const Int32 DivideByZero      = 3;
            public const Int32 UnrecognizedToken = 5;
        }
    }
}
