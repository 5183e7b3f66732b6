/*
 * Code-behind for the credentials user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Controls
{
    public partial class CredentialsControl : UserControl
    {
        public CredentialsControl()
        {
            InitializeComponent();
        }
    }
}
