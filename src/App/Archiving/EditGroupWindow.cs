/*
 * Runs a group edit dialog: OK asks the view model held in DataContext to validate, then either
 * shows the returned message or sets DialogResult to true, and Cancel sets it to false.
 */
using global::System.Windows;
using NormeRex.Security.Common.UI.Helpers;

namespace App.Archiving
{
    ///<summary>
    ///EditGroupWindow
    ///</summary>
    partial class EditGroupWindow:NormeRex.Desktop.Controls.MonitoredWindow
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public EditGroupWindow()
        {
            this.InitializeComponent();
            ControlBox.SetHasMaximizeButton(this, true);
            ControlBox.SetHasMinimizeButton(this, false);
        }
            /// <summary>
        /// Gets the ViewModel property.
        /// </summary>
        AuthorisationGroupViewModel ViewModel
        {
            get
            {
                // The cast requires DataContext to be an AuthorisationGroupViewModel before OK is
                // clicked; any other type throws here.
                return (AuthorisationGroupViewModel)(
                    this.DataContext);
            }
        }
        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        void OKButton_Click(object sender, RoutedEventArgs e)
        {
            string message=
                ViewModel.Validate();
            // A null or empty message counts as valid; otherwise DialogResult stays unset so the
            // user can correct the input.
            if (!string.IsNullOrEmpty(message))                     
            {
                MessageBoxResult result=MessageBox.Show(
                    message,"Security Management",
                    System.Windows.MessageBoxButton.OK,System.Windows.MessageBoxImage.Hand);
            }
            else
            {
                this.DialogResult=true;
            }
        }
    }
}
