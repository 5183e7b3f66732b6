/*
 * Names six kinds of change that can be made to a user account.
 */
namespace UserManagementLibrary.Transactions
{
    internal enum UserActionType
    {
        Create, Update, SetPassword, SetEnabledState, SetLockedState, SetLoginSummary
    }
}
