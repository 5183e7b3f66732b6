using GalaSoft.MvvmLight;
using NormeRex.Security.SecurityManagement.Transactions;
using NormeRex.Security.UserManagement.Models;

namespace NormeRex.Security.UserManagement.ViewModels
{
    /// <summary>
    /// Has no members of its own; all behaviour comes from ViewModelBase.
    /// </summary>
    public class UserReadonlyViewModel : ViewModelBase
    {
        
    }
}
