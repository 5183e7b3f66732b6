/*
 * Lets the sample type selection step open an advanced sample type editor in its own dialog. The
 * click handler takes the step's view model from the data context, logs an audit trail entry,
 * builds an editor from the current sample types and shows it while the hosting window is hidden.
 * Afterward the host is moved to center on the dialog's last position and shown again modally.
 */
using System.Windows;
using BuildMetadata;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Security;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    ///     Interaction logic for SampleTypeSelectionControl.xaml
    /// </summary>
    public partial class SampleTypeSelectionControl : DiUserControl
    {
        public SampleTypeSelectionControl()
        {
            InitializeComponent();
        }

        private ISecurityManagerClient Security
        {
            get { return Container.Resolve<ISecurityManagerClient>(); }
        }

        private DialogFactory WindowBuilder
        {
            get { return Container.Resolve<DialogFactory>(); }
        }

        private void AdvancedViewButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = DataContext as ISampleTypeSelection;
            if (viewModel == null)
            {
                return;
            }

            // The entry is written before the parent window check, so it is logged even if no
            // dialog opens.
            Security.AddAuditTrailEntryOperation(Operations.ManageSampleTypes);

            var viewModelForAdvanceView = new SampleTypeSelectionViewModel(Container, viewModel.SampleTypes);
            var parent = Window.GetWindow(this);
            if (parent == null)
            {
                return;
            }

            var mainWindow = WindowBuilder.CreateCenteredDialog(parent, viewModelForAdvanceView);
            parent.Hide();
            var dialogResult = mainWindow.ShowDialog();
            // Only a true result copies the edited sample types back; false or null discards them.
            if (dialogResult.HasValue)
            {
                if (dialogResult.Value)
                {
                    viewModel.UpdateSampleTypes(viewModelForAdvanceView.SampleTypes);
                }
            }

            parent.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            // Example: a parent 800 wide and a dialog 600 wide give deltaWidth 200, so parent.Left
            // becomes the dialog's Left minus 100.
            var deltaWidth = parent.ActualWidth - mainWindow.ActualWidth;
            var deltaHeight = parent.ActualHeight - mainWindow.ActualHeight;
            parent.Top = mainWindow.Top - deltaHeight * 0.5;
            parent.Left = mainWindow.Left - deltaWidth * 0.5;
            parent.ShowDialog();
        }
    }
}
