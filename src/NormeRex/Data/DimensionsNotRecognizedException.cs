using System;

namespace NormeRex.Data
{
    /// <summary>
    /// Raised when the layout dimensions of measurements data cannot be recognized; an import
    /// turns it into a result asking for the dimensions.
    /// </summary>
    public class DimensionsNotRecognizedException : Exception
    {
        public DimensionsNotRecognizedException(string message) : base(message)
        {
        }
    }
}
