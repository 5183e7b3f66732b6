using System;
using App.Auditing;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;

namespace NormeRex.Desktop.Signatures
{
    /// <summary>
    /// A factory for signature dialogs.
    /// </summary>
    public class SignatureDialogFactory
    {
        /// <summary>
        /// A dependency container.
        /// </summary>
        private readonly IDependencyContainer _container;
        
        /// <summary>
        /// Initializes a new instance of <see cref="SignatureDialogFactory"/>.
        /// </summary>
        /// <param name="container">A dependency container.</param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="container"/> is <c>null</c>.
        /// </exception>
        public SignatureDialogFactory(IDependencyContainer container)
        {
            // Fails at construction rather than on the first dialog request.
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        private IDependencyContainer Container => _container;

        /// <summary>
        /// Creates a new SignDialogWindow instance.
        /// </summary>
        /// <returns>A SignDialogWindow instance.</returns>
        internal SignDialogWindow CreateSignDialog()
        {
            return CreateDialog<SignDialogWindow>();
        }

        /// <summary>
        /// Creates a new ViewSignaturesWindow instance.
        /// </summary>
        /// <returns>A ViewSignaturesWindow instance.</returns>
        internal ViewSignaturesWindow CreateSecondaryDialog()
        {
            return CreateDialog<ViewSignaturesWindow>();
        }

        /// <summary>
        /// Creates the requested dialog.
        /// </summary>
        /// <typeparam name="TDialog">The type of the dialog to create.</typeparam>
        /// <returns>A Dialog instance.</returns>
        private TDialog CreateDialog<TDialog>()
            where TDialog : System.Windows.Window
        {
            // The container builds the window, so the dialog gets its dependencies injected rather
            // than being created with new.
            var dialog = Container.Resolve<TDialog>();
            // A registered IMainWindow takes priority as owner; otherwise the WPF application's
            // main window is used, which keeps the dialog centred on and modal to the host.
            dialog.Owner = Container.IsRegistered<IMainWindow>() ? Container.Resolve<IMainWindow>().Self
                                                                 : System.Windows.Application.Current.MainWindow;
            return dialog;
        }
    }
}
