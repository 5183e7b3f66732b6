/*
 * Presents one assay protocol offered by the remote service and lets the user open its web page,
 * download it into the local protocols folder, and launch it. Download, existence check and launch
 * all use one local path built from the display name. A download disables the download action and
 * fetches into a temporary file, which is then copied over the local one. It then notifies the
 * user, raises DownloadExecuted and writes an audit entry, and re-enables the action whether it
 * succeeded or failed. Launching needs the file to exist, the launch permission and a valid
 * approval.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using JetBrains.Annotations;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    public class RemoteProtocolPreviewViewModel : AssayPreviewViewModelBase
    {
        /// <summary>
        /// The remote record that supplies the name, overview, logo, PDF link, download id and web
        /// link name.
        /// </summary>
        private readonly AssayProtocolsAssay _assayProtocolsAssay;
        private readonly RelayCommand _launchCommand;
        private readonly RelayCommand _visitOnWebsiteCommand;

        private bool _isDownloadEnabled;
        private bool _isShowDownloadButtons;

        public RemoteProtocolPreviewViewModel([NotNull] IDependencyContainer container, AssayProtocolsAssay assayProtocolsAssay)
            : base(container)
        {
            if (assayProtocolsAssay == null)
                throw new ArgumentNullException("assayProtocolsAssay");

            _assayProtocolsAssay = assayProtocolsAssay;
            DisplayName = _assayProtocolsAssay.DisplayName;
            _description = _assayProtocolsAssay.Overview;
            InitLogo(_assayProtocolsAssay.Logo);
            _pdfLink = _assayProtocolsAssay.Pdf;
            IsDownloadEnabled = true;
            // Download buttons start hidden when a file for this display name is already in the
            // protocols folder. After this, only a successful download changes them.
            IsShowDownloadButtons = !IsAssayExist;

            _launchCommand = new RelayCommand(Launch);
            _visitOnWebsiteCommand = new RelayCommand(VisitOnWebsite, () => true);
        }

        public RelayCommand LaunchCommand
        {
            get { return _launchCommand; }
        }

        public RelayCommand VisitOnWebsiteCommand
        {
            get { return _visitOnWebsiteCommand; }
        }

        public bool IsDownloadEnabled
        {
            get { return _isDownloadEnabled; }
            set
            {
                _isDownloadEnabled = value;
                RaisePropertyChanged(() => IsDownloadEnabled);
            }
        }

        public bool IsAssayExist
        {
            // The value is read from the file system each time and never cached, so it can change
            // without a notification. DownloadAssayAsync raises one when it finishes.
            get { return FileOperations.Execute(File.Exists, GetAssayPackagePath()); }
        }

        public bool IsShowDownloadButtons
        {
            get { return _isShowDownloadButtons; }
            set
            {
                _isShowDownloadButtons = value;
                RaisePropertyChanged(() => IsShowDownloadButtons);
            }
        }

        public event EventHandler<ProtocolDownloadExecutedEventArgs> DownloadExecuted;
        private void OnDownloadExecuted(bool isFirstDownload)
        {
            // The delegate is copied before the null test, so a handler removed on another thread
            // between the test and the call can't cause a NullReferenceException.
            var handler = DownloadExecuted;
            if (handler != null) handler(this, new ProtocolDownloadExecutedEventArgs(isFirstDownload));
        }

        public override bool IsEnabledResourceReferences
        {
            get { return false; }
        }

        /// <summary>
        /// Does nothing without a local file. Otherwise the permission check and then the approval
        /// check must both pass, and each one returns silently on failure.
        /// </summary>
        public override void Launch()
        {
            if (IsAssayExist)
            {
                if (!Security.CanPerformOperation(Operations.LaunchProtocol))
                    return;

                if (!ElectronicSignatures.ValidateProtocolApproval(GetAssayPackagePath(), true))
                    return;

                PackageEditors.LaunchAssayPackage(GetAssayPackagePath());
            }
        }

        private string GetAssayPackagePath()
        {
            string assayFileName = GetSafeFileName();
            // For example, the display name "Assay A" gives "Assay A.assay-protocol" inside the
            // protocols folder.
            return Path.Combine(AssayData.ProtocolsFolderPath, string.Format("{0}.assay-protocol", assayFileName));
        }

        private void VisitOnWebsite()
        {
            // Setting Path replaces any path the service root has, so the page is the link name
            // plus ".assay" directly under the root's host.
            var uri = new UriBuilder(ReadOnlySettings.NormeRexServiceRoot)
                          {
                              Path =
                                  String.Format("{0}.assay", _assayProtocolsAssay.LinkName)
                          };
            Process.Start(uri.Uri.OriginalString);
        }

        public async Task ExecuteDownload()
        {
            await DownloadAssayAsync();
        }
       
        public async Task<string> DownloadAssayAsync(bool skipNotification = false)
        {
            // Without the permission this returns an empty string before any state changes, the
            // same result as a failed download.
            if (!Security.CanPerformOperation(Operations.DownloadProtocol))
                return string.Empty;

            try
            {
                // Captured before the file is written, so the event can report whether this
                // download created the first local copy.
                bool prevAssayExistness = IsAssayExist;
                IsDownloadEnabled = false;

                var uri = new UriBuilder(ReadOnlySettings.NormeRexServiceRoot)
                              {
                                  Path = "download-assay-protocol.aspx",
                                  Query = "id=" + _assayProtocolsAssay.Id
                              };

                var client = new WebClient();
                string assayFileName = GetSafeFileName();
                string assayFilePath = Path.Combine(AssayData.ProtocolsFolderPath, assayFileName + ".assay-protocol");

                // Fetching into a temporary file first means a failed transfer throws before the
                // copy, so an existing protocol file is left as it was.
                string tempPath = Sandbox.GeneratePath(".assay-protocol", "Temporary files");
                try
                {
                    await client.DownloadFileTaskAsync(uri.Uri, tempPath);
                    FileOperations.Copy(tempPath, assayFilePath, true, true);
                }
                finally
                {
                    try
                    {
                        // Errors from deleting the temporary file are ignored, so cleanup can't
                        // replace the download's own result or exception.
                        File.Delete(tempPath);
                    }
                    catch (Exception)
                    {
                    }
                }

                string assayFile = Path.GetFileName(assayFilePath);
                if (!skipNotification)
                    PopupNotificationService.Show(assayFile + " has been saved to the Protocols Folder.",
                                                  "Download Complete", NotificationType.Information);

                IsShowDownloadButtons = false;

                // Handlers receive true when no file existed before this download.
                OnDownloadExecuted(!prevAssayExistness);

                Security.AddAuditTrailEntryOperation(Operations.DownloadProtocol, "Downloaded: " + assayFilePath);
                return assayFilePath;
            }
            catch (Exception ex)
            {
                // Any failure in the transfer, copy, notification, event handlers or audit entry
                // lands here. It is logged and reported unless notifications are skipped, then
                // turned into an empty path.
                Log.Error("Failed to download an assay protocol " + _assayProtocolsAssay.Id, ex);
                if (!skipNotification)
                    PopupNotificationService.Show("Unable to download an assay protocol " + _assayProtocolsAssay.DisplayName, 
                                                  "NormeRex", NotificationType.Error);

                return string.Empty;
            }
            finally
            {
                // Runs on success and failure alike. It restores the download action and tells
                // bindings to re-read IsAssayExist.
                IsDownloadEnabled = true;
                RaisePropertyChanged(() => IsAssayExist);
            }
        }

        private string GetSafeFileName()
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            // Each invalid file-name character becomes a space. For example, "A/B: Test" turns
            // into "A B  Test" on Windows, so different display names can map to the same file.
            string assayFileName = invalidChars.Aggregate(_assayProtocolsAssay.DisplayName,
                                                          (current, invalidChar) =>
                                                          current.Replace(invalidChar, ' '));
            return assayFileName;
        }

        public async Task ExecuteDownloadAndLaunch()
        {
            var assayFilePath = await DownloadAssayAsync();
            // A refused or failed download returns an empty string, for which File.Exists is
            // false, so nothing is launched.
            if (File.Exists(assayFilePath))
            {
                // The same checks as in Launch, applied to the path just returned instead of a
                // recomputed one.
                if (!Security.CanPerformOperation(Operations.LaunchProtocol))
                    return;

                if (!ElectronicSignatures.ValidateProtocolApproval(assayFilePath, true))
                    return;

                PackageEditors.LaunchAssayPackage(assayFilePath);
            }
        }
    }

}
