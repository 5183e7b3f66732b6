/*
 * LayoutValidation in RackLayoutExtensions raises this exception when a layout lacks its
 * dimensions, sample types or group sequence arrays, or when those arrays differ in length. It
 * carries a developer message and an InvalidLayoutExceptionConstruction category, which
 * GetCustomMessage turns into text for the user.
 */
using System;

namespace NormeRex.Desktop.RackLayoutEditor.Exceptions
{
    public class InvalidLayoutException : Exception
    {
        /// <summary>
        /// The base constructor is never given the message, so Message returns only the value
        /// stored here.
        /// </summary>
        public override string Message { get; }

        public InvalidLayoutExceptionConstruction ExceptionType { get; }

        public InvalidLayoutException(string message, InvalidLayoutExceptionConstruction exceptionType)
        {
            Message = message;
            ExceptionType = exceptionType;
        }

        /// <summary>
        /// The three null-sequence categories share one text, since each means the layout has no
        /// samples. Any value outside the listed cases, such as an integer cast to the enum, falls
        /// back to Message.
        /// </summary>
        public string GetCustomMessage()
        {
            switch (this.ExceptionType)
            {
                case InvalidLayoutExceptionConstruction.NullDimension:
                    return "Dimensions are not set in the layout. Please add height and width.";
                case InvalidLayoutExceptionConstruction.NullSampleTypes:
                    return "Sample Types are not set in the layout. Please add Sample Types";
                case InvalidLayoutExceptionConstruction.NullGroupSequence:
                    return "There are no samples defined in the layout. Please add samples to the layout.";
                case InvalidLayoutExceptionConstruction.NullGroupSequenceItems:
                    return "There are no samples defined in the layout. Please add samples to the layout.";
                case InvalidLayoutExceptionConstruction.NullGroupSequenceTypeItems:
                    return "There are no samples defined in the layout. Please add samples to the layout.";
                case InvalidLayoutExceptionConstruction.DifferentLengthItemsAndTypeItems:
                    return "Type array and Item array have different number of elements";
                default:
                    return Message;
            }
        }
    }
}
