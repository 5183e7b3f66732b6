using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    /// Interaction logic for DataTypeSelectionStepControl.xaml
    /// </summary>
    public partial class DataTypeSelectionStepControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeSelectionStepControl"/> class.
        /// </summary>
        public DataTypeSelectionStepControl()
        {
            // Does nothing beyond loading its XAML, which defines no content of its own here.
            InitializeComponent();
        }
    }
}
