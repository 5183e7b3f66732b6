/*
 * Exception for an inconsistent log configuration that keeps the offending file's path alongside
 * the message and optional inner exception.
 */
using System;

namespace NormeRex.Security.Common.Logs {
    public class InconsistentLogConfigurationException : Exception {
        public InconsistentLogConfigurationException(string message, string filePath, Exception innerException = null) : base(message, innerException) {
            FilePath = filePath;
        }
        public string FilePath { get; private set; }
    }
}
