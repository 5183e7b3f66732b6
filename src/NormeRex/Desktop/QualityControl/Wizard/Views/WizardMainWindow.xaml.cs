/*
 * Window hosting a WizardViewModel as its DataContext. It refuses to close while the current step
 * reports IsRequestedProgress, and it answers the view model's Closing event by setting
 * DialogResult to true.
 */
namespace NormeRex.Desktop.QualityControl.Wizard.Views {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Interop;
    using Controls;
    using Dialogs;

    /// <summary>
    /// Interaction logic for WizardMainWindow.
    /// </summary>
    public partial class WizardMainWindow : MonitoredWindow {
        private readonly IntPtr _handle;

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardMainWindow"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public WizardMainWindow(WizardViewModel context) {
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            InitializeComponent();
            Closing += OnClosing;
            DataContext = context;
            ViewModel.Closing += OnViewModelClosingRequested;

            // Before the window is shown the native handle is still IntPtr.Zero, so the Handle
            // property asks WindowInteropHelper again in that case.
            _handle = new WindowInteropHelper(this).Handle;
        }

        private WizardViewModel ViewModel { get { return DataContext as WizardViewModel; } }

        private void OnClosing(object sender, CancelEventArgs cancelEventArgs) {
            if (ViewModel.CurrentStep.IsRequestedProgress) {
                cancelEventArgs.Cancel = true;
            }
        }

        /// <summary>
        /// Setting DialogResult closes a dialog window. That raises Closing, so OnClosing can still
        /// cancel it while progress is requested.
        /// </summary>
        private void OnViewModelClosingRequested(WizardViewModel model, WizardClosingEventArgs args) {
            DialogResult = true;
        }
        
        public IntPtr Handle {
            get { return _handle != IntPtr.Zero ? _handle : new WindowInteropHelper(this).Handle; }
        }
    }
}
