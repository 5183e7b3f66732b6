/*
 * Code-behind for the layout selection step view; its constructor only loads the XAML layout and
 * adds no behaviour.
 */
namespace NormeRex.Desktop.ProtocolWizard.Views
{
    using System.Windows;
    using System.Windows.Controls;

    
    /// <summary>
    ///     Interaction logic for LayoutSelectionStepControl.xaml
    /// </summary>
    public partial class LayoutSelectionStepControl : UserControl
    {
        public LayoutSelectionStepControl() => this.InitializeComponent();
    }
}
