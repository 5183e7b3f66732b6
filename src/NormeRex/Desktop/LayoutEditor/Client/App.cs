/*
 * WPF entry point that opens one assay layout file, named by the first command-line argument, and
 * writes the edited layout back to the same path. The constructor builds the dependency container
 * and resolves every service that startup uses. The startup handler then runs license validation,
 * security setup, file checks, an optional login and a location permission check, in that order.
 * Any failed check shuts the application down. After those checks pass, it shows a plate or rack
 * editor and saves the result, while unhandled dispatcher exceptions are logged and close the
 * application.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Security;
using Syncfusion.Licensing;

namespace NormeRex.Desktop.LayoutEditor.Client
{
    /// <inheritdoc />
    public partial class App : Application
    {
        /// <summary>
        /// Passed both to the registered ApplicationConfiguration and to the log initializer.
        /// </summary>
        private const string ApplicationName = "NormeRex Layout Editor";

        /// <summary>
        ///     Initializes a new instance of the <see cref="T:NormeRex.Desktop.LayoutEditor.Client.App" /> class.
        /// </summary>
        public App()
        {
            Container = new NormeRexDesktopContainer();
            // Registered before any Resolve call, so the configuration instance is already in the
            // container when the services below are built.
            Container.RegisterInstance(new ApplicationConfiguration(ApplicationName, false));
            LogInitializer  = Container.Resolve<ILogInitializer>();
            EnhancedSecurity = Container.Resolve<ISecurityManagerClient>();
            FileOperations = Container.Resolve<IProtectedFileOperations>();
            AssayData = Container.Resolve<IAssayData>();
            MessageBoxManager = Container.Resolve<IMessageBoxManager>();
            SecurityConfigurator = Container.Resolve<ISecurityConfigurator>();
            LicenseValidator = Container.Resolve<ILicenseValidator>();
            Log = Container.Resolve<ILog>();
            // Logging is initialized after the logger is resolved but before the first Debug write
            // on the next line.
            LogInitializer.Init(ApplicationName);
            Log.Debug(ConfigurationLogBuilder.Build());
            SyncfusionLicenseProvider.RegisterLicense(
                "YOUR-SYNCFUSION-LICENSE-KEY");
        }

        private IDependencyContainer Container { get; }
        private ILogInitializer LogInitializer { get; }
        private ISecurityManagerClient EnhancedSecurity { get; }
        private IProtectedFileOperations FileOperations { get; }
        private IAssayData AssayData { get; }
        private IMessageBoxManager MessageBoxManager { get; }
        private ISecurityConfigurator SecurityConfigurator { get; }
        private ILicenseValidator LicenseValidator { get; }
        private ILog Log { get; }

        /// <summary>
        ///     The app on startup.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        /// <exception cref="NotSupportedException">
        ///     The layout type is not supported for editing. The specified file is either an invalid layout or it is not
        ///     currently supported for this version of the editor.
        /// </exception>
        private async void AppOnStartup(object sender, StartupEventArgs e)
        {
            // With no arguments the name stays null, and ValidateFilePath then rejects it with a
            // message.
            var userLayoutFileName = e.Args?.Length > 0 ? e.Args[0] : null;

            if (!LicenseValidator.ValidateWithMessages(null))
            {
                Shutdown();
                return;
            }

            // The || short-circuits, so the file checks and their messages run only after security
            // configuration succeeds.
            if (!SecurityConfigurator.Init(null, false) || !ValidateFilePath(userLayoutFileName))
            {
                Shutdown();
                return;
            }

            // The path is non-null and exists here, so it can be made absolute;
            // CheckOperationPermission compares it against the data root by prefix, which a
            // relative path would never match.
            userLayoutFileName = Path.GetFullPath(userLayoutFileName);

            // With enhanced security disabled, both the login and the location restriction are
            // skipped.
            if (EnhancedSecurity.IsEnabled)
            {
                var result = await EnhancedSecurity.LogIn(null, false);

                if (result)
                {
                    // The location permission is checked only after a successful login.
                    result = CheckOperationPermission(userLayoutFileName);
                }

                if (!result)
                {
                    Shutdown();
                    return;
                }
            }

            // A null result is treated as a file that is not a valid layout.
            var userLayout = FileOperations.Deserialize<UserLayoutType>(userLayoutFileName, true);

            if (userLayout == null)
            {
                ShowErrorMessage("The given file is not a valid assay layout.");
                Shutdown();
                return;
            }

            var editorDialog = Container.Resolve<ILayoutEditorDialog>();

            LayoutEditorDialogResult editedLayout = null;

            switch (UserLayoutHelpers.GetUserLayoutType(userLayout))
            {
                case LayoutType.Plate:
                    editedLayout = editorDialog.ShowPlate(null, userLayout, true);
                    break;

                case LayoutType.Rack:
                    editedLayout = editorDialog.ShowRack(userLayout, null, true);
                    break;

                default:
                    // This is thrown after an await inside an async void handler, so it reaches
                    // App_OnDispatcherUnhandledException, which logs it and closes the
                    // application.
                    throw new NotSupportedException("The layout type is not yet supported.");
            }

            // The original file is overwritten only when the dialog reports a save and returns a
            // layout.
            if (editedLayout != null && editedLayout.IsSaved && editedLayout.Layout != null)
            {
                var userLayoutType = editedLayout.Layout.ToUserLayout();
                FileOperations.Serialize(userLayoutFileName, userLayoutType);
                Shutdown();
            }
        }

        private bool CheckOperationPermission(string fileName)
        {
            // Normalizes to exactly one trailing separator, so "C:\Data" and "C:\Data\" both
            // become "C:\Data\". This prevents "C:\DataOld\x.xml" from passing the prefix test
            // below.
            var dataRoot = AssayData.DataRootFilePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            if (fileName.StartsWith(dataRoot, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Files outside the data root are allowed only if the user holds the
            // OpenFromOtherLocation operation.
            if (EnhancedSecurity.CanPerformOperation(Operations.OpenFromOtherLocation, true, false))
            {
                return true;
            }

            Log.Error($"You do not have permission to open an assay package located outside {AssayData.DataRootFilePath} .");
            MessageBoxManager.Show(
                "You do not have permission to open an assay package located outside your NormeRex data root folder.",
                "Forbidden Operation", MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;
        }

        /// <summary>
        /// Handles any exception left unhandled on the UI dispatcher, including ones thrown from
        /// AppOnStartup after its await.
        /// </summary>
        private void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log.Fatal("The layout editor application has thrown an exception and will be closed.", e.Exception);
            ShowErrorMessage("Layout Editor has experienced a serious problem and must close immediately. See the application log for more details.");
            Shutdown();
        }

        private void ShowErrorMessage(string message)
        {
            var result = MessageBoxManager.Show(message, "NormeRex Desktop Layout Editor",
                MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Shows its own message for each failure, so callers only need to shut down on false.
        /// </summary>
        private bool ValidateFilePath(string fileName)
        {
            if (fileName == null)
            {
                ShowLayoutEditorMessage("The layout file path must be specified.");
                return false;
            }

            if (!File.Exists(fileName))
            {
                ShowLayoutEditorMessage($"The file {fileName} does not exist.");
                return false;
            }

            // Runs CheckIfFileIsLocked through the protected file operations; a true result means
            // another process holds the file.
            if (FileOperations.Execute(CheckIfFileIsLocked, fileName))
            {
                ShowLayoutEditorMessage($"The file {fileName} is locked by another process and cannot be opened.");
                return false;
            }

            return true;
        }

        private void ShowLayoutEditorMessage(string message)
        {
            var result = MessageBoxManager.Show(message,
                "Layout Editor", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Reports whether the file can be opened for exclusive write access right now, returning
        /// true only when the open fails with an IOException.
        /// </summary>
        private bool CheckIfFileIsLocked(string fileName)
        {
            try
            {
                var file = new FileInfo(fileName);

                // FileShare.None fails if any other handle is open on the file; a successful open
                // is released at once by the using block.
                using (file.Open(FileMode.Open, FileAccess.Write, FileShare.None))
                {
                    return false;
                }
            }
            catch (IOException)
            {
                return true;
            }
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            (Container as IDisposable)?.Dispose();
        }
    }
}
