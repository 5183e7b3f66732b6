/*
 * Code-behind for a WPF user control whose constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NormeRex.MatrixTransform.EditorControl.Views
{
    /// <summary>
    /// Interaction logic for TableTreeSection.xaml
    /// </summary>
    public partial class TableTreeSection : UserControl
    {
        public TableTreeSection()
        {
            // Without this call the control's XAML content never loads.
            this.InitializeComponent();
        }
    }

}
