/*
 * Exception type for this security library, carrying a message and optionally the underlying
 * exception that caused it.
 */
using System;

namespace SecurityManagementLibrary
{
    public class SecurityManagerException : Exception
    {
        public SecurityManagerException(string message) : base(message)
        {

        }

        public SecurityManagerException(string message, Exception innerException) : base(message, innerException)
        {

        }

    }
}
