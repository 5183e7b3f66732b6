/*
 * Static front end for the Enhanced Security client, shared by desktop code for permission checks,
 * audit entries, license and configuration prompts, launching the security tools, and file access
 * under a protected data folder. The single instance is built lazily through a provider that must
 * be supplied with InjectBuilder before Client is first read; every other member reads Client, so
 * the first call builds it. File reads, writes, dialogs and delegate calls are routed through
 * impersonation or the client's secure file dialog only when security is enabled and the path lies
 * inside the resolved root folder; otherwise they run directly as the current user.
 * ReleaseResources disposes the client and detaches the power event hook.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

using Microsoft.Win32;

using NormeRex.Common;
using NormeRex.Common.Desktop.Saam;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Licensing;
using NormeRex.Desktop.Security;
using NormeRex.Security.Common;

using Registry = NormeRex.Desktop.Security.Registry;
using SaamMessageType = NormeRex.PlugIns.SaamMessageType;

namespace NormeRex.Desktop.Shared
{
    public sealed partial class EnhancedSecurity
    {
        /// <summary>
        /// Holds the one EnhancedSecurity instance; its factory is InstanceBuilder, so nothing is
        /// built until Client is first read.
        /// </summary>
        private static readonly Lazy<EnhancedSecurity> Lazy;
        /// <summary>
        /// Set by InjectBuilder; the bool passed to it is the result of a license feature check
        /// made in InstanceBuilder.
        /// </summary>
        private static Func<bool, ISecurityManagerClient> _instanceProvider;
        /// <summary>
        /// Impersonation wrapper used by every protected-mode file operation; fixed once in the
        /// static constructor from the SecureFileProtection registry setting.
        /// </summary>
        private static readonly ImpersonationAssayData ImpersonationData;

        private readonly ISecurityManagerClient _client;

        static EnhancedSecurity()
        {
            // ExecutionAndPublication runs InstanceBuilder at most once even under concurrent
            // first access. Lazy also caches an exception thrown by the factory, so reading Client
            // before InjectBuilder keeps failing even after a provider is injected later.
            Lazy = new Lazy<EnhancedSecurity>(InstanceBuilder, LazyThreadSafetyMode.ExecutionAndPublication);

            // With SecureFileProtection on, a named impersonation account is used; otherwise an
            // empty account is used.
            ImpersonationData = Registry.SecureFileProtection ? new ImpersonationAssayData(new NormeRex.PlugIns.ImpersonationAccount("MAD Assay Data", "<impersonation-account-password>")) : new ImpersonationAssayData(NormeRex.PlugIns.ImpersonationAccount.Empty);

            // Subscribed once for the lifetime of the type; ReleaseResources is the only place
            // that unsubscribes.
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        private EnhancedSecurity(ISecurityManagerClient client)
        {
            // The client is required; every static member reaches it through Client.
            _client = client != null ? client : throw new ArgumentNullException("client");
        }

        /// <summary>
        /// Reading this triggers InstanceBuilder on first use.
        /// </summary>
        public static ISecurityManagerClient Client => Lazy.Value._client;

        public static void InjectBuilder(Func<bool, ISecurityManagerClient> provider)
        {
            // Only takes effect if called before Client is first read; after that the built
            // instance is kept.
            _instanceProvider = provider != null ? provider : throw new ArgumentNullException("provider");
        }

        public static void ReleaseResources()
        {
            // Checking IsValueCreated avoids building a client just to dispose it; reading Client
            // here would otherwise run InstanceBuilder.
            if (Lazy.IsValueCreated)
            {
                (Client as IDisposable)?.Dispose();
            }

            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        }

        private static EnhancedSecurity InstanceBuilder()
        {
            if (_instanceProvider == null)
            {
                throw new InvalidOperationException("Instance builder is not set.");
            }

            // The license feature check result is passed to the injected provider, which returns
            // the client to wrap.
            return new EnhancedSecurity(_instanceProvider(MADLicense.Instance.CurrentLicenseHasFeature(128)));
        }

        private static void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Reading Client here builds the instance if it does not exist yet. Only an enabled
            // client that supports sessions reacts to power changes.
            if (!Client.IsEnabled || !Client.IsSessionSupported)
            {
                return;
            }

            switch (e.Mode)
            {
                case PowerModes.Suspend:
                    // On suspend the process releases its resources and kills itself instead of
                    // sleeping; other power modes are ignored.
                    Logger.Write.Info("Due to ES Synchronization, this process will be shutdown on power suspend.");

                    ReleaseResources();
                    Process.GetCurrentProcess().Kill();
                    break;
            }
        }

        /// <summary>
        /// Add a log out monitoring for the specified <see cref="Window"/>.
        /// </summary>
        /// <remarks>This will only add an interest to the log out monitoring if secure session mode is enabled for the module.
        /// Otherwise, no action will be taken.</remarks>
        /// <param name="window"><see cref="Window"/> to monitor for log out mode.</param>
        public static void AddLogOutMonitoringForWindow(Window window)
        {
            // When security is disabled the window is not registered and nothing else happens.
            if (Client.IsEnabled)
            {
                Client.Register(window);
            }
        }

        /// <summary>
        /// Can operation be performed.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="addToAuditTrail">Add audit trail.</param>
        /// <param name="showNotifications">Add notifications.</param>
        /// <returns>
        /// <c>true</c>, if operation is allowed; <c>false</c>, if operation is not allowed.
        /// </returns>
        public static bool CanPerformOperation(Operation operation, bool addToAuditTrail = false, bool showNotifications = false)
        {
            // Both flags default to false, so a plain call checks permission without writing an
            // audit entry or showing a notification.
            return Client.CanPerformOperation(operation, addToAuditTrail, showNotifications);
        }

        public static void NotifyEnhancedSecurityNotLicensed()
        {
            // Nothing is shown when the client reports a valid license.
            if (Client.IsLicensed)
            {
                return;
            }

            var result = System.Windows.MessageBox.Show("Upgrade your license to enable Enhanced Security features.", "Enhanced Security Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);

            if (result == MessageBoxResult.OK)
            {
                // Cancel leaves the license untouched; OK runs the upgrade command with argument
                // 0.
                LicenseManagementViewModel.Instance.UpgradeLicenseCommand.Execute(0);
            }
        }

        public static bool ValidateConfiguration(object parent, bool suppressNotifications = false)
        {
            // AssayDataFolderConfigured is checked first; on failure the method returns false
            // without any license prompt.
            if (!AssayDataFolderConfigured())
            {
                return false;
            }

            // IsLicensed counts a disabled client as licensed, so only an enabled but unlicensed
            // setup reaches the prompt.
            var licensed = IsLicensed();

            if (!licensed && !suppressNotifications)
            {
                // Cancel skips the disable step and falls through to return false.
                if (System.Windows.MessageBox.Show("Enhanced Security is enabled but a valid license cannot be found. " +
                                    "If you continue the Enhanced Security functionality will be disabled.",
                                    "Enhanced Security Not Supported",
                                    MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    // The setup wizard is run synchronously with the disable switch and its own
                    // error popups suppressed, so Client.IsEnabled is checked only after the
                    // wizard exits.
                    LaunchSecuritySetup(true, true, SetupWizardKey_DisableSecurity);

                    if (Client.IsEnabled)
                    {
                        MessageBoxResult result = System.Windows.MessageBox.Show("Enhanced Security could not be disabled. Please see detailed information in the application log.", "Security Operation Failed", MessageBoxButton.OK, MessageBoxImage.Error);

                        Logger.Write.Warn("Enhanced Security could not be disabled.");
                    }

                    // If security ended up disabled, IsLicensed now returns true and the caller
                    // may go on; if it stayed enabled and unlicensed, it returns false.
                    return IsLicensed();
                }
            }

            return licensed;
        }

        public static void ValidateSystemSecured()
        {
            if (!Client.IsEnabled)
            {
                return;
            }

            string adminUser;

            // The out value is the account name placed in the warning, telling the user which
            // Windows account secures the system.
            if (!Client.GetIsSystemSecured(out adminUser))
            {
                SaamProvider.DisplaySaam(SaamProvider.ESSystemNotSecured, SaamMessageType.Error, true, true,
                    String.Format("Enhanced Security is enabled but the system is not currently secured because you are logged in to Windows with an administrator account. (Log in to Windows with {0} to secure the system.)", adminUser));
            }
        }

        private static bool IsLicensed()
        {
            // A disabled client is treated as licensed, because no license is needed when the
            // feature is off.
            return Client.IsEnabled ? Client.IsLicensed : true;
        }

        public static string GetResolvedRootFolder()
        {
            if (!Client.IsEnabled)
            {
                // Null means no secured root folder; IsInSecuredRootFolder then treats every path
                // as unprotected.
                return null;
            }

            string root = Registry.ProtectedDataFolder;

            // The marker value for the user default folder also resolves to null, so it is never
            // treated as a secured root.
            return root.Equals("<UserDefault>", StringComparison.Ordinal) ? null : root;
        }

        public static string GetReportProtectionPassword()
        {
            // Returns null when report protection is off; otherwise a decrypted stored password,
            // or a built-in default when none is stored.
            if (Registry.UseReportProtection)
            {
                var enc = new SymmetryStringEncryptor();

                if (Registry.ExcelProtectionPassword != null)
                {
                    return enc.Decrypt(Registry.ExcelProtectionPassword);
                }
                else
                {
                    return "<default-report-protection-password>";
                }
            }
            return null;
        }

        public static ReportProtectWord GetWordProtectionLevel()
        {
            // The registry flag maps to form-field protection when set and to no protection when
            // clear; no other level is returned.
            if (!Registry.WordProtectReportElementsOnly)
            {
                return ReportProtectWord.NoProtection;
            }

            return ReportProtectWord.FormFieldsOnly;
        }

        /// <summary>
        /// Passed as a wizard argument, for example from ValidateConfiguration to switch security
        /// off.
        /// </summary>
        public const string SetupWizardKey_DisableSecurity = "/disable";
        public static void LaunchSecuritySetup(bool suppressNotifications = false, bool synchronous = false,
            params string[] args)
        {
            // The wizard must sit in the installation folder; a missing file is logged and, unless
            // suppressed, shown, and the method returns without throwing.
            var fileName = Path.Combine(NormeRexDesktopVariables.InstallationFolder, "NormeRex.Desktop.Security.SetupWizard.exe");

            if (!File.Exists(fileName))
            {
                Logger.Write.Error("Failed to locate Security Setup Wizard executable.");

                if (!suppressNotifications)
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show("Failed to locate Security Setup Wizard executable.", "Security Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                return;
            }

            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = String.Join(" ", args)
                };

                var p = new Process
                {
                    StartInfo = startInfo,
                    EnableRaisingEvents = true
                };

                p.Start();

                if (synchronous)
                {
                    // Synchronous calls block the calling thread until the wizard exits; otherwise
                    // the method returns as soon as the process starts.
                    p.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                // Start failures are caught and logged here, so callers never see an exception
                // from launching.
                Logger.Write.Error("Failed to launch Security Setup application. Unexpected exception occurred.", ex);

                if (!suppressNotifications)
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show("Failed to launch Security Setup Wizard.", "Security Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public static void LaunchSecurityManagement(bool suppressNotifications = false, bool synchronous = false,
            params string[] args)
        {
            // Same locate, start and optional wait flow as LaunchSecuritySetup, aimed at the
            // management executable.
            var fileName = Path.Combine(NormeRexDesktopVariables.InstallationFolder, "NormeRex.Desktop.Security.Management.exe");

            if (!File.Exists(fileName))
            {
                Logger.Write.Error("Failed to locate Security Management executable.");

                if (!suppressNotifications)
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show("Failed to locate Security Management executable.", "Security Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                return;
            }

            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = String.Join(" ", args)
                };

                var p = new Process
                {
                    StartInfo = startInfo,
                    EnableRaisingEvents = true
                };

                p.Start();

                if (synchronous)
                {
                    p.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Logger.Write.Error("Failed to launch Security Management application. Unexpected exception occurred.", ex);

                if (!suppressNotifications)
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show("Failed to launch Security Management.", "Security Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public static void AddAuditTrailEntryOperation(string type, string description)
        {
            // Entries are dropped silently when security is off or when no user is logged in,
            // since an entry without a user name is not written.
            if (!Client.IsEnabled || String.IsNullOrEmpty(Client.LoggedInUserName))
            {
                return;
            }

            Client.AddAuditTrailEntryOperation(type, description);
        }

        public static void AddAuditTrailEntryOperation(Operation operation)
        {
            if (operation == null)
            {
                return;
            }

            // For an operation whose Def is A and Op is B, the entry type is OperationApproved and
            // the description is "Operation: A B".
            AddAuditTrailEntryOperation("OperationApproved", String.Format("Operation: {0} {1}", operation.Def, operation.Op));
        }

        public static void AddAuditTrailEntryOperation(Operation operation, string description)
        {
            if (operation == null)
            {
                return;
            }

            // Here Def and Op form the entry type instead, so the same operation gives type "A B"
            // with the caller's description.
            AddAuditTrailEntryOperation(String.Format("{0} {1}", operation.Def, operation.Op), description);
        }

        /// <summary>
        /// Copies the protected file to temp.
        /// This is specifically for files located in a secured root folder location and when Enhanced Security is
        /// enabled for the module.
        /// In this case, this method returns a local copy of a protected file.
        /// </summary>
        /// <param name="sourceFilePath">Source file.</param>
        /// <returns>Location of the copied file, in a temporary location.</returns>
        public static string ProtectedFileCopyToTemp(string sourceFilePath)
        {
            // The temporary path keeps the source extension, so a .xml source gives a .xml temp
            // file.
            string targetFilePath = NormeRex.Common.FilePathHelper.GenerateTemporaryFilePath(Path.GetExtension(sourceFilePath));

            // Overwrite is off, so an existing file at the generated path throws IOException;
            // clean attributes resets the copy to Normal attributes.
            ProtectedFileCopy(sourceFilePath, targetFilePath, false, true);

            return targetFilePath;
        }

        /// <summary>
        /// Securely copies a file from source to destination. Normally used for data protection when Enhanced Security
        /// is enabled for the module.
        /// </summary>
        /// <param name="sourceFilePath">Source path</param>
        /// <param name="targetFilePath">Destination path</param>
        /// <param name="overWrite">Option to overwrite</param>
        public static void ProtectedFileCopy(string sourceFilePath, string targetFilePath, bool overWrite, bool cleanAttributes)
        {
            // The source is read before the target check, so a failed read surfaces before the
            // existing-target IOException. Read and write each decide on impersonation from their
            // own path, so copying out of the secured folder reads impersonated and writes as the
            // current user.
            var data = ProtectedFileRead(sourceFilePath);

            if (File.Exists(targetFilePath) && !overWrite)
            {
                throw new IOException("Target file already exists.");
            }

            ProtectedFileCreate(targetFilePath, data, cleanAttributes);
        }

        private static void ProtectedFileCreate(string filePath, byte[] data, bool cleanAttributes)
        {
            // Impersonation is used only when security is enabled and the target lies inside the
            // secured root folder.
            bool protectedFileApproach = Client.IsEnabled && IsInSecuredRootFolder(filePath);

            // With clean attributes, the file is written and then set to Normal, which clears
            // flags such as read-only or hidden on the new file.
            var m = cleanAttributes ? new Action<string, byte[]>((f, d) =>
            {
                File.WriteAllBytes(f, d);
                File.SetAttributes(f, FileAttributes.Normal);
            }) : new Action<string, byte[]>(File.WriteAllBytes);

            if (protectedFileApproach)
            {
                // The same write delegate runs under the impersonation account, so the unprotected
                // branch below writes exactly the same bytes and attributes.
                ImpersonationData.Impersonate(m, filePath, data);
            }
            else
            {
                m(filePath, data);
            }
        }

        private static byte[] ProtectedFileRead(string filePath)
        {
            bool protectedFileApproach = Client.IsEnabled && IsInSecuredRootFolder(filePath);

            Func<string, byte[]> f = (filePath2) =>
            {
                // FileShare.ReadWrite lets the read succeed while another handle keeps the file
                // open for writing.
                using (FileStream fs = File.Open(filePath2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    return reader.ReadBytes((int)fs.Length);
                }
            };

            if (protectedFileApproach)
            {
                // The impersonation wrapper returns object, so the byte array result is cast back
                // here.
                return (byte[])ImpersonationData.Impersonate(f, filePath);
            }

            return f(filePath);
        }

        public static bool TryProtectedFileOpen(string rootFolder, out string[] filePaths, Window owner = null,
            string filter = null, string title = null)
        {
            // Multiselect is on; every chosen path is returned.
            return ProtectedFileOpenInternal(rootFolder, out filePaths, owner, filter, true, title);
        }

        public static bool TryProtectedFileOpen(string rootFolder, out string filePath, Window owner = null,
            string filter = null, string title = null)
        {
            // FilePath stays null when the dialog is cancelled.
            filePath = null;
            string[] filePaths;
            var result = ProtectedFileOpenInternal(rootFolder, out filePaths, owner, filter, false, title);

            if (result == true)
            {
                // A successful single-select dialog returns at least one path, and only the first
                // is used.
                filePath = filePaths[0];
            }
            return result;
        }

        private static bool ProtectedFileOpenInternal(string rootFolder, out string[] filePaths, Window owner = null,
            string filter = null, bool multiselect = false, string title = null)
        {
            // The out array starts empty so cancelled or failed dialogs still return a non-null
            // array.
            filePaths = new string[0];

            bool protectedFileApproach = Client.IsEnabled && IsInSecuredRootFolder(rootFolder);

            if (protectedFileApproach)
            {
                // Inside the secured root the client's secure dialog picks the files, not the
                // standard open dialog.
                return Client.SecureFileDialog.TryOpenFiles(rootFolder, owner, filter, title, multiselect, out filePaths);
            }
            else
            {
                var openDialog = new OpenFileDialog
                {
                    InitialDirectory = rootFolder,
                    Multiselect = multiselect,
                    CheckFileExists = true,
                    CheckPathExists = true
                };

                if (!String.IsNullOrEmpty(filter))
                {
                    openDialog.Filter = filter;
                }

                if (!String.IsNullOrEmpty(title))
                {
                    openDialog.Title = title;
                }

                // ShowDialog returns a nullable bool; only an explicit true counts as success.
                bool result = openDialog.ShowDialog(owner) == true;

                if (result == true)
                {
                    filePaths = openDialog.FileNames;
                }

                return result;
            }
        }

        public static bool TryProtectedFileSave(string rootFolder, out string filePath, Window owner = null,
            string filter = null, string title = null)
        {
            filePath = null;
            // As for opening, only an enabled client with a folder inside the secured root uses
            // the client's secure save dialog.
            bool protectedFileApproach = Client.IsEnabled && IsInSecuredRootFolder(rootFolder);

            if (protectedFileApproach)
            {
                return Client.SecureFileDialog.TrySaveFile(rootFolder, owner, filter, title, out filePath);
            }
            else
            {
                var saveDialog = new SaveFileDialog
                {
                    InitialDirectory = rootFolder,
                    CheckPathExists = true,
                };

                if (!String.IsNullOrEmpty(filter))
                {
                    saveDialog.Filter = filter;
                }

                if (!String.IsNullOrEmpty(title))
                {
                    saveDialog.Title = title;
                }

                // A cancelled or closed dialog leaves filePath null and returns false.
                bool result = saveDialog.ShowDialog(owner) == true;

                if (result == true)
                {
                    filePath = saveDialog.FileName;
                }

                return result;
            }
        }

        /// <summary>
        /// The root folder itself and the paths inside it, case ignored. For example, with root
        /// C:\Data, C:\Data\a.xml is secured and C:\DataOld\a.xml is not.
        /// </summary>
        private static bool IsInSecuredRootFolder(string filePath)
        {
            // Null when security is disabled or the root is the user-default marker, so the method
            // then returns false.
            string rootFolder = GetResolvedRootFolder();

            if (!String.IsNullOrEmpty(rootFolder))
            {
                // Trailing separators are trimmed so that appending one separator gives a
                // single-separator prefix; a root of C:\Data\ becomes C:\Data.
                var folder = rootFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                return filePath.Equals(folder, StringComparison.OrdinalIgnoreCase)
                       || filePath.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        private static object Impersonate(Delegate d, bool executeImpersonatedRequestInProtectedMode, params object[] args)
        {
            // Both conditions are required: with security disabled or a path outside the secured
            // root, the delegate runs directly as the current user.
            if (Client.IsEnabled && executeImpersonatedRequestInProtectedMode)
            {
                return ImpersonationData.Impersonate(d, args);
            }

            // The null check sits after the protected branch, so it guards only the direct call.
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }

            try
            {
                // DynamicInvoke passes args positionally, so their order must match the delegate's
                // parameters.
                return d.DynamicInvoke(args);
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                {
                    // Rethrowing the inner exception gives callers the delegate's own exception
                    // instead of the TargetInvocationException wrapper.
                    throw ex.InnerException;
                }
                else
                {
                    throw;
                }
            }
        }
        public static TResult ImpersonateAssayDataFunction<T, TResult>(Func<string, T, TResult> f,
            string assayDataLocation, T arg)
        {
            // The location is both the first argument handed to the delegate and the path that
            // decides whether impersonation is used.
            return (TResult)Impersonate(f, IsInSecuredRootFolder(assayDataLocation), assayDataLocation, arg);
        }
        public static TResult ImpersonateAssayDataFunction<TResult>(Func<string, TResult> f, string assayDataLocation)
        {
            return (TResult)Impersonate(f, IsInSecuredRootFolder(assayDataLocation), assayDataLocation);
        }
        public static void ImpersonateAssayDataAction<T>(Action<string, T> a,
            string assayDataLocation, T arg)
        {
             Impersonate(a, IsInSecuredRootFolder(assayDataLocation), assayDataLocation, arg);
        }

        public static void ImpersonateAssayDataAction(Action<string> a,
            string assayDataLocation)
        {
             Impersonate(a, IsInSecuredRootFolder(assayDataLocation), assayDataLocation);
        }

        public static bool ImpersonateSerialize<T>(string assayDataLocation, T arg)
        {
            // The serializer takes the object first and the path second, so the arguments are
            // passed in that order while the path alone decides protection.
            return (bool)Impersonate(new Func<T, string, bool>(NormeRexObjectSerializer.SerializeToFile),
                IsInSecuredRootFolder(assayDataLocation), arg, assayDataLocation);
        }
    }
}
