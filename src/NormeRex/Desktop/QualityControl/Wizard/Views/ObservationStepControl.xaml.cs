/*
 * Code-behind for the wizard's observation step. It keeps the user on the observation or XML tab
 * while the view model's validation of that tab returns false, and passes the XML editor's
 * validation message to the view model. It also ties the window content's enabled state to the
 * view model's action flag. All wiring happens in Loaded, which reads the view model from
 * DataContext.
 */
namespace NormeRex.Desktop.QualityControl.Wizard.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Controls;
    using Tools.Converters;
    using ViewModels;
    using XmlEditor;

    /// <summary>
    /// Interaction logic for ObservationStepControl.
    /// </summary>
    public partial class ObservationStepControl : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObservationStepControl"/> class.
        /// </summary>
        public ObservationStepControl() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not an ObservationStepViewModel; the text-changed handler
        /// returns early in that case.
        /// </summary>
        private ObservationStepViewModel ViewModel {
            get { return this.DataContext as ObservationStepViewModel; }
        }

        private void AddObservationButton_OnClick(object sender, RoutedEventArgs e) {
            ObservationScroll.ScrollToBottom();
        }

        private void NameTextBox_OnLoaded(object sender, RoutedEventArgs e) {
            TextBox textBox = sender as TextBox;
            if (textBox != null) {
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, so each handler is
        /// removed before being added, keeping exactly one subscription.
        /// </summary>
        private void ObservationStepControl_OnLoaded(object sender, RoutedEventArgs e) {
            ViewModel.ValidateXmlSource -= OnValidateXmlSource;
            ViewModel.ValidateXmlSource += OnValidateXmlSource;

            XmlTab.PreviewMouseLeftButtonDown -= XmlTab_OnPreviewMouseLeftButtonDown;
            XmlTab.PreviewMouseLeftButtonDown += XmlTab_OnPreviewMouseLeftButtonDown;
            ObservationTab.PreviewMouseLeftButtonDown -= ObservationTab_OnPreviewMouseLeftButtonDown;
            ObservationTab.PreviewMouseLeftButtonDown += ObservationTab_OnPreviewMouseLeftButtonDown;

            var window = Window.GetWindow(this);
            FrameworkElement frameworkElement = window != null ? window.Content as FrameworkElement : null;

            // IsEnabled is the inverse of IsActionInProgress, so the window content is disabled
            // while an action runs. If the binding cannot resolve, the fallback true leaves it
            // enabled. Nothing is bound when there is no window or its content is not a
            // FrameworkElement.
            Binding actionInProgressBinding = new Binding() {
                Source = ViewModel,
                Path = new PropertyPath("IsActionInProgress"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                FallbackValue = true,
                Converter = new BooleanOppositeConverter()
            };
            if (frameworkElement != null) {
                frameworkElement.SetBinding(FrameworkElement.IsEnabledProperty, actionInProgressBinding);
            }
        }

        /// <summary>
        /// Null means nothing to report, which is also the answer while the editor is not loaded.
        /// </summary>
        private string OnValidateXmlSource() {
            if (XmlEditor.IsLoaded) {
                if (!XmlEditor.IsXmlValid) {
                    return XmlEditor.ValidationMessage;
                }
            }

            return null;
        }

        /// <summary>
        /// Each edit revalidates and applies the XML with true, whereas tab switches pass false.
        /// </summary>
        private void XmlEditorControl_OnTextChanged(object sender, RoutedEventArgs e) {
            var viewModel = ViewModel;
            if (viewModel == null) return;
            viewModel.ValidateAndApplyXmlSource(true);
        }

        /// <summary>
        /// Checks whether we can switch active tab.
        /// </summary>
        private bool ValidateCurrentTab() {
            // canSwitch is negated twice, so the result equals the view model's validation result.
            // For a tab other than these two, it is true and switching is allowed.
            object tab = StepTabControl.Items.CurrentItem;
            bool canSwitch = false;

            if (tab == ObservationTab) {
                canSwitch = !ViewModel.ValidateAndApplyObservations(false);
            } else if (tab == XmlTab) {
                canSwitch = !ViewModel.ValidateAndApplyXmlSource(false);
            }

            return !canSwitch;
        }

        /// <summary>
        /// Preview runs before the TabControl changes selection. Marking the click handled keeps
        /// the current tab when its validation returns false. Clicking the already selected tab
        /// validates nothing.
        /// </summary>
        private void XmlTab_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (StepTabControl.Items.CurrentItem == XmlTab) return;
            e.Handled = !ViewModel.ValidateAndApplyObservations(false);
        }

        private void ObservationTab_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (StepTabControl.Items.CurrentItem == ObservationTab) return;
            e.Handled = !ViewModel.ValidateAndApplyXmlSource(false);
        }

        /// <summary>
        /// Ctrl+Tab, with either Ctrl key, cycles TabControl tabs, so it gets the same check as a
        /// header click.
        /// </summary>
        private void ObservationTabControl_OnPreviewKeyDown(object sender, KeyEventArgs e) {
            if (!e.IsDown) return;
            if (e.Key != Key.Tab) return;
            if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))) return;
            if (!ValidateCurrentTab()) e.Handled = true;
        }
    }
}
