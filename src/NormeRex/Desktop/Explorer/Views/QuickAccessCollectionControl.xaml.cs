/*
 * Loads its layout from XAML and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Explorer.Views
{
    /// <summary>
    /// Interaction logic for QuickAccessCollectionControl.xaml
    /// </summary>
    public partial class QuickAccessCollectionControl : UserControl
    {
        public QuickAccessCollectionControl()
        {
            this.InitializeComponent();
        }
    }
}
