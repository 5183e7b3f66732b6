/*
 * Code-behind for a user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Explorer.Views
{
    public partial class ElectronicSignaturesStateControl : UserControl
    {
        public ElectronicSignaturesStateControl()
        {
            InitializeComponent();
        }
    }
}
