/*
 * A view model with no state or members of its own beyond ViewModelBase.
 */
using GalaSoft.MvvmLight;

namespace NormeRex.Scripting.Ui.ViewModels
{
    public class ManageButtonViewModel : ViewModelBase
    {
        public ManageButtonViewModel()
        {
        }
    }
}
