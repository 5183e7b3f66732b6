namespace Auditing
{
    /// <summary>
    /// The kind of a staged authorisation group change.
    /// </summary>
    internal enum GroupChangeKind
    {
        Create,
        Update,
        Remove
    }
}
