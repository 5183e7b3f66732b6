/*
 * Declares an empty view model deriving from MvvmLight's ViewModelBase, with no members.
 */
using GalaSoft.MvvmLight;
using NormeRex.Security.SecurityManagement.Transactions;

namespace NormeRex.Security.UserManagement.ViewModels
{
    public class UserReadonlyViewModel : ViewModelBase
    {
        
    }
}
