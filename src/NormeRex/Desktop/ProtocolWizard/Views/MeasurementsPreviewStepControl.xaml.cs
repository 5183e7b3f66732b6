/*
 * Code-behind for the measurements preview step view; the constructor only loads the layout
 * defined in XAML and adds no other behaviour.
 */
namespace NormeRex.Desktop.ProtocolWizard.Views
{
    using System.Windows;
    using System.Windows.Controls;

    
    /// <summary>
    ///     Interaction logic for MeasurementsPreviewStepControl.xaml
    /// </summary>
    public partial class MeasurementsPreviewStepControl : UserControl
    {
        public MeasurementsPreviewStepControl() => this.InitializeComponent();
    }
}
