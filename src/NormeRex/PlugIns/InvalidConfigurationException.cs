/*
 * Exception for invalid configuration that can carry a help topic id.
 */
using System;

namespace NormeRex.PlugIns
{
    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException(string message)
            : this(message, null)
        {
        }

        public InvalidConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Neither constructor sets this; callers assign it after construction.
        /// </summary>
        public string HelpTopicId { get; set; }
    }
}
