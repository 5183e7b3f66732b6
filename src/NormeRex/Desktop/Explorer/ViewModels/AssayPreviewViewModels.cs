namespace NormeRex.Desktop.Explorer.ViewModels
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Threading;
    using NormeRex.Data.Layout;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Rack;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Explorer.Views;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.LayoutRendering;
    using NormeRex.PlugIns.Notifications;
    using System.Windows.Media;
    using System.Collections.Generic;
    using System.Windows.Threading;

    /// <summary>
    /// The view model to preview a certain user sample layout file on the overview window.
    /// </summary>
    public class SampleLayoutPreviewViewModel : AssayPreviewViewModelBase
    {
        #region Private

        private readonly string mSampleLayoutFilePath;

        private readonly Lazy<ImageSource> mLayout;

        /// <summary>
        /// Gets the render engine for the plug-in.
        /// </summary>
        private ILayoutRenderer LayoutRenderer => Container.Resolve<ILayoutRenderer>();

        /// <summary>
        /// Gets the file locations configuration.
        /// </summary>
        private INormeRexDesktopLocations Locations => Container.Resolve<INormeRexDesktopLocations>();


        #endregion
        #region Construction


        /// <summary>
        /// Initializes a new instance of the <see cref="SampleLayoutPreviewViewModel"/> class.
        /// </summary>
        /// <param name="container">The <see cref="IDependencyContainer"/> to resolve dependencies from.</param>
        /// <param name="sampleLayoutFilePath">The file path of the sample layout package.</param>
        public SampleLayoutPreviewViewModel(IDependencyContainer container, string sampleLayoutFilePath)
            : base(container)
        {
            mSampleLayoutFilePath = sampleLayoutFilePath;
            IsLaunchable = true;
            LaunchCommand = new RelayCommand(LaunchCommandExecute, false);
            mLayout = new Lazy<ImageSource>(RenderLayout);
        }

        #endregion
        #region Public 

        /// <summary>
        /// Gets the rendering of the requested sample layout.
        /// </summary>
        public ImageSource Layout => mLayout.Value;

        /// <summary>
        /// Gets the relay command to launch the user sample layout package on an appropriate editing application.
        /// </summary>
        public RelayCommand LaunchCommand { get; }


        #endregion

        /// <summary>
        /// Runs on first read of Layout only, so a missing or unreadable file leaves IsValid false
        /// and the preview shows no image instead of throwing.
        /// </summary>
        private ImageSource RenderLayout()
        {
            // Cleared up front so every early return below reports an invalid preview; only a
            // completed render sets it back to true.
            IsValid = false;

            if (!File.Exists(mSampleLayoutFilePath))
            {
                return null;
            }

            // Deserialization failure yields null here rather than an exception, so it is checked
            // apart from the try block below.
            var xml = FileOperations.Deserialize<UserLayoutType>(mSampleLayoutFilePath);
            if (xml == null)
            {
                return null;
            }

            try
            {
                var layout = xml.ToLayoutDetailsBase().ToLayoutSequence();
                // The image is sized from the primary screen, not the window; on a 1080-pixel-high
                // screen this gives 810.
                var maxHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height * 0.75;
                var renderSettings = RenderSettings.Layout(layout, 0, CreateRenderStyle(maxHeight));
                var result = ToImageSource(LayoutRenderer.GenerateBitmap(renderSettings));
                IsValid = true;
                return result;
            }
            catch (Exception e)
            {
                Log.Error($"Failed to load the layout preview for {mSampleLayoutFilePath}.", e);
                return null;
            }
        }

        /// <summary>
        /// Width is 1.3 times the height, so an 810 high image is 1053 wide; both are truncated to
        /// whole pixels.
        /// </summary>
        private static RenderStyle CreateRenderStyle(double maxHeight)
            => new RenderStyle(new ImageSize(width: (int) (maxHeight * 1.3), height: (int) maxHeight))
            {
                ShouldDrawLegend = true,
                ShouldTrimImage = false
            };

        /// <summary>
        /// Converts the GDI+ bitmap into a WPF image source at the bitmap's own pixel size. The GDI
        /// handle GetHbitmap creates is deleted, and the bitmap disposed, once the source is built.
        /// </summary>
        private static ImageSource ToImageSource(System.Drawing.Bitmap bitmap)
        {
            var hBitmap = bitmap.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(
                        bitmap.Width,
                        bitmap.Height));
            }
            finally
            {
                NormeRex.UserLayout.Selector.VisualUserLayout.DeleteObject(hBitmap);
                bitmap.Dispose();
            }
        }

        /// <summary>
        /// Launches the enclosed sample layout package in an appropriate editing application for further uses and studies.
        /// </summary>
        public override void Launch()
        {
            // The path is quoted so that a path with spaces reaches the editor as one argument.
            Process.Start(
                fileName: Locations.LayoutEditorAppPath,
                arguments: $"\"{mSampleLayoutFilePath}\"");
        }

        private void LaunchCommandExecute() => Launch();
    }

    /// <summary>
    /// The view model to preview a certain EXCEL results presentation file in the overview window.
    /// </summary>
    public class XlsxReportPreviewViewModel : AssayPreviewViewModelBase
    {
        /// <summary>
        /// The user's report file, which Launch opens directly, not the temporary copy.
        /// </summary>
        private readonly string mOriginalXlsxFile;

        private readonly string mXlsxLaunchFilePath;

        /// <summary>
        /// Gets the file path of the XLSX result file.
        /// </summary>
        public string XlsxReportFilePath => mXlsxLaunchFilePath;

        /// <summary>
        /// Gets the XLSX viewer/editor control instance associated with this instance.
        /// </summary>
        public XlsxReportPreviewControl Control { get; }

        /// <summary>
        /// Gets the relay command to launch the XLSX report file on an appropriate application.
        /// </summary>
        public RelayCommand LaunchCommand { get; }

        #region Construction


        /// <summary>
        /// Initializes a new instance of the <see cref="XlsxReportPreviewViewModel"/> class.
        /// </summary>
        /// <param name="container">The <see cref="IDependencyContainer"/> to resolve dependencies from.</param>
        /// <param name="xlsxReportFilePath">The file path of the XLSX result package.</param>
        public XlsxReportPreviewViewModel(IDependencyContainer container, string xlsxReportFilePath)
            : base(container)
        {
            mOriginalXlsxFile = xlsxReportFilePath;
            // The control previews a copy in the sandbox, so the user's report is never opened by
            // the embedded spreadsheet; DisposeImpl deletes this copy.
            mXlsxLaunchFilePath = FileOperations.CopyToTemp(xlsxReportFilePath, Sandbox);
            LaunchCommand = new RelayCommand(LaunchCommandExecute, false);

            // create the control instance
            Control = CreatePreviewControl(DispatcherHelper.UIDispatcher);
            Control.DataContext = this;
            Control.SetReportFilePath(XlsxReportFilePath);
        }

        #endregion

        /// <summary>
        /// Static and keyed by dispatcher: all report previews built on the same UI thread share
        /// one control, which is repointed to each new report.
        /// </summary>
        private readonly static Dictionary<Dispatcher, XlsxReportPreviewControl> _uiControls
            = new Dictionary<Dispatcher, XlsxReportPreviewControl>();
        private XlsxReportPreviewControl CreatePreviewControl(Dispatcher dispatcher)
        {
            if (dispatcher == null)
                throw new ArgumentNullException(nameof(dispatcher));

            // create a singleton per the orignal UIDispatcher thread the preview view model was contructed on,
            if (!_uiControls.ContainsKey(dispatcher))
            {
                // The control must be created on the dispatcher's own thread, since WPF controls
                // are bound to the thread that made them.
                var control = dispatcher.Invoke(() => new XlsxReportPreviewControl(Container));
                _uiControls[dispatcher] = control;
            }

            return _uiControls[dispatcher];
        }


        /// <inheritdoc />
        protected override void ClipboardCopyCommandExecute()
        {
            base.ClipboardCopyCommandExecute();

            try
            {
                // The copy is logged and then rethrown, so the caller still sees the failure.
                Control?.WorkbookViewer.Copy();
            }
            catch (Exception e)
            {
                Log.Error("Error occurred while trying to copy the workbook selection to clipboard.", e);
                throw;
            }
        }

        #region Public 

        /// <summary>
        /// Launches the original XLSX report file in an appropriate application for further uses and studies.
        /// </summary>
        public override void Launch()
        {
            try 
            {
                // Opens the original report with the shell's default handler for the file type; if
                // none is available the user is told instead of the exception escaping.
                Process.Start(mOriginalXlsxFile);
            }
            catch (Exception e)
            {
                Log.Error("XLSX document could not be opened.", e);
                PopupNotificationService.Show("XLSX viewer could not be started. Please ensure you own an appropriate application and try again.", "NormeRex");
            }
        }

        #endregion

        private void LaunchCommandExecute() => Launch();

        /// <inheritdoc />
        protected override void DisposeImpl()
        {
            base.DisposeImpl();

            // Guards against deleting the temporary copy twice when Dispose is called more than
            // once.
            if (_isDisposed)
                return;

            if (File.Exists(XlsxReportFilePath))
            {
                try
                {
                    File.Delete(XlsxReportFilePath);
                }
                catch (Exception e)
                {
                    // A failed delete, for instance while another process holds the copy, is only
                    // logged so that disposal completes.
                    Log.Warn("Failed to delete a temporary xlsx preview file.", e);
                }
            }

            _isDisposed = true;
        }
    }
}
