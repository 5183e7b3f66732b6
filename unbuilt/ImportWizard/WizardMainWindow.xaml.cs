/*
 * Hosts a WizardViewModel in a monitored window and reports the window's opening and closing to
 * the host state manager. The view model's Closing event ends the dialog with a true result, while
 * any close is refused as long as the current step is flagged IsRequestedProgress.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Window = System.Windows.Window;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.QualityControl.Wizard;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;

namespace ImportWizard
{
    /// <summary>
    /// Interaction logic for WizardMainWindow.xaml
    /// </summary>
    internal partial class WizardMainWindow : MonitoredWindow, System.Windows.Forms.IWin32Window, IMainWindow
    {
        #region Private Fields

        private readonly IntPtr _hwnd;

        #endregion
        #region Constructors and Destructors

        public WizardMainWindow(WizardViewModel context)
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Closing += OnClosing;

            // A null context throws before the view model's Closing event is subscribed on the
            // next line, which reads DataContext back through ViewModel.
            DataContext = context ?? throw new ArgumentNullException("context");

            ViewModel.Closing += OnViewModelClosingRequested;

            _hwnd = new WindowInteropHelper(this).Handle;
        }

        #endregion
        #region Private Properties

        private WizardViewModel ViewModel
        {
            get { return (WizardViewModel)DataContext; }
        }
        private IHostStateManager HostStateManager
        {
            // Resolved from the container on every access rather than cached.
            get { return Container.Resolve<IHostStateManager>(); }
        }

        #endregion
        #region IWin32Window Implementation

        public Window Self
        {
            get { return this; }
        }

        #endregion
        #region Event Handling

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            HostStateManager.OnOpened();

        }
        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            HostStateManager.OnClosed();

            // Cancelling here keeps the window open while the current step is in requested
            // progress.
            if (ViewModel.CurrentStep.IsRequestedProgress)
                cancelEventArgs.Cancel = true;
        }
        private void OnViewModelClosingRequested(WizardViewModel model, WizardClosingEventArgs args)
        {
            // Setting DialogResult closes a window opened with ShowDialog, which in turn raises
            // OnClosing.
            DialogResult = true;
        }

        #endregion    

        #region IMainWindow Implementation

        public IntPtr Handle
        {
            // Queried afresh on each call through a new WindowInteropHelper instead of reading the
            // field captured in the constructor.
            get { return new WindowInteropHelper(this).Handle; }
        }

        #endregion
    }
}
