/*
 * Code-behind for an Excel/text import settings view; it only loads its XAML-defined content when
 * constructed.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    ///     Interaction logic for ExcelTextImportConfigurationControl.xaml
    /// </summary>
    public partial class ExcelTextImportConfigurationControl : UserControl
    {
        public ExcelTextImportConfigurationControl()
        {
            InitializeComponent();
        }
    }
}
