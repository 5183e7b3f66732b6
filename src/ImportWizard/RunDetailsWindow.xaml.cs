using NormeRex.Desktop.Controls;

namespace ImportWizard
{
    /// <summary>
    /// Interaction logic for RunDetailsWindow.xaml
    /// </summary>
    internal partial class RunDetailsWindow : MonitoredWindow
    {
        /// <summary>
        /// Window with no code-behind logic beyond loading its XAML.
        /// </summary>
        public RunDetailsWindow()
        {
            InitializeComponent();
        }
    }
}
