using NormeRex;
using System;

namespace NormeRex.PlugIns.Validation
{
    /// <summary>
    /// Defines an validation rule.
    /// </summary>
    public class ValidationRule
        : ValidationRuleBase
    {
        // Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationRule"/> class.
        /// </summary>
        /// <param name="validationCondition">The validation condition.</param>
        /// <param name="errorMessageCondition">The error message condition.</param>
        public ValidationRule( Func<string> validationCondition, Func<string> errorMessageCondition )
            : this(
                () => string.IsNullOrEmpty( validationCondition() ), 
                () => (RichTextMessage)errorMessageCondition() )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationRule"/> class.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="errorMessageCallback">The error message callback.</param>
        public ValidationRule( Func<bool> condition, Func<RichTextMessage> errorMessageCallback )
        : base( () =>
        {
            // The message callback runs only when the condition fails, so building the message
            // costs nothing on success.
            if ( !condition() )
                return ValidationResult.Failed( errorMessageCallback(), ErrorType.General );

            return ValidationResult.Success();
        } )
        {
        }
    }
}
