/*
 * Defines the reasons a rack layout can be rejected, and an exception that pairs one of those
 * reasons with a message from the caller. Message returns the caller's text unchanged.
 * GetCustomMessage maps the reason to a fixed sentence for the user and falls back to Message.
 */
using System;

namespace NormeRex.Data.Rack
{
    /// <summary>
    /// Each member names the part of a layout found missing or inconsistent, and GetCustomMessage
    /// has one case for each member.
    /// </summary>
    public enum InvalidLayoutExceptionConstruction
    {
        NullDimension,
        NullSampleTypes,
        NullGroupSequence,
        NullGroupSequenceItems,
        NullGroupSequenceTypeItems,
        DifferentLengthItemsAndTypeItems
    }
}
namespace NormeRex.Data.Rack.Exceptions
{


    public class InvalidLayoutException : Exception
    {
        private readonly string _message;
        private readonly InvalidLayoutExceptionConstruction _exceptionType;

        /// <summary>
        /// The base Exception constructor gets no message, so the text is kept here and surfaced
        /// only through the Message override.
        /// </summary>
        public InvalidLayoutException(string message, InvalidLayoutExceptionConstruction exceptionType)
        {
            _message = message;
            _exceptionType = exceptionType;
        }

        public override string Message { get { return _message; } }
        public InvalidLayoutExceptionConstruction ExceptionType { get { return _exceptionType; } }

        public string GetCustomMessage()
        {
            switch (ExceptionType)
            {
                case InvalidLayoutExceptionConstruction.NullDimension:
                    return "Dimensions are not set in the layout. Please add height and width.";
                case InvalidLayoutExceptionConstruction.NullSampleTypes:
                    return "Sample Types are not set in the layout. Please add Sample Types";
                // All three group-sequence reasons share one sentence, so the user sees the same
                // text whichever of them was raised.
                case InvalidLayoutExceptionConstruction.NullGroupSequence:
                    return "There are no samples defined in the layout. Please add samples to the layout.";
                case InvalidLayoutExceptionConstruction.NullGroupSequenceItems:
                    return "There are no samples defined in the layout. Please add samples to the layout.";
                case InvalidLayoutExceptionConstruction.NullGroupSequenceTypeItems:
                    return "There are no samples defined in the layout. Please add samples to the layout.";
                case InvalidLayoutExceptionConstruction.DifferentLengthItemsAndTypeItems:
                    return "Type array and Item array have different number of elements";
                // Reached only by an integer cast outside the named members, for example
                // (InvalidLayoutExceptionConstruction)99, which returns the caller's message.
                default:
                    return Message;
            }


        }
    }
}
