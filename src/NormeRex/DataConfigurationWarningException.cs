/*
 * An exception built from a message alone, with no inner exception or extra data.
 */
using System;

namespace NormeRex
{
    public class DataConfigurationWarningException : Exception
    {
        public DataConfigurationWarningException(string message) : base(message)
        {
        }
    }
}
