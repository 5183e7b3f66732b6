/*
 * Raised when an analysis cannot be initialized; the inner exception is optional.
 */
using System;

namespace NormeRex.Desktop.Analysis.Models
{
	public class AnalysisInitializationException : Exception
    {
	    public AnalysisInitializationException(string message, Exception innerException = null)
		    : base(message, innerException)
	    {
	    }
    }
}
