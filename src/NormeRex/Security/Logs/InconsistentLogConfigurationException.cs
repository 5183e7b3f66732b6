/*
 * An exception that carries the path of the log file whose content disagrees with what was
 * expected.
 */
using System;

namespace NormeRex.Security.Logs
{
    public class InconsistentLogConfigurationException : Exception
    {
        private readonly string _filePath;

        public InconsistentLogConfigurationException(string message, string filePath, Exception innerException = null) : base(message, innerException)
        {
            _filePath = filePath;
        }

        public string FilePath => _filePath;
    }
}
