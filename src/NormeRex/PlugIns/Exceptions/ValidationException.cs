using System;

namespace NormeRex.PlugIns.Exceptions
{
    /// <summary>
    /// Raised when an input does not pass validation.
    /// </summary>
    [Serializable]
    public class ValidationException : Exception
    {
        /// <summary>
        /// The message given when no more specific reason can be told.
        /// </summary>
        public const string GeneralMessage = "The validation failed.";

        public ValidationException() : base(GeneralMessage)
        {
        }
    }
}
