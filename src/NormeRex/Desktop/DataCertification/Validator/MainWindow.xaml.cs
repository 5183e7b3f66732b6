/*
 * Main window shell; App sets its data context to the view model at startup.
 */
using System.Windows;

namespace NormeRex.Desktop.DataCertification.Validator
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
