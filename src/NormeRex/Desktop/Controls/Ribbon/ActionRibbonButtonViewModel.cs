/*
 * Base for ribbon buttons whose click runs an action defined by a subclass.
 */
using GalaSoft.MvvmLight.CommandWpf;

namespace NormeRex.Desktop.Controls.Ribbon
{
    public abstract class ActionRibbonButtonViewModel : RibbonButtonViewModelBase
    {
        /// <summary>
        /// No can-execute predicate is given, so the command stays enabled.
        /// </summary>
        protected ActionRibbonButtonViewModel() =>
            Command = new RelayCommand(CommandExecute);

        public RelayCommand Command { get; }

        protected abstract void CommandExecute();
    }
}
