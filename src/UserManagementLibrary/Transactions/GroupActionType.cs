/*
 * Names the three kinds of change that can be made to a group.
 */
namespace UserManagementLibrary.Transactions
{
    internal enum GroupActionType
    {
        Create, Update, Remove
    }
}
