/*
 * Serves as the read-only preview model for one assay protocol. The constructor resolves shared
 * services from a dependency container and builds the PDF, clipboard and link commands. Derived
 * types fill the name, video link, description, PDF link, logo and reference lists using protected
 * helpers that read the protocol's assay XML, overview section and logo file. When the logo is
 * given only as an image name, the first read of LogoImage returns a placeholder and starts a
 * background download that later swaps in the real image and raises a change notification. Links
 * open only for absolute http or https addresses, and disposal releases the package subscription
 * handed in through SetDisposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common.Desktop.ApplicationHelpers;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.QualityControl.Wizard;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Launcher;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Signatures;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    /// <summary>
    /// Every editing capability reports false or null, so this model only presents data; protected
    /// setters and fields let derived types supply the values.
    /// </summary>
    public abstract class AssayPreviewViewModelBase : ViewModelBase, IOverviewModel, IDisposable
    {
        private readonly IDependencyContainer _container;
        private readonly INotificationService _popupNotificationService;
        private readonly IPackageEditors _packageEditors;
        private readonly IExplorerSettings _settings;
        private readonly IAssayPackageManager _assayPackageManager;
        private readonly ISandbox _sandbox;
        private readonly IFileStorage _fileStorage;
        private readonly IReadOnlySettings _readOnlySettings;
        private readonly ILog _log;

        /// <summary>
        /// Checked again each time HasPdfLink or the PDF command is evaluated, so an empty,
        /// relative or non-web value simply disables the command.
        /// </summary>
        protected string _pdfLink;
        protected bool _isDisposed;

        /// <summary>
        /// Released by DisposeImpl; stays null until SetDisposable is called, in which case
        /// disposal does nothing.
        /// </summary>
        private IDisposable _packageSubscription;

        private string _displayName;
        private string _videoDesktop;
        /// <summary>
        /// Stays null until an InitLogo overload runs; until then LogoImage returns null.
        /// </summary>
        protected Lazy<BitmapImage> _logoImage;
        protected string _description;
        private IReadOnlyList<ResourceReferencesReference> _protocolReferences;
        /// <summary>
        /// Fetched once in the constructor and shared by every read of CommonResourceReferences.
        /// </summary>
        private readonly IReadOnlyList<ResourceReferencesReference> _commonReferences;

        private readonly ICommand _viewPdfCommand;
        private readonly RelayCommand _clipboardCopyCommand;
        private bool _isLaunchable;
        private readonly RelayCommand<string> _requestNavigateCommand;
        private bool _isValid;

        protected AssayPreviewViewModelBase(IDependencyContainer container)
        {
            // The guard runs before any service lookup, because every later step resolves through
            // the container.
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            _container = container;
            // These services are resolved once here and cached for the model's lifetime.
            _popupNotificationService = Container.Resolve<INotificationService>();
            _packageEditors = Container.Resolve<IPackageEditors>();
            _settings = container.Resolve<IExplorerSettings>();
            _assayPackageManager = Container.Resolve<IAssayPackageManager>();
            _sandbox = Container.Resolve<ISandbox>();
            _fileStorage = Container.Resolve<IFileStorage>();
            _readOnlySettings = Container.Resolve<IReadOnlySettings>();
            _log = Container.Resolve<ILog>();
            _clipboardCopyCommand = new RelayCommand(ClipboardCopyCommandExecute);
            _viewPdfCommand = new RelayCommand(ViewPdfExecute, ViewPdfCanExecute);
            _requestNavigateCommand = new RelayCommand<string>(NavigateToUri);

            // This must run after _container is assigned, because the helper resolves through the
            // Container property.
            _commonReferences = GetAssayCommonResourceReferences();
        }

        protected IDependencyContainer Container
        {
            get { return _container; }
        }

        /// <summary>
        /// Unlike the cached services, this property and the next four resolve from the container
        /// on every access.
        /// </summary>
        protected ISecurityManagerClient Security
        {
            get { return Container.Resolve<ISecurityManagerClient>(); }
        }

        protected IElectronicSignatures ElectronicSignatures
        {
            get { return Container.Resolve<IElectronicSignatures>(); }
        }

        protected IProtectedFileOperations FileOperations
        {
            get { return Container.Resolve<IProtectedFileOperations>(); }
        }

        protected ISandboxPackageFactory PackageFactory
        {
            get { return Container.Resolve<ISandboxPackageFactory>(); }
        }

        protected IAssayData AssayData
        {
            get { return Container.Resolve<IAssayData>(); }
        }

        protected INotificationService PopupNotificationService
        {
            get { return _popupNotificationService; }
        }

        protected IPackageEditors PackageEditors
        {
            get { return _packageEditors; }
        }

        protected IExplorerSettings Settings
        {
            get { return _settings; }
        }

        protected IAssayPackageManager AssayPackageManager
        {
            get { return _assayPackageManager; }
        }

        protected ISandbox Sandbox
        {
            get { return _sandbox; }
        }

        protected IFileStorage FileStorage
        {
            get { return _fileStorage; }
        }

        protected IReadOnlySettings ReadOnlySettings
        {
            get { return _readOnlySettings; }
        }

        protected ILog Log
        {
            get { return _log; }
        }

        #region IOverviewModel Members
        #region INamed Members

        public string DisplayName
        {
            get { return _displayName; }
            protected set { _displayName = value; }
        }
        public string VideoDesktop
        {
            get { return _videoDesktop; }
            protected set { _videoDesktop = value; }
        }
        #endregion

        #region IOverviewModel Members

        public bool CanEditOverview
        {
            get { return false; }
        }
        public ImageSource LogoImage
        {
            // Reading Value runs the lazy factory only on the first access; later reads return the
            // cached result.
            get { return _logoImage == null ? null : _logoImage.Value; }
        }

        /// <summary>
        /// Nothing is loaded here; the work starts on the first LogoImage read, when the factory
        /// returns a placeholder and starts a download thread.
        /// </summary>
        public void InitLogo(string imageName)
        {
            _logoImage = new Lazy<BitmapImage>(() =>
            {
                // With no image name, the Lazy caches null, so LogoImage stays null and no
                // download starts.
                if (string.IsNullOrEmpty(imageName))
                {
                    return null;
                }

                var loadLogoImageThread = new Thread(() =>
                {
                    try
                    {
                        var client = new WebClient();
                        // The download runs synchronously on the background thread, keeping the UI
                        // thread free while the bytes arrive.
                        var imageData = client.DownloadData(new Uri("http://content.example/apub/" + imageName, UriKind.Absolute));
                        // Value waits here if the factory is still running, then yields the
                        // placeholder image; its Dispatcher runs the image building and the
                        // notification on the thread that owns the placeholder.
                        _logoImage.Value.Dispatcher.Invoke(() =>
                        {
                            var image = new BitmapImage();
                            using (var memoryStream = new MemoryStream(imageData))
                            {
                                image.BeginInit();
                                // OnLoad makes the decoder read the whole stream during EndInit,
                                // so the memory stream can be disposed right after.
                                image.CacheOption = BitmapCacheOption.OnLoad;
                                image.StreamSource = memoryStream;
                                image.EndInit();
                            }
                            // Replacing the Lazy makes later LogoImage reads return the downloaded
                            // image instead of the placeholder.
                            _logoImage = new Lazy<BitmapImage>(() => image);
                            RaisePropertyChanged(() => LogoImage);
                        });
                    }
                    catch (Exception e)
                    {
                        // On any failure the placeholder stays in place, and the error is only
                        // logged.
                        Log.Error("Failed to download logo image for protocol: " + DisplayName + ".", e);
                    }
                });
                loadLogoImageThread.Start();

                // The factory returns this relative pack resource right away, while the download
                // continues in the background.
                return new BitmapImage(new Uri("/NormeRex;component/Assets/Icons/placeholder.png", UriKind.Relative));
            });
        }

        /// <summary>
        /// This sets the image directly and raises no change notification.
        /// </summary>
        public void InitLogo(BitmapImage image)
        {
            _logoImage = new Lazy<BitmapImage>(() => image);
        }

        public string Description
        {
            get { return _description; }
        }

        public bool CanPerformAtLeastOneOperation
        {
            get { return false; }
        }

        public bool CanEditReferences
        {
            get { return false; }
        }

        public bool IsHelpInformationLinkVisible
        {
            get { return false; }
        }

        protected IReadOnlyList<ResourceReferencesReference> ProtocolReferences
        {
            get { return _protocolReferences; }
            set { _protocolReferences = value; }
        }
        public IEnumerable<ResourceReferencesReference> ProtocolResourceReferences
        {
            get { return ProtocolReferences; }
        }
        private IReadOnlyList<ResourceReferencesReference> CommonReferences
        {
            get { return _commonReferences; }
        }
        public IEnumerable<ResourceReferencesReference> CommonResourceReferences
        {
            get { return CommonReferences; }
        }
        public virtual bool IsEnabledResourceReferences
        {
            // Returns false while ProtocolReferences is unset; for example, an empty protocol list
            // with 2 common references gives 0 + 2 > 0, which is true.
            get { return ProtocolReferences == null ? false : ProtocolReferences.Count + CommonReferences.Count > 0; }
        }

        public bool IsLaunchable
        {
            get { return _isLaunchable; }
            set
            {
                _isLaunchable = value;
                // This notifies on every set, even when the value is unchanged.
                RaisePropertyChanged(() => IsLaunchable);
            }
        }

        public bool HasPdfLink
        {
            // Uses the same test as the PDF command's CanExecute, so the link's visibility and the
            // command's enabled state agree.
            get { return ViewPdfCanExecute(); }
        }

        public ICommand ViewPdfCommand
        {
            get { return _viewPdfCommand; }
        }

        public RelayCommand ClipboardCopyCommand
        {
            get { return _clipboardCopyCommand; }
        }


        public RelayCommand<string> RequestNavigateCommand
        {
            get { return _requestNavigateCommand; }
        }

        /// <summary>
        /// Returning null commands leaves the bound editor actions with nothing to run.
        /// </summary>
        public ICommand OpenOverviewEditorCommand
        {
            get { return null; }
        }

        public ICommand OpenResourceReferenceEditorCommand
        {
            get { return null; }
        }

        public ICommand RequestHelpNavigateCommand
        {
            get { return null; }
        }

        public bool IsValid
        {
            get { return _isValid; }
            protected set
            {
                // Skipping equal values avoids raising change notifications when nothing has
                // changed.
                if (_isValid == value) return;
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        /// <summary>
        /// The base does nothing; derived types override this to copy their content.
        /// </summary>
        protected virtual void ClipboardCopyCommandExecute()
        {
        }
        #endregion

        #endregion


        ~AssayPreviewViewModelBase()
        {
            // The finalizer runs the same cleanup as Dispose, and only when Dispose was not
            // called, since Dispose suppresses finalization.
            DisposeImpl();
        }

        public virtual void Launch()
        {
            // The base only logs a warning; even a launchable object is launched only by an
            // override.
            if (!IsLaunchable)
            {
                Log.Warn("This object cannot be launched.");
            }
        }

        /// <summary>
        /// Hands the subscription to this model so that DisposeImpl releases it.
        /// </summary>
        internal void SetDisposable(IDisposable disposable)
        {
            _packageSubscription = disposable;
        }


        private bool ViewPdfCanExecute()
        {
            Uri pdfUri;
            return !ReadOnlySettings.DisableInternetAccess && Uri.IsWellFormedUriString(_pdfLink, UriKind.Absolute) && TryGetWebUri(_pdfLink, out pdfUri);
        }

        private static bool TryGetWebUri(string value, out Uri uri)
        {
            // The scheme comparison accepts only http and https; mailto, file and similar schemes
            // are rejected.
            return Uri.TryCreate(value, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private void ViewPdfExecute()
        {
            Uri pdfUri;
            // The link is checked again at execution time, because _pdfLink can change after
            // CanExecute was last evaluated.
            if (!TryGetWebUri(_pdfLink, out pdfUri))
            {
                Log.Warn("PDF link is not a web address and was not opened: " + _pdfLink + ".");
                return;
            }

            try
            {
                // Starting a process with the address makes the shell open it with the default
                // handler.
                Process.Start(pdfUri.AbsoluteUri);
            }
            catch (Exception e)
            {
                Log.Error("PDF document could not be opened.", e);
                // The user sees a popup error in addition to the log entry.
                PopupNotificationService.Show("Pdf viewer could not be started. Please ensure you own an appropriate application and try again.", "Plate Reader Suite", NotificationType.Error);
            }
        }

        private void NavigateToUri(string uri)
        {
            // A null or empty link is ignored without logging.
            if (string.IsNullOrEmpty(uri))
            {
                return;
            }

            Uri webUri;
            if (!TryGetWebUri(uri, out webUri))
            {
                Log.Warn("Link is not a web address and was not opened: " + uri + ".");
                return;
            }

            try
            {
                // Only Win32Exception is caught here; any other exception from the start
                // propagates to the caller.
                Process.Start(new ProcessStartInfo(webUri.AbsoluteUri));
            }
            catch (Win32Exception ex)
            {
                PopupNotificationService.Show(ex.Message, "Plate Reader Suite", NotificationType.Warning);
            }
        }



        protected string GetPdfLink(IAssayPackageProtocol protocol)
        {
            // Reads the attribute on the root element; if the attribute is absent, the link is an
            // empty string.
            var pdfExternalAttr = protocol.AssayXml.DocumentElement.Attributes["pdfExternal"];

            return pdfExternalAttr == null ? "" : pdfExternalAttr.Value;
        }


        protected string GetAssayProtocolName(IAssayPackageProtocol protocol)
        {
            // A name from the overview section takes precedence; the root name attribute is used
            // only when that name is null or empty.
            if (!string.IsNullOrEmpty(OverviewSectionParser.ExtractName(protocol)))
            {
                return OverviewSectionParser.ExtractName(protocol);
            }

            var nameAttr = protocol.AssayXml.DocumentElement.Attributes["name"];
            return nameAttr == null ? "" : nameAttr.Value;
        }

        protected string GetAssayVideoDesktopLink(IAssayPackageProtocol protocol)
        {

            // Uses the same precedence as the name: overview section first, then the root
            // videoDesktop attribute, then an empty string.
            var videoDesktopValue = OverviewSectionParser.ExtractVideoDesktop(protocol);

            if (!string.IsNullOrEmpty(videoDesktopValue))
            {
                return videoDesktopValue;
            }

            var videoDesktopAttr = protocol.AssayXml.DocumentElement.Attributes["videoDesktop"];

            return videoDesktopAttr == null ? string.Empty : videoDesktopAttr.Value;

        }

        protected BitmapImage GetAssayLogoImage(IAssayPackageProtocol protocol)
        {
            byte[] logoBytes = ReadAssayLogo(protocol);
            
            // A missing or zero-length logo yields null rather than an empty image.
            if (logoBytes != null && logoBytes.Length != 0 )
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                // With the OnLoad cache option, the bytes are decoded during EndInit.
                var memoryStream = new MemoryStream(logoBytes);
                image.StreamSource = memoryStream;
                image.EndInit();
                return image;
            }

            return null;
        }

        protected byte[] ReadAssayLogo(IAssayPackageProtocol assayProtocol)
        {
            // A null protocol is treated the same as a protocol with no logo path.
            string logoFile = assayProtocol == null ? string.Empty : assayProtocol.AssayLogo;

            if (string.IsNullOrEmpty(logoFile))
            {
                return null;
            }
            // A missing file is logged and yields null, which GetAssayLogoImage turns into a null
            // image.
            if (!System.IO.File.Exists(logoFile))
            {
                _log.Error("The logo file does not exist at the specified location: " + logoFile + ".");
                return null;
            }

            using (var memoryStream = new MemoryStream())
            using (var logoFileStream = File.Open(logoFile, FileMode.Open, FileAccess.Read))
            {
                // The whole file is copied into memory, so the returned array does not depend on
                // the file staying open.
                logoFileStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        protected static string GetAssayProtocolOverview(IAssayPackageProtocol protocol)
        {
            return OverviewSectionParser.ExtractFormattedText(protocol);

        }

        protected static ResourceReferencesReference[] GetAssayProtocolResourceReferences(IAssayPackageProtocol protocol)
        {
            // Deserializes the root element's inner XML into the assay model to read its reference
            // list.
            string xml = protocol.AssayXml.InnerXml;
            var assayModel = ModelSerializer.DeserializeString<assay>(xml);
            // A missing reference list becomes an empty array, so callers never receive null from
            // here.
            return assayModel.ResourceReferences ?? new ResourceReferencesReference[0];
        }
        protected ResourceReferencesReference[] GetAssayCommonResourceReferences()
        {
            // Resolved on each call; the collection's Reference array is returned as is.
            var manager = Container.Resolve<CommonResourceReferencesOperations>();
            var collection = manager.GetCommonResourceReferences();
            return collection.Reference;
        }


        public void Dispose()
        {
            DisposeImpl();
            // Suppressing finalization stops the finalizer from running DisposeImpl a second time.
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeImpl()
        {
            // Without a subscription there is nothing to release.
            if (_packageSubscription == null) return;
            _packageSubscription.Dispose();
        }
    }
}
