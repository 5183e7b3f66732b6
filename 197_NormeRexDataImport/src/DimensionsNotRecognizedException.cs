using System;
using System.Runtime.Serialization;

namespace NormeRex.Data.Import
{
    /// <summary>
    /// Thrown when the plate dimensions of the imported measurements cannot be recognized from the data;
    /// the import then asks for them (a dimensions-required result).
    /// </summary>
    [Serializable()]
    public class DimensionsNotRecognizedException : Exception
    {
        public DimensionsNotRecognizedException(string message) : base(message) { }

        protected DimensionsNotRecognizedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
