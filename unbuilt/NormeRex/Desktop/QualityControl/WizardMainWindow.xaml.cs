/*
 * Modal window that hosts a WizardViewModel. It closes with DialogResult true when the view model
 * raises Closing, and it refuses to close while the current step reports progress.
 */
using System;
using System.ComponentModel;
using System.Windows.Interop;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Shared;


namespace NormeRex.Desktop.QualityControl
{
	public partial class WizardMainWindow : MonitoredWindow
	{
        private readonly IntPtr _Handle;

        public WizardMainWindow(WizardViewModel context)
        {
            // A null view model is rejected here, because the ViewModel property and the Closing
            // hookup below depend on it.
            if (context == null) throw new ArgumentNullException("context");

            InitializeComponent();

            Closing += OnClosing;

            DataContext = context;

            // Setting DialogResult on a window shown with ShowDialog closes it. ViewModel reads
            // DataContext, so this line has to come after the assignment above.
            ViewModel.Closing += viewModel => DialogResult = true;

            // Before the window is shown it has no native handle yet, so this is usually
            // IntPtr.Zero; the Handle property asks again in that case.
            _Handle = new WindowInteropHelper(this).Handle;
        }

	    public IntPtr Handle => _Handle != IntPtr.Zero ? _Handle : new WindowInteropHelper(this).Handle;

	    private WizardViewModel ViewModel => DataContext as WizardViewModel;

        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // The cancel also applies to a close started by setting DialogResult, so the wizard
            // stays open until the step finishes its progress.
            if (ViewModel.CurrentStep.IsRequestedProgress)
                cancelEventArgs.Cancel = true;
        }
	}
}
