// ReSharper disable once CheckNamespace
namespace ImportWizard
{
    using System.ComponentModel;
    using System.Windows;

    using GalaSoft.MvvmLight;

    using NormeRex.Desktop.Controls;
    using NormeRex.Desktop.Dialogs;
    using NormeRex.Desktop.Native;
    using NormeRex.Desktop.ProtocolWizard.ViewModels;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.PlugIns.Interfaces;

    /// <summary>
    ///     Interaction logic for WizardMainWindow.xaml
    /// </summary>
    internal partial class WizardMainWindow : MonitoredWindow, IMainWindow
    {
        //====================================================================================
        private readonly ProtocolWizardViewModel ProtocolWizardViewModel;

        //====================================================================================
        public WizardMainWindow(ProtocolWizardViewModel protocolWizardViewModel)
        {
            // The view model is stored before InitializeComponent, so the ViewModel property is
            // already valid when the DataContext and event hookups below use it.
            this.ProtocolWizardViewModel = protocolWizardViewModel;

            this.InitializeComponent();
            this.Loaded += this.OnLoaded;
            this.Closing += this.OnClosing;
            // From here on, bindings declared in the XAML resolve against the wizard view model.
            this.DataContext = this.ViewModel;
            // Paired with the unsubscribe in OnClosing. This handler is how a finished wizard
            // closes the window.
            this.ViewModel.Closing += this.OnViewModelClosingRequested;

            // The title is copied once, not bound, so later changes to the view model's Title do
            // not appear on the window.
            this.Title = this.ViewModel.Title;
        }

        //========================================================================================
        private ProtocolWizardViewModel ViewModel => this.ProtocolWizardViewModel;

        /// <summary>
        /// The manager is resolved from the container on every access rather than cached.
        /// </summary>
        private IHostStateManager HostStateManager => this.Container.Resolve<IHostStateManager>();

        //========================================================================================
        public Window Self => this;

        //========================================================================================
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Windows.BringDialogToFront(this);
            // Matched by OnClosed in OnClosing, so the host is told when the window opens and when
            // it is closing.
            this.HostStateManager.OnOpened();
        }

        //========================================================================================
        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            this.HostStateManager.OnClosed();

            // While the current step reports requested progress, the close is cancelled and the
            // window stays open.
            if (this.ViewModel.CurrentStep.IsRequestedProgress)
            {
                cancelEventArgs.Cancel = true;
                // Returning early keeps the subscription and skips Cleanup, leaving the view model
                // intact for a later close attempt.
                return;
            }

            this.ViewModel.Closing -= this.OnViewModelClosingRequested;
            this.ViewModel.Cleanup();
        }

        //========================================================================================
        /// <summary>
        ///     The request for the view model(s) to close or not is an abstract concept to them.
        ///     It's only once it's a Window that <see cref="Window.DialogResult"/> is relevant.
        /// </summary>
        //========================================================================================
        private void OnViewModelClosingRequested(WizardViewModel model, WizardClosingEventArgs args)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and returns true
            // to the caller. That raises Closing, so OnClosing still runs.
            this.DialogResult = true;
        }
    }
}
