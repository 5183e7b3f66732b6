namespace Auditing
{
    /// <summary>
    /// The kind of a staged user management change.
    /// </summary>
    internal enum UserChangeKind
    {
        NewUser,
        SetSettings,
        SetPassword,
        SetEnabled,
        SetLocked,
        SetLoginInfo,
        SetUserId
    }
}
