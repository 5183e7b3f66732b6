namespace NormeRex.PlugIns.Validation
{
    /// <summary>
    /// Used by ConditionalValidationRule; returning true skips the guarded validator.
    /// </summary>
    public delegate bool Condition( );


    public enum ErrorType
    {
        None,
        General,
        Warning,
        Operational,
        Product,
        // A missing content item (TransformContentColumnModel of the sample table columns editor)
        Content,
        VisibleInErrorProviderOnly
    }


    public interface IValidationRule
    {
        ValidationResult Validate();
    }


    /// <summary>
    /// Wrapped by ValidationRuleBase and run again on each Validate call.
    /// </summary>
    public delegate ValidationResult Validator();
}
