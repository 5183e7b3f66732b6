/*
 * Defines the reasons a rack can be rejected, and an exception that pairs one of them with a
 * message from the caller, in the same shape as the layout exception. Message returns the
 * constructor's text, while GetCustomMessage turns the reason into a fixed sentence for the user,
 * falling back to Message.
 */
using System;

namespace NormeRex.Data.Rack
{
    public enum InvalidRackExceptionConstruction
    {
        NullDynamicSection,
        WrongSampleType,
        VialsCountLessThanZero,
        ZeroGroupNumber,
        GroupsNotContiguous
    }
}
namespace NormeRex.Data.Rack.Exceptions
{


    public class InvalidRackException : Exception
    {
        private readonly string _message;
        private readonly InvalidRackExceptionConstruction _exceptionType;

        /// <summary>
        /// The message is stored here rather than passed to the base constructor, so only the
        /// Message override exposes it.
        /// </summary>
        public InvalidRackException(string message, InvalidRackExceptionConstruction exceptionType)
        {
            _message = message;
            _exceptionType = exceptionType;
        }

        public override string Message { get { return _message; } }
        public InvalidRackExceptionConstruction ExceptionType { get { return _exceptionType; } }

        public string GetCustomMessage()
        {
            switch (ExceptionType)
            {
                case InvalidRackExceptionConstruction.NullDynamicSection:
                    return "There is no dynamic section specified. Please specify a dynamic section.";
                case InvalidRackExceptionConstruction.WrongSampleType:
                    return "One or more samples reference a type that is not defined in the layout.";
                case InvalidRackExceptionConstruction.VialsCountLessThanZero:
                    return "The width is less than 1. Please use a width greater than 0.";
                // Group numbers are expected to start at 1, so a group numbered 0 or below maps to
                // this reason.
                case InvalidRackExceptionConstruction.ZeroGroupNumber:
                    return "A sample group's number is less than 1.  Please ensure all groups numbers start at 1.";
                case InvalidRackExceptionConstruction.GroupsNotContiguous:
                    return "Sample groups numbers are not contiguous.  Please ensure all group numbers are contiguous.";
                // Only an enum value cast from an integer outside the named members lands here.
                default:
                    return Message;
            }


        }
    }
}
