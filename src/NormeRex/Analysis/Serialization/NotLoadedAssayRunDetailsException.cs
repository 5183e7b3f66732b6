using System;

namespace NormeRex.Analysis.Serialization
{
    /// <summary>
    /// Thrown when the plug-in input (the *.assay.xml or the *.assayRunDetails.xml) cannot be read
    /// into the model; the reader's failure is the inner exception.
    /// </summary>
    public class NotLoadedAssayRunDetailsException : Exception
    {
        public NotLoadedAssayRunDetailsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
