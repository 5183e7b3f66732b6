/*
 * Exception carrying only a message, used for rejected chart settings.
 */
using System;

namespace Charts
{
    internal class ConfigurationException : Exception
    {
        public ConfigurationException(string message) : base(message)
        {
        }
    }
}
