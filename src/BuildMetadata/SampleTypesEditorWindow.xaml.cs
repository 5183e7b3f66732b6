using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using Syncfusion.Windows.Shared;
using ColorPicker = Syncfusion.Windows.Shared.ColorPicker;

namespace BuildMetadata
{
    internal class DialogFactory : IHasContainer
    {
        private IDependencyContainer _container;

        [Unity.Dependency]
        public IDependencyContainer Container
        {
            get => _container;
            set => _container = value;
        }

        public SampleTypesEditorWindow CreateCenteredDialog(Window owner, SampleTypeSelectionViewModel viewModel)
        {
            // How far the owner falls short of the minimum size, or zero if it is already large
            // enough. For an owner 500 wide, 600 - 500 = 100 extra width.
            var owerSizeIncrementWidth = Math.Max(DialogSizes.MinWidth - owner.ActualWidth, 0);
            var owerSizeIncrementHeight = Math.Max(DialogSizes.MinHeight - owner.ActualHeight, 0);
            
            var window = Container.Resolve<SampleTypesEditorWindow>();
            window.DataContext = viewModel;
            // The dialog is owned by the owner's own owner, not by the window it is positioned
            // over.
            window.Owner = owner.Owner;
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            // Half of the extra size is taken from each side so the dialog stays centred on the
            // owner; with 100 extra width, Left moves 50 left and Width grows by 100.
            window.Top = owner.Top - owerSizeIncrementHeight * 0.5;
            window.Left = owner.Left - owerSizeIncrementWidth * 0.5;
            window.Height = owner.Height + owerSizeIncrementHeight;
            window.Width = owner.Width + owerSizeIncrementWidth;
            return window;
        }
    }

    /// <summary>
    ///This class serves as a size of SampleTypesEditorWindow
    /// </summary>
    internal static class DialogSizes
    {
        /// <summary>
        /// The minimal window width
        /// </summary>
        public static double MinWidth { get; } = 600;


        /// <summary>
        /// The minimal window height
        /// </summary>
        public static double MinHeight { get; } = 480;
    }

    /// <summary>
    /// Dialog window that allows users to edit sample types
    /// </summary>
    internal partial class SampleTypesEditorWindow : MonitoredWindow
    {
        public SampleTypesEditorWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets view model 
        /// </summary>
        private SampleTypeSelectionViewModel ViewModel =>
            (SampleTypeSelectionViewModel) DataContext;

        /// <summary>
        /// Event handler for sample type color picker's loaded event. Sets binding to the sample size color picker twoway.
        /// </summary>
        private void ColorPicker_OnLoaded(object sender, RoutedEventArgs e)
        {
            var colorPicker = (DependencyObject) sender;
            // The binding is created in code when each picker loads; it writes back on every
            // property change and surfaces exceptions and data errors as validation errors.
            var binding = new Binding
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("SampleTypeColor"),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true
            };
            BindingOperations.SetBinding(colorPicker, ColorPicker.BrushProperty, binding);
        }

        /// <summary>
        /// Event handler method for OKButton's Click event handle. Handles OKButton's click event and closes the window after validating input
        /// </summary>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Per-item errors are reported first, showing only the first failing sample type; the
            // collection-wide check runs only once every item is valid.
            var first = ViewModel.SampleTypes.FirstOrDefault(sampleType => sampleType.HasErrors);
            if (first != null)
            {
                MessageBoxManager.Show(first.Error, "Sample Types", MessageBoxButton.OK, MessageBoxImage.Error, this);
                return;
            }

            // DialogResult is set only when the whole collection passes, so the window stays open
            // after an error message.
            if (CheckableSampleTypeViewModel.ValidateSampleTypeCollection(ViewModel.SampleTypes, out string errorMessage))
                DialogResult = true;
            else
                MessageBoxManager.Show(errorMessage, "Sample Types", MessageBoxButton.OK, MessageBoxImage.Error, this);
        }

        /// <summary>
        /// Event handler method for CancelButton's Click event handle. Handles CancelButton's click event and closes the window
        /// </summary>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
