using System;

namespace NormeRex
{
    public class EndUserMessageException : Exception
    {
        readonly string _title;
        /// <summary>
        /// When no title is given, Title reports "NormeRex"; an explicit null is kept as null.
        /// </summary>
        public EndUserMessageException(string message, string title = "NormeRex", Exception innerException =null) : base(message, innerException)
        {
            _title = title;
        }
        public string Title => _title;
    }
}
