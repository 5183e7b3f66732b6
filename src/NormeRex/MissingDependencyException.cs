using System;

namespace NormeRex
{
    /// <summary>
    /// Thrown by the dependency container when a service cannot be resolved; the inner exception
    /// holds the cause.
    /// </summary>
    public class MissingDependencyException : Exception
    {
        public MissingDependencyException(string message, Exception innerException) : base(message, innerException) { }
    }
}
