using System;

namespace NormeRex.Desktop.Nivo.Automation
{
    /// <summary>
    /// An exception encapsulating some problem in the execution of an instruction set.
    /// Such an exception results from a problem in the protocol that was executed.
    /// </summary>
    public class NivoExecutionException : Exception
    {
        /// <summary>
        /// Thrown for faults in the executed protocol rather than in the hub itself.
        /// </summary>
        public NivoExecutionException(string message) : base(message) { }

        /// <summary>
        /// Keep the inner exception so the original error and its stack trace survive when
        /// rethrowing as an execution failure.
        /// </summary>
        public NivoExecutionException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// An exception encapsulating some problem with the configuration of the Nivo
    /// Automation Hub. Such an exception results from a problem with the local
    /// configuration file that must contain direction on where to save output files.
    /// </summary>
    public class NivoConfigurationException : Exception
    {
        public NivoConfigurationException(string message) : base(message) { }

        /// <summary>
        /// Use this overload when reading or parsing the configuration file throws, so the
        /// underlying cause stays attached.
        /// </summary>
        public NivoConfigurationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
