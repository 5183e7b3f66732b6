namespace NormeRex.PlugIns.Validation
{
    /// <summary>
    /// Defines a rule that applies a condition before validating. If the condition does not hold, the validator is applied; otherwise the rule is a success and never fails.
    /// </summary>
    public class ConditionalValidationRule
        : ValidationRuleBase
    {
        // Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionalValidationRule"/> class.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="validator">The validator.</param>
        public ConditionalValidationRule( Condition condition, Validator validator )
        : base( () =>
        {
            // The validator runs only when the condition is false. When it holds, the rule
            // succeeds without calling the validator.
            if (!condition())
                return validator();

            // Success is returned when the condition holds, so the validator's result is never
            // seen in that case.
            return ValidationResult.Success();
        } )
        {
        }
    }
}
