/*
 * Code-behind for the sample types editor step view; its constructor only loads the XAML layout
 * and adds no behaviour.
 */
namespace NormeRex.Desktop.ProtocolWizard.Views
{
    using System.Windows;
    using System.Windows.Controls;

    
    /// <summary>
    ///     Interaction logic for SampleTypesEditorStepControl.xaml
    /// </summary>
    public partial class SampleTypesEditorStepControl : UserControl
    {
        public SampleTypesEditorStepControl() => this.InitializeComponent();
    }
}
