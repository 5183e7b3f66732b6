/*
 * Code-behind for a modal user-details dialog with a maximize button and no minimize button. Its
 * caller sets the DataContext. OK and Cancel only set DialogResult, which closes the window and
 * tells the ShowDialog caller whether to accept the input.
 */
using NormeRex.Security.Common.UI.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace App.Archiving
{
    /// <summary>
    /// Interaction logic for UserDetailsWindow.xaml
    /// </summary>
    internal partial class UserDetailsWindow
    {
        #region Constructors

        public UserDetailsWindow()
        {
            InitializeComponent();
            ControlBox.SetHasMaximizeButton(this, true);
            ControlBox.SetHasMinimizeButton(this, false);
        }

        #endregion

        void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
