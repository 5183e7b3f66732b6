using System;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Security.Common.UI
{
    /// <summary>
    /// Interaction logic for FilterControl.xaml
    /// </summary>
    public partial class FilterControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterControl"/> class.
        /// </summary>
        public FilterControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Occurs when apply button on filter control is clicked.
        /// </summary>
        public event Action ApplyAction;

        /// <summary>
        /// Raises ApplyAction only when a handler is attached, so a control with no subscribers
        /// ignores the Apply button.
        /// </summary>
        private void OnApplyAction()
        {
            if (this.ApplyAction != null)
            {
                this.ApplyAction();
            }
        }

        /// <summary>
        /// Shared by every filter input, so any change to a checkbox, date, type or text clears a
        /// stale error.
        /// </summary>
        private void OnUserActionPerformed(object sender, RoutedEventArgs routedEventArgs)
        {
            this.HideError();
        }

        private void OnApplyButtonClick(object sender, RoutedEventArgs e)
        {
            this.OnApplyAction();
        }

        /// <summary>
        /// Shows error message.
        /// </summary>
        /// <param name="error">The message to show.</param>
        public void ShowError(string error)
        {
            this.errorText.Text = error;
            this.errorText.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides current error message.
        /// </summary>
        public void HideError()
        {
            // Hidden rather than Collapsed keeps the error row's space reserved, so the layout
            // does not jump when messages appear.
            this.errorText.Visibility = Visibility.Hidden;
        }
    }
}
