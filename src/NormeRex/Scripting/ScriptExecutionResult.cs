/*
 * Records how a single script run ended: success with its globals, not run at all, or failed with
 * an exception and a compile-error flag. It is marked serializable so it can be returned across a
 * serialization boundary.
 */
using System;

namespace NormeRex.Scripting
{
    [Serializable]
    public class ScriptExecutionResult
    {
        private ScriptExecutionResult(bool hasCompilationErrors, Exception exception, bool executed, object globals)
        {
            HasCompilationErrors = hasCompilationErrors;
            Exception = exception;
            Executed = executed;
            Globals = globals;
        }

        public static ScriptExecutionResult CreateSuccess(object globals)
        {
            return new ScriptExecutionResult(false, null, true, globals);
        }

        public static ScriptExecutionResult CreateNotExecuted()
        {
            return new ScriptExecutionResult(false, null, false, null);
        }

        /// <summary>
        /// A null exception gives a result whose Success is true, because Success only tests
        /// Exception.
        /// </summary>
        public static ScriptExecutionResult CreateFailed(bool hasCompilationErrors, Exception exception)
        {
            // Passing false for inherit checks only the exception's own runtime type; a type
            // without the attribute is replaced.
            if (exception == null || exception.GetType().IsDefined(typeof (SerializableAttribute), false))
            {
                return new ScriptExecutionResult(hasCompilationErrors, exception, true, null);
            }

            // Only the message survives the wrapping; the stack trace, the inner exception and the
            // original type are dropped.
            return new ScriptExecutionResult(hasCompilationErrors, new ScriptExecutionException(exception.Message), true, null);
        }

        public bool Success => Exception == null;

        public Exception Exception { get; }

        public bool Executed { get; }

        public bool HasCompilationErrors { get; }

        /// <summary>
        /// Non-null only for results made by CreateSuccess.
        /// </summary>
        public object Globals { get; }
    }
}
