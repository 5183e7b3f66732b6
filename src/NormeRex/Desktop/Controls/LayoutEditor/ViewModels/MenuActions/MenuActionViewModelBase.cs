/*
 * Base class for menu action view models. Subclasses supply the text, icon, availability and the
 * work to run. The base wraps that work in a RelayCommand for binding and keeps a read-only flag
 * that subclasses consult in ActionAvailable.
 */
using System.Windows.Media;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace NormeRex.Desktop.Controls.LayoutEditor.ViewModels.MenuActions
{
    public abstract class MenuActionViewModelBase : ViewModelBase
    {
        private bool mIsReadOnly;

        protected bool IsReadOnly
        {
            get => mIsReadOnly;
            private set => mIsReadOnly = value;
        }

        public abstract string Label { get; }
        public abstract string ToolTip { get; }
        public abstract ImageSource IconSource { get; }
        public abstract bool ActionAvailable { get; }

        private readonly RelayCommand commandAction;
        public RelayCommand Command => commandAction;

        protected abstract void CommandExecute();

        protected MenuActionViewModelBase()
        {
            // The RelayCommand gets no can-execute test, so enabling the menu item depends on
            // binding ActionAvailable, not on Command.CanExecute.
            commandAction = new RelayCommand(CommandExecute);
        }

        public void SetIsReadOnly(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            RaisePropertyChanged(nameof(ActionAvailable));
        }
    }
}
