/*
 * Adapts a LinkAction into an always-enabled WPF command, so a hyperlink's parameter reaches the
 * action.
 */
using System;
using System.Windows.Input;

namespace NormeRex.Desktop.RichText
{
    internal class LinkCommand : ICommand
    {
        private LinkAction Action { get; }

        public event EventHandler CanExecuteChanged;

        public LinkCommand(LinkAction action)
        {
            this.Action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            // A non-string parameter arrives as null rather than throwing.
            this.Action.Invoke(parameter as string);
        }
    }
}
