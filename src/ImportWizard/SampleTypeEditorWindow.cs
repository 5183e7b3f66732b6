/*
 * Dialog for editing sample types held by a SampleTypeSelectionViewModel reached through
 * DataContext. Apply checks each item, then the collection as a whole. The first problem found is
 * shown in a message box and the window stays open. Only when both checks pass are the types saved
 * and the dialog closed with a true result. Close shuts it without saving.
 */
namespace ImportWizard
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using NormeRex.Desktop.Controls;
    using NormeRex.Desktop.Wizard.Steps;

    internal partial class SampleTypeEditorWindow : NormeRex.Desktop.Controls.MonitoredWindow
    {
        public SampleTypeEditorWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Uses an "as" cast, so this yields null whenever DataContext holds any other type.
        /// </summary>
        private SampleTypeSelectionViewModel ViewModel
        {
            get
            {
                return this.DataContext as SampleTypeSelectionViewModel;
            }
        }

        private void CloseButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so callers treat
            // this like a cancel.
            this.Close();
        }

        private void ApplyButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Validate
            CheckableSampleTypeViewModel invalidSampleType = ViewModel.SampleTypes.FirstOrDefault(sampleType => sampleType.HasErrors);
            // Errors on a single item are reported before the collection-wide rules, and only the
            // first such item's message is shown.
            if (invalidSampleType != null)
            {
                System.Windows.MessageBoxResult errorResult = 
                    this.MessageBoxManager.Show(invalidSampleType.Error, "Sample Types", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, this, ActionArrayHolder.Value);
                return;
            }

            string validationMessage;
            // Returns false and fills validationMessage when the set of sample types breaks a rule
            // that spans several items.
            if (!CheckableSampleTypeViewModel.ValidateSampleTypeCollection(ViewModel.SampleTypes, out validationMessage))
            {
                System.Windows.MessageBoxResult collectionResult = 
                    this.MessageBoxManager.Show(validationMessage, "Sample Types", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, this, ActionArrayHolder.Value);
                return;
            }

            // Saving comes before setting DialogResult, because setting it to true closes the
            // dialog.
            ViewModel.SaveSampleTypes();
            base.DialogResult = true;
        }
    }
}
