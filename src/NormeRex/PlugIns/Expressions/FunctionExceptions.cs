using System;

namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Base exception for all PMC expression handler exceptions.
    /// </summary>
    public abstract class ExpressionExceptionBase : Exception
    {
        protected ExpressionExceptionBase(string message) : base(message) { }
    }

    /// <summary>
    /// Invalid expression exception.
    /// </summary>
    public class ExpressionContextException : ExpressionExceptionBase
    {
        public ExpressionContextException(string message) : base(message) { }
    }

    /// <summary>
    /// Base exception for all exceptions that can happen in a user defined function.
    /// </summary>
    public abstract class FunctionExceptionBase : ExpressionExceptionBase
    {
        /// <summary>
        /// Reuses the fixed sentence as the detail, so the message reads "The call to f has failed.
        /// The call to f has failed."
        /// </summary>
        protected FunctionExceptionBase(string functionName) : this(functionName, $"The call to {functionName} has failed.") { }
        /// <summary>
        /// Every function error message starts with the function name, followed by the specific
        /// detail.
        /// </summary>
        protected FunctionExceptionBase(string functionName, string message) : base($"The call to {functionName} has failed. {message}") { }
    }

    /// <summary>
    /// The function does not support the argument list.
    /// </summary>
    public class FunctionSignatureException : FunctionExceptionBase
    {
        public FunctionSignatureException(string functionName, string message) : base(functionName, message) { }
    }

    /// <summary>
    /// Invalid function argument exception.
    /// </summary>
    public class FunctionArgumentException : FunctionExceptionBase
    {
        /// <summary>
        /// Argument indexes are zero-based, but the message shows them one-based: index 0 prints as
        /// argument "1".
        /// </summary>
        public FunctionArgumentException(string functionName, int argumentIndex, string message) 
            : base(functionName, string.Format("The argument \"{0}\" is invalid. {1}", argumentIndex + 1, message)) { }
    }

    /// <summary>
    /// Invalid function argument exception.
    /// </summary>
    public class FunctionInvalidArgumentValueException : FunctionExceptionBase
    {
        /// <summary>
        /// The offending value is quoted in the message together with the one-based argument
        /// number.
        /// </summary>
        public FunctionInvalidArgumentValueException(string functionName, int argumentIndex, string value) 
            : base(functionName, string.Format("The provided value \"{0}\" for argument \"{1}\" is invalid.", value, argumentIndex + 1)) { }
    }

    /// <summary>
    /// Error during the expression calculation.
    /// </summary>
    public class CalculationException : FunctionExceptionBase
    {
        public CalculationException(string functionName, string message) : base(functionName, message) { }
    }

    /// <summary>
    /// Represents an error that occurs during expression validation.
    /// </summary>
    public class ExpressionValidationException : ExpressionExceptionBase
    {
        /// <summary>
        /// The full expression text is quoted in the message, so very long expressions produce long
        /// messages.
        /// </summary>
        public ExpressionValidationException(string expression, string message)
            : base($"The expression \"{expression}\" is invalid. {message}") { }
    }
}
