/*
 * WPF code-behind for a user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Interaction logic for DataAcquisitionControl.xaml
    /// </summary>
    public partial class DataAcquisitionControl : UserControl
    {
        public DataAcquisitionControl()
        {
            // Builds the XAML content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
