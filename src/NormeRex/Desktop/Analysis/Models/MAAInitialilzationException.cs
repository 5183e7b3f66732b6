/*
 * Exception type that passes its message and optional inner exception unchanged to
 * System.Exception.
 */
namespace NormeRex.Desktop.Analysis.Models
{
    public class MAAInitialilzationException : System.Exception
    {
        public MAAInitialilzationException(string message, System.Exception innerException = null) : base(message, innerException)
        {
        }

    }
}
