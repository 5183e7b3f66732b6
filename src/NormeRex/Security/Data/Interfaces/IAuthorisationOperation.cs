namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface to operation to be passed to IAuthorisation
    /// </summary>
    public interface IAuthorisationOperation
    {
        /// <summary>
        /// Operation id such as "add", matched against the operation argument of
        /// CanUserPerformOperation.
        /// </summary>
        string Id { get; }
       
        string Name { get; }
        
        /// <summary>
        /// Free text describing the operation.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// True when the operation is granted.
        /// </summary>
        bool Value { get; }
    }
}
