/*
 * Exception type carrying only a message and, optionally, the exception that caused it; it adds no
 * fields of its own.
 */
using System;

namespace NormeRex.MatrixTransform.Analysis
{
    public class CommonConfigurationException : Exception
    {
        public CommonConfigurationException ( string message )
            :
            base ( message )
        {
        }

        public CommonConfigurationException ( string message, Exception innerException )
            :
            base ( message, innerException )
        {
        }
    }
}
