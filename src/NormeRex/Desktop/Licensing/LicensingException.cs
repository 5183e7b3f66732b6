/*
 * Defines a licensing exception type that carries only a message, passed straight to the base
 * Exception.
 */
using System;

namespace NormeRex.Desktop.Licensing
{
    public class LicensingException : Exception
    {

        public LicensingException(string message) : base(message)
        {
        }
        
    }
}
