/*
 * A text box that selects all of its text each time it gains keyboard focus or mouse capture,
 * after the base handling runs.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Behaviours
{
    internal class SelectAllTextBox : TextBox
    {
        public SelectAllTextBox()
        { }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            this.SelectAll();
        }

        protected override void OnGotMouseCapture(MouseEventArgs e)
        {
            base.OnGotMouseCapture(e);
            this.SelectAll();
        }
    }
}
