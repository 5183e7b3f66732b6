namespace NormeRex.Desktop.Controls.LogsPanel.Controls
{
    /// <summary>
    /// Interaction logic for LogFrameControl.xaml
    /// </summary>
    public partial class LogFrameControl
    {
        public LogFrameControl()
        {
            // Loads the XAML-defined frame; no other setup happens here.
            InitializeComponent();
        }
    }
}
