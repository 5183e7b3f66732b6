/*
 * Code-behind for a WPF user control whose constructor just loads its XAML layout.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.ProtocolWizard.Views
{
    public partial class FailStepControl : UserControl
    {
        public FailStepControl()
        {
            InitializeComponent();
        }
    }
}
