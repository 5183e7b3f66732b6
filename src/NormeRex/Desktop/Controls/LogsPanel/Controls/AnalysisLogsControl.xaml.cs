using System.Windows.Controls;

namespace NormeRex.Desktop.Controls.LogsPanel.Controls
{
    /// <summary>
    /// Interaction logic for AnalysisLogsControl.xaml
    /// </summary>
    public partial class AnalysisLogsControl
    {
        public AnalysisLogsControl()
        {
            // Loads the XAML-defined layout; the control has no behaviour of its own.
            InitializeComponent();
        }
    }
}
