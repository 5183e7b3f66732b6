/*
 * Code-behind for the save-to-library wizard step view; its constructor only loads the
 * XAML-defined content through InitializeComponent.
 */
using System.CodeDom.Compiler;
using Syncfusion.Windows.Tools;

namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Interaction logic for WizardSaveToLibraryStepControl.xaml
    /// </summary>
    public partial class WizardSaveToLibraryStepControl
    {
        public WizardSaveToLibraryStepControl()
        {
            InitializeComponent();
        }
    }
}
