using System;
using System.Collections.Generic;

namespace NormeRex.PlugIns.Validation
{
    /// <summary>
    /// Defines a binder that validates the rules in the IDataErrorInfo class
    /// </summary>
    public class DataErrorInfoBinder
    {
        // Fields
        private readonly IList<IValidationRule> m_Rules;
        /// <summary>
        /// Stays null until the first Update, and also after an Update over an empty rule list.
        /// </summary>
        private ValidationResult m_ValidationResult;
        private bool m_IsDirty;

        // Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataErrorInfoBinder"/> class.
        /// </summary>
        /// <param name="rules">The rules.</param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public DataErrorInfoBinder( IList<IValidationRule> rules )
        {
            if ( rules == null )
                throw new ArgumentNullException( nameof( rules ) );

            m_Rules = rules;
            // Starts dirty so that the first Update always runs the rules.
            IsDirty = true;
        }

        // Properties
        /// <summary>
        /// Gets the rules.
        /// </summary>
        public IEnumerable<IValidationRule> Rules => m_Rules;

        /// <summary>
        /// Gets the validation result.
        /// </summary>
        public ValidationResult ValidationResult
        {
            get => m_ValidationResult;
            private set => m_ValidationResult = value;
        }

        private bool IsDirty
        {
            get => m_IsDirty;
            set => m_IsDirty = value;
        }

        // Methods
        public void SetIsDirty()
        {
            IsDirty = true;
        }

        /// <summary>
        /// Does nothing unless marked dirty. Otherwise keeps the first failing result and stops, or
        /// keeps the last rule's success.
        /// </summary>
        public void Update()
        {
            if ( !IsDirty )
                return;

            foreach ( var rule in m_Rules )
            {
                try
                {
                    ValidationResult = rule.Validate();

                    if ( !ValidationResult.IsSuccess )
                        break;
                }
                catch ( Exception exception )
                {
                    // A throwing rule becomes a General failure with the exception text, and the
                    // loop stops so that this failure is kept.
                    ValidationResult = ValidationResult.Failed( (RichTextMessage)exception.Message, ErrorType.General );
                    break;
                }
            }

            // Cleared even after a failure, so the result is kept until SetIsDirty is called.
            IsDirty = false;
        }
    }
}
