/*
 * Exception for a log master or log file that is missing, corrupted or cannot be saved, carrying
 * the path of the file concerned.
 */
using System;

namespace Common.Logs
{
    public class InconsistentLogConfigurationException : Exception
    {
        public string FilePath { get; private set; }

        public InconsistentLogConfigurationException(string message, string filePath, Exception innerException = null)
            : base(message, innerException)
        {
            FilePath = filePath;
        }
    }
}
