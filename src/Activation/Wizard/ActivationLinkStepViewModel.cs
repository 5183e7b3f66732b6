/*
 * Shows the user a link to open on another machine to finish activation or deactivation, a QR code
 * of the same link, and a command that saves the link into an HTML page. The constructor fixes the
 * link and the mode, fills the description texts and, in deactivation mode, writes that HTML page
 * into the user's Personal folder at once. The QR image is built only when RefreshQRCode is
 * called, and the work is marshalled onto the UI thread. The Next command moves to manual
 * activation or to deactivation confirmation depending on the mode, and closing the wizard is
 * refused while deactivating.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

using Gma.QrCodeNet.Encoding.Windows.WPF;

using JetBrains.Annotations;

using Microsoft.Win32;

using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.ViewModels;
using NormeRex.PlugIns.Logging;

using System;
using System.Collections.Generic;
using System.IO;

namespace Activation.Wizard
{
    internal class ActivationLinkStepViewModel : WizardStepViewModelBase
    {
        /// <summary>
        /// Composite format for the saved page: {0} is the link, {1} the application name and {2}
        /// the word "activation" or "deactivation", so ("u", "App", "deactivation") yields an
        /// anchor to u reading "…complete deactivation of App.".
        /// </summary>
        private const string RefLinkResourceName = "<a href=\"{0}\">Please click this link to complete {2} of {1}.</a>";

        /// <summary>
        /// Static, so it is shared by every instance of this step and keyed by the full URI string.
        /// </summary>
        private static readonly Dictionary<string, QrCodeImgControl> UriToQrCodeImageCache = new Dictionary<string, QrCodeImgControl>();

        private string _activationUri;
        private QrCodeImgControl _uri2QrCodeControl;
        private bool _isActivation;
        private RelayCommand _navigateConfirmationCommand;
        private RelayCommand _saveLinkToFileCommand;

        public ActivationLinkStepViewModel(
            [NotNull] IClientLicensing licensing,
            [NotNull] ILog log,
            string uri,
            bool isActivation)
            : base(licensing, log)
        {
            // A null uri throws here; the URI is later used as a dictionary key, and TryGetValue
            // throws on a null key.
            this.ActivationUri = uri ?? throw new ArgumentNullException(nameof(uri));
            this.IsActivation = isActivation;

            NavigateConfirmationCommand = new RelayCommand(OnOpenConfirmationUrl);
            SaveLinkToFileCommand = new RelayCommand(OnSaveToFile);

            // Must run after IsActivation is assigned, because the texts it picks depend on that
            // flag.
            UpdateQrDescription();
            // In deactivation mode the link is saved to disk as soon as the step is created,
            // before the user does anything.
            if (!isActivation)
                SaveDeactivationFile();
        }

        #region QR code image

        [CanBeNull]
        public string ActivationUri
        {
            get => _activationUri;
            private set
            {
                if (Equals(_activationUri, value))
                    return;

                _activationUri = value;
                RaisePropertyChanged(nameof(ActivationUri));
            }
        }


        [CanBeNull]
        public string UriDescription { get; private set; }

        [CanBeNull]
        public string QRCodeDescription { get; private set; }

        [CanBeNull]
        public QrCodeImgControl QRCodeImage => _uri2QrCodeControl;

        public bool IsActivation
        {
            get => _isActivation;
            private set
            {
                if (_isActivation == value)
                    return;

                _isActivation = value;
                RaisePropertyChanged(nameof(IsActivation));
            }
        }

        public RelayCommand NavigateConfirmationCommand
        {
            get => _navigateConfirmationCommand;
            private set => _navigateConfirmationCommand = value;
        }

        public RelayCommand SaveLinkToFileCommand
        {
            get => _saveLinkToFileCommand;
            private set => _saveLinkToFileCommand = value;
        }
        #endregion

        private void SaveDeactivationFile()
        {
            try
            {
                var appName = _licensing.GetCurrentLicenseDetails().ApplicationName;

                var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Name pattern is appName_email_yyyy-MM-ddTHH-mm.html; hyphens stand in for the
                // colons, which Windows file names do not allow.
                var fileName = appName + "_" + _licensing.GetCurrentLicenseDetails().Email + "_" + DateTime.Now.ToString("yyyy-MM-dd") + "T" + DateTime.Now.ToString("HH-mm") + ".html";
                // AppendAllText creates the file or appends to an existing one, so a second save
                // within the same minute adds another anchor to the same file.
                File.AppendAllText(Path.Combine(path, fileName), string.Format(RefLinkResourceName, ActivationUri, appName, "deactivation"));
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so constructing the step still succeeds.
                Log.Error("Exception occured while attempting to save deactivation link to file.", ex);
            }
        }

        private void OnOpenConfirmationUrl()
        {
            if (IsActivation)
            {
                // Passing false makes the manual step set IsBackAllowed to true, because that
                // constructor negates its argument.
                RaiseNavigatingTo(new ManualActivationStepViewModel(_licensing, Log, false));
            }
            else
            {
                RaiseNavigatingTo(new ConfirmDeactivationStepViewModel(_licensing, Log));
            }
        }

        private void OnSaveToFile()
        {
            var appName = _licensing.GetCurrentLicenseDetails().ApplicationName;
            var kind = IsActivation ? "activation" : "deactivation";

            var saveFileDialog = new SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                Filter = "Web Pages|*.htm;*.html",
                FileName = appName + " " + kind + ".html"
            };
            // ShowDialog returns bool?, and both a cancelled dialog and a null result stop here.
            if (saveFileDialog.ShowDialog() != true)
                return;

            using (var outputFile = new StreamWriter(saveFileDialog.OpenFile()))
            {
                // Uses the Write(format, args) overload, so the page has the same content as the
                // automatic deactivation file, with kind filling {2}.
                outputFile.Write(RefLinkResourceName, ActivationUri, appName, kind);
            }
        }

        public void RefreshQRCode()
        {
            // Runs immediately when already on the UI thread; otherwise it queues the work on the
            // dispatcher.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(AcceptQrCodeImageAsUpdated);
        }

        private void AcceptQrCodeImageAsUpdated()
        {
            // A control already stored for this exact URI is reused; otherwise a new control is
            // built for it.
            if (UriToQrCodeImageCache.TryGetValue(ActivationUri, out var control))
            {
                _uri2QrCodeControl = control;
            }
            else
            {
                _uri2QrCodeControl = new QrCodeImgControl();
                _uri2QrCodeControl.Lock();
                _uri2QrCodeControl.Freeze();
                _uri2QrCodeControl.Text = ActivationUri;
                _uri2QrCodeControl.Unlock();
                _uri2QrCodeControl.UnFreeze();
            }

            // QRCodeImage has no setter of its own, so this notification is the only way bindings
            // learn about the new control.
            RaisePropertyChanged(nameof(QRCodeImage));
        }

        private void UpdateQrDescription()
        {
            if (IsActivation)
            {
                UriDescription = "To complete activation please open this link on an internet connected system:";
                QRCodeDescription = "Alternatively, use your network connected smartphone or tablet to complete activation with this QR code:";
            }
            else
            {
                UriDescription = "To complete deactivation please open this link on an internet connected system:";
                QRCodeDescription = "Alternatively, use your network connected smartphone or tablet to complete deactivation with this QR code:";
            }
        }

        public override bool ConfirmWizardClosing()
        {
            // In deactivation mode a message box titled with the application name asks the user to
            // press Next, and false blocks the close; activation mode always allows it.
            if (!IsActivation)
            {
                var appName = _licensing.GetCurrentLicenseDetails().ApplicationName;
                System.Windows.MessageBox.Show(null, "Please press Next to continue and complete the Wizard.", appName);
                return false;
            }
            return true;
        }
    }
}
