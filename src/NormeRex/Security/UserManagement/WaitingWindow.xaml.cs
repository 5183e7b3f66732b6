/*
 * Code-behind for a waiting window that does nothing beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Security.UserManagement
{
    /// <summary>
    /// Interaction logic for WaitingWindow.xaml
    /// </summary>
    public partial class WaitingWindow
    {
        #region Constructors

        public WaitingWindow()
        {
            InitializeComponent();
        }

        #endregion
    }
}
