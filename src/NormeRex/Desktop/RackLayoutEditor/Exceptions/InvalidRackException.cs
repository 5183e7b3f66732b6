/*
 * RackLayoutValidation and StartLayoutValidation in RackLayoutExtensions raise this exception when
 * a layout's samples break the rack rules: an unknown type, a non-positive width, or group numbers
 * that are zero or not contiguous. GetCustomMessage maps its category to user-facing text.
 */
using System;

namespace NormeRex.Desktop.RackLayoutEditor.Exceptions
{
    public class InvalidRackException : Exception
    {

        /// <summary>
        /// Overrides the base property because the base constructor receives no message.
        /// </summary>
        public override string Message { get; }

        public InvalidRackExceptionConstruction ExceptionType { get; }

        public InvalidRackException(string message, InvalidRackExceptionConstruction exceptionType)
        {
            Message = message;
            ExceptionType = exceptionType;
        }

        /// <summary>
        /// The VialsCountLessThanZero text speaks of width because the matching check tests the
        /// stored Width for being above 0. Unlisted values fall back to Message.
        /// </summary>
        public string GetCustomMessage()
        {
            switch (this.ExceptionType)
            {
                case InvalidRackExceptionConstruction.NullDynamicSection:
                    return "There is no dynamic section specified. Please specify a dynamic section.";
                case InvalidRackExceptionConstruction.WrongSampleType:
                    return "One or more samples reference a type that is not defined in the layout.";
                case InvalidRackExceptionConstruction.VialsCountLessThanZero:
                    return "The width is less than 1. Please use a width greater than 0.";
                case InvalidRackExceptionConstruction.ZeroGroupNumber:
                    return "A sample group's number is less than 1.  Please ensure all groups numbers start at 1.";
                case InvalidRackExceptionConstruction.GroupsNotContiguous:
                    return "Sample groups numbers are not contiguous.  Please ensure all group numbers are contiguous.";
                default:
                    return Message;
            }
        }
    }
}
