using System;

namespace NormeRex.PlugIns.Validation
{
    /// <summary>
    /// Defines a base class for validation rules
    /// </summary>
    public abstract class ValidationRuleBase
        : IValidationRule
    {
        // Fields
        private readonly Validator m_Validator;

        // Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationRuleBase"/> class.
        /// </summary>
        /// <param name="validator">The validator.</param>
        /// <exception cref="System.ArgumentNullException">validator</exception>
        protected ValidationRuleBase( Validator validator )
        {
            // Rejected here so that Validate never has to check for a missing delegate.
            if ( validator == null )
                throw new ArgumentNullException( nameof(validator) );

            m_Validator = validator;
        }

        // Properties
        /// <summary>
        /// Gets the validator.
        /// </summary>
        protected Validator Validator => m_Validator;

        // Methods
        public ValidationResult Validate()
        {
            // Each call runs the delegate again, and the result is not cached here; exceptions
            // from the delegate pass to the caller.
            return Validator();
        }
    }
}
