using GalaSoft.MvvmLight;

namespace NormeRex.Scripting.Ui.ViewModels
{
    /// <summary>
    /// A ViewModel containing nothing and represents a separator.
    /// </summary>
    public class SeparatorViewModel : ViewModelBase
    {

    }
}
