using NormeRex;
using System;

namespace NormeRex.PlugIns.Validation
{
    /// <summary>
    /// Defines the result of a validation.
    /// </summary>
    public class ValidationResult
    {
        // Fields
        private readonly bool m_IsSuccess;
        /// <summary>
        /// Null only for a successful result, since Failed rejects a null message.
        /// </summary>
        private readonly RichTextMessage m_ErrorMessage;
        private readonly ErrorType m_ErrorType;

        // Constructors
        private ValidationResult( bool isSuccess, RichTextMessage errorMessage, ErrorType errorType = ErrorType.General )
        {
            m_IsSuccess = isSuccess;
            m_ErrorMessage = errorMessage;
            m_ErrorType = errorType;
        }

        // Properties
        /// <summary>
        /// Gets a value indicating whether this instance is success.
        /// </summary>
        public bool IsSuccess => m_IsSuccess;

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public RichTextMessage ErrorMessage => m_ErrorMessage;

        /// <summary>
        /// Gets the type of the error.
        /// </summary>
        public ErrorType ErrorType => m_ErrorType;

        // Static methods
        /// <summary>
        /// Indicates that a validation was a success.
        /// </summary>
        public static ValidationResult Success()
        {
            // A success carries no message and the General error type, not None.
            return new ValidationResult( true, null );
        }

        /// <summary>
        /// Indicates that a validation failed.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="errorType">Type of the error.</param>
        /// <exception cref="System.ArgumentNullException">errorMessage</exception>
        public static ValidationResult Failed( RichTextMessage errorMessage, ErrorType errorType = ErrorType.General )
        {
            // The cast to object makes this a reference check, so any == operator on
            // RichTextMessage is not used.
            if ( (object)errorMessage == null )
                throw new ArgumentNullException(nameof(errorMessage));

            // The error type is stored as given, so a failure can carry Warning or even None.
            return new ValidationResult( false, errorMessage, errorType );
        }
    }
}
