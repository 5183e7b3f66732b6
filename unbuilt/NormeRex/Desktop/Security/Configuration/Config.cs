/*
 * Reads and applies the desktop security settings, which are spread over registry values, a
 * Users.xml file and a mapped exe config file (MAD.config) in the protected security manager data
 * folder. CurrentSecurityConfiguration builds a SecurityConfiguration from those three sources,
 * and Configure writes a new one back. When enabling, Configure creates the local service
 * accounts, backs up the application data folder, reseeds the security files from embedded
 * resources unless existing data is kept, and rewrites Users.xml and MAD.config. If that file work
 * throws, it restores the backup. Registry values and the lock file are written only after the
 * file work succeeds, and the sync service is then stopped or restarted to match the chosen
 * authentication method.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;
using System.Xml;
using NormeRex.Common;
using NormeRex.Data.Persistence;
using NormeRex.Desktop.Security.Helpers;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Models;
using NormeRex.Security.SecurityManagement;

namespace NormeRex.Desktop.Security.Configuration
{
	public static class Config
	{
		public const string SecurityConfigFileName = "MAD.config";
		public const string UsersConfigFileName = "Users.xml";
		public const string AuthorisationDefinitionsFileName = "AuthorisationDefinitions.xml";
		public const string AuthorisationGroupsFileName = "AuthorisationGroups.xml";

		public const string AuditTrailMasterFileName = "AuditTrailMasterFile.xml";
		public const string LoginLogMasterFileName = "LoginLogMasterFile.xml";

		public const string SyncServiceName = "NormeRex.Security.SyncService";

		private const string AssayDataUsername = "MAD Assay Data";
		private const string AssayDataPassword = "<assay-data-account-password>";
		private const string SecurityServiceUsername = "MAD Security";
		private const string SecurityServicePassword = "<security-account-password>";
		private const string AnonymousAccountUserName = "MAD Autologin";
		private const string DefaultSecurityGroupName = "NormeRexDesktopUsers";
		private const string DefaultExcelProtectionPassword = "<default-excel-protection-password>";
		private const string ApplicationDataPath = @"C:\ProgramData\NormeRex\NormeRex Desktop ES";
		private const string UserDefaultLocationString = "<UserDefault>";

		/// <summary>
		/// These names serve two purposes. They are the keep-list when CopySecurityData clears the
		/// security folder, and each one is the suffix of the embedded resource it is reseeded
		/// from.
		/// </summary>
		private static readonly string[] SecurityFilesNames = new[]
		{
			AuditTrailMasterFileName,
			LoginLogMasterFileName,

			// Do not change order of next 4 lines because AuthorisationGroups.xml depends on AuthorisationDefinitions.xml
			AuthorisationDefinitionsFileName,
			AuthorisationGroupsFileName,

			UsersConfigFileName,
			SecurityConfigFileName
		};

		private static readonly SymmetryStringEncryptor Encryptor = new SymmetryStringEncryptor();

		/// <summary>
		/// Used for each WaitForStatus call, so bringing the sync service up can wait up to 10
		/// seconds for the stop and another 10 for the start.
		/// </summary>
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

		public static SecurityConfiguration CurrentSecurityConfiguration
		{
			get
			{
				// This is null when MAD.config is absent, and every read below uses
				// null-conditional access so that case falls back to defaults.
				Configuration config = GetConfiguration();
				Users users = NormeRexObjectSerializer.DeserializeFile<Users>(GetNewPath(UsersConfigFileName));

				bool useAnonymousAccount;
				// A missing key, a missing file or any text other than "true"/"false" makes
				// TryParse fail, so the autologin account defaults to on.
				if (!bool.TryParse(config?.AppSettings.GetValueOrDefault("UseAutologinAccount"), out useAnonymousAccount))
					useAnonymousAccount = true;

				// The autologin group is taken from the Users.xml entry whose name matches the
				// autologin account, ignoring case. It is null when there is no such entry or no
				// file.
				UsersUser group = users?.User?.FirstOrDefault(user => string.Equals(user.UserName, AnonymousAccountUserName, StringComparison.OrdinalIgnoreCase));

				// AuthenticationSystem is a flag set. LocalComputer is included unless Users.xml
				// explicitly specifies local management as false. ActiveDirectory is included only
				// when domain management is both specified and true. A missing Users.xml, or one
				// with neither flag specified, yields LocalComputer alone.
				return new SecurityConfiguration
				{
					Enable = Registry.IsEnabled,
					DataRootFolder = Registry.ProtectedDataFolder,
					SecureFileProtection = Registry.SecureFileProtection,
					WindowsAccountRoutine = Registry.WindowsAccountRoutine,

					UseReportProtection = Registry.UseReportProtection,
					ExcelProtectionPassword = GetCurrentPassword(),
					WordProtectReportElementsOnly = Registry.WordProtectReportElementsOnly,
					UseApprovedImportFolder = Registry.UseApprovedImportFolder,
					ApprovedImportFolder = Registry.ApprovedImportFolder,

					AuthenticationDomain = users?.UserDomain,
					AuthenticationSystem = (users?.UserManagementLocalSpecified != true || users.UserManagementLocal ? AuthenticationContext.LocalComputer : 0) | ((users?.UserManagementDomainSpecified ?? false) && users.UserManagementDomain ? AuthenticationContext.ActiveDirectory : 0),
					GroupSecurityUsers = users?.WindowsGroup ?? DefaultSecurityGroupName,

					AuthenticationMethod = GetAuthenticationMethod(config),
					UseAnonymousAccount = useAnonymousAccount,
					AnonymousAccountGroup = group?.Group
				};
			}
		}

		/// <summary>
		/// The registry holds the password encrypted with Encryptor. A missing value, or one that
		/// fails to decrypt, falls back to the default password after logging, so callers never get
		/// an exception from here.
		/// </summary>
		private static string GetCurrentPassword()
		{
			if (Registry.ExcelProtectionPassword == null)
				return DefaultExcelProtectionPassword;

			try
			{
				return Encryptor.Decrypt(Registry.ExcelProtectionPassword);
			}
			catch (Exception exception)
			{
				Logger.Write.Error("Unable to decrypt current Excel protection password.", exception);
				return DefaultExcelProtectionPassword;
			}
		}

		/// <summary>
		/// Returns the registry value only when Users.xml names a Windows group, and null when that
		/// group is null or empty.
		/// </summary>
		public static string WindowsAccountRoutine
		{
			get
			{
				string windowsGroup = NormeRexObjectSerializer.DeserializeFile<Users>(GetNewPath(UsersConfigFileName)).WindowsGroup;
				if (string.IsNullOrEmpty(windowsGroup))
					return null;

				return Registry.WindowsAccountRoutine;
			}
		}

		/// <summary>
		/// This is true only when the manager data folder exists and directly contains at least one
		/// file; subfolders alone do not count.
		/// </summary>
		public static bool IsManagerDataExists => Directory.Exists(EnhancedSecuritySettings.ProtectedSecurityManagerDataFolder) && Directory.EnumerateFiles(EnhancedSecuritySettings.ProtectedSecurityManagerDataFolder).Any();

		/// <summary>
		/// Re-reads MAD.config on every access, so it reflects the last SetSettings save.
		/// </summary>
		public static AuthenticationMethod AuthenticationMethod => GetAuthenticationMethod(GetConfiguration());

		public static void Configure(SecurityConfiguration securityConfiguration, IAssayDataFolder assayDataFolder)
		{
			SecurityManagerClient manager = SecurityManagerClient.CreateDefaultSecurityManagerClient(secure: false, checkSecuritySystemStatus: true);

			// Disabling while security is already off returns early, leaving the sync service and
			// registry untouched.
			if (!securityConfiguration.Enable && !manager.IsEnabled)
				return;

			if (securityConfiguration.Enable)
				ConfigureSecurity(securityConfiguration, assayDataFolder);
			else
			{
				// On disable, the unlock file is written before the manager flag is cleared.
				RestartApp.WriteUnlockFile();
				manager.IsEnabled = false;
			}

			// The sync service should run only for Active Directory authentication with security
			// enabled; every other combination leaves it stopped.
			bool expectedSyncServiceState = securityConfiguration.AuthenticationMethod == AuthenticationMethod.ActiveDirectory && securityConfiguration.Enable;
			// This runs after ConfigureSecurity has already completed, so a failure here reports
			// an error even though the security files were updated.
			if (!TryConfigureSyncService(expectedSyncServiceState))
				throw new Exception("Unable to configure an authentication service.");

			// The registry records the service state only after TryConfigureSyncService reports
			// success.
			Registry.SyncServiceRunningState = expectedSyncServiceState;
		}

		/// <summary>
		/// A running or starting service is always stopped first. When the service is expected to
		/// run, the method waits for Stopped and then starts it again, so an enabled configuration
		/// always leaves a freshly restarted service. Any exception, including one for a service
		/// that is not installed, is logged and returns false.
		/// </summary>
		private static bool TryConfigureSyncService(bool expectedSyncServiceState)
		{
			Logger.Write.Debug($"TryConfigureSyncService(expectedSyncServiceState: {expectedSyncServiceState})");
			try
			{
				ServiceController syncService = new ServiceController(SyncServiceName);
				if (syncService.Status == ServiceControllerStatus.Running || syncService.Status == ServiceControllerStatus.StartPending)
					syncService.Stop();

				// When the service should stay off, this returns without waiting for the stop to
				// finish.
				if (!expectedSyncServiceState)
					return true;

				syncService.WaitForStatus(ServiceControllerStatus.Stopped, Timeout);
				syncService.Start();
				syncService.WaitForStatus(ServiceControllerStatus.Running, Timeout);
				return true;
			}
			catch (Exception exception)
			{
				Logger.Write.Error("Problem occurred while configuring sync service.", exception);
				return false;
			}
		}

		private static void ConfigureSecurity(SecurityConfiguration newSecurityConfiguration, IAssayDataFolder assayDataFolder)
		{
			// The old settings are captured before anything changes, because the restore path and
			// the data-root comparison below need the prior values.
			SecurityConfiguration oldSecurityConfiguration = CurrentSecurityConfiguration;

			// The service accounts must exist before ConfigureActiveDirectoryAndMadFileSecurity,
			// which throws if the assay data user is missing. They are also needed before the
			// serializer impersonates the security account.
			TryConfigureServiceAccount();

			if (newSecurityConfiguration.AuthenticationMethod == AuthenticationMethod.ActiveDirectory)
			{
				ConfigureWindows(newSecurityConfiguration.GroupSecurityUsers, newSecurityConfiguration.AddCurrentUserToGroup);

				// Active Directory mode overrides the caller's choices with forced protection and
				// the protected parent folder. These mutated values are what later reach the
				// registry.
				newSecurityConfiguration.SecureFileProtection = true;
				newSecurityConfiguration.DataRootFolder = EnhancedSecuritySettings.ProtectedParentDataFolder;
			}

			TryCreateNewSecurityRootFolderIfNeed(newSecurityConfiguration.DataRootFolder);

			// This returns false only when ApplicationDataPath does not exist. A failed backup
			// throws before any file is touched.
			bool backup = BackupCurrentSecurityConfiguration();
			try
			{
				ConfigureActiveDirectoryAndMadFileSecurity(newSecurityConfiguration);

				ProtectedFileSerializer protectedFileSerializer = ProtectedFileSerializer.Create(EnhancedSecuritySettings.ProtectedSecurityManagerDataFolder, new ImpersonationAccount(SecurityServiceUsername, SecurityServicePassword));
				// Unless existing data is kept, the security folder is reset to the embedded
				// default files.
				if (!newSecurityConfiguration.UseExistingSecurityData)
					CopySecurityData(protectedFileSerializer);

				// "<UserDefault>" marks "no custom location". A real path initialises the assay
				// folder with it. Switching from a real path to the default marks the data root as
				// unconfigured.
				if (!IsNothingLocation(newSecurityConfiguration.DataRootFolder))
					assayDataFolder.Init(newSecurityConfiguration.DataRootFolder);
				else if (!IsNothingLocation(oldSecurityConfiguration.DataRootFolder))
					NormeRexDesktopVariables.IsDataRootConfigured = false;

				ConfigureUsers(newSecurityConfiguration, protectedFileSerializer);

				SetSettings(newSecurityConfiguration, protectedFileSerializer);
			}
			catch (Exception)
			{
				// The backup is restored before the original exception is rethrown; restore errors
				// are only logged.
				if (backup)
					RestoreSecurityData(oldSecurityConfiguration);

				throw;
			}
			finally
			{
				// The backup copy is removed on both success and failure, and a failed delete is
				// only logged.
				if (backup)
					DeleteSecurityFolder(EnhancedSecuritySettings.SecurityRootDataFolderBackup);
			}

			// The registry and the lock file are written only after every file change has
			// succeeded, so a failure leaves them at their old values.
			SetRegistrySettings(newSecurityConfiguration);
			RestartApp.WriteLockFile();
		}

		private static void ConfigureActiveDirectoryAndMadFileSecurity(SecurityConfiguration newSecurityConfiguration)
		{
			// The assay data account must already exist locally, which TryConfigureServiceAccount
			// ensures during a normal configure.
			UserPrincipal serviceUser = WinUsers.GetUser(WinContext.LocalContext, AssayDataUsername);

			if (serviceUser == null)
				throw new ArgumentException($"User: {AssayDataUsername} does not exist.");

			string windowsGroup;
			bool addFullControl;
			// In Active Directory mode the routine account must exist locally and must not be an
			// administrator; it then receives full control. Other modes use the built-in Users
			// group, looked up by its well-known SID, with non-inherited permissions instead.
			if (newSecurityConfiguration.AuthenticationMethod == AuthenticationMethod.ActiveDirectory)
			{
				UserPrincipal securityUser = WinUsers.GetUser(WinContext.LocalContext, newSecurityConfiguration.WindowsAccountRoutine);
				if (securityUser == null)
					throw new ArgumentException($"User: {newSecurityConfiguration.WindowsAccountRoutine} does not exist.");

				if (WinUsers.IsWinAdmin(securityUser))
					throw new ArgumentException($"User: {newSecurityConfiguration.WindowsAccountRoutine} is an administrator account.");

				windowsGroup = newSecurityConfiguration.WindowsAccountRoutine;
				addFullControl = true;
			}
			else
			{
				GroupPrincipal group = WinGroups.GetGroup(WellKnownSidType.BuiltinUsersSid);
				windowsGroup = group?.Name;
				addFullControl = false;
			}

			TryUpdateSecurityManagerRootData();

			if (newSecurityConfiguration.SecureFileProtection)
				SetSecureFileProtection(newSecurityConfiguration.DataRootFolder, windowsGroup, addFullControl);

			// The current identity gets full control of the application data folder whether or not
			// file protection is on.
			FolderProtection.AddFullControlToFolder(ApplicationDataPath, WinUsers.CurrentIdentityName);
		}

		/// <summary>
		/// Gives the manager data folder non-inherited permissions for the security service account
		/// and the built-in Users group.
		/// </summary>
		private static void TryUpdateSecurityManagerRootData()
		{
			string managerDataFolder = EnhancedSecuritySettings.ProtectedSecurityManagerDataFolder;
			const string identity = SecurityServiceUsername;
			GroupPrincipal group = WinGroups.GetGroup(WellKnownSidType.BuiltinUsersSid);
			string windowsGroup = group?.Name;
			FolderProtection.SetupNonInheritedPermissionsForIdentities(managerDataFolder, identity, windowsGroup);
		}

		/// <summary>
		/// This only validates the path and throws on an invalid one. No directory is created here,
		/// and the "&lt;UserDefault&gt;" marker skips validation.
		/// </summary>
		private static void TryCreateNewSecurityRootFolderIfNeed(string newSecurityManagerRootDataFolder)
		{
			if (IsNothingLocation(newSecurityManagerRootDataFolder))
			{
				return;
			}

			string errorMessage;
			if (!FilePathHelper.TryValidateFilePath(newSecurityManagerRootDataFolder, false, true, out errorMessage))
				throw new ArgumentException($"Selected data root path {newSecurityManagerRootDataFolder} is invalid. {errorMessage}");
		}

		/// <summary>
		/// With full control, the assay data account and the group protect the folder, and the
		/// group can read the Reports subfolder. Otherwise the folder gets non-inherited
		/// permissions. In both cases the current identity keeps full control.
		/// </summary>
		private static void SetSecureFileProtection(string map, string windowsGroup, bool addFullControl)
		{
			if (IsNothingLocation(map))
				return;

			try
			{
				if (addFullControl)
				{
					FolderProtection.ProtectFolder(map, AssayDataUsername, windowsGroup, true);
					FolderProtection.AddReadPermissionToFolder(Path.Combine(map, "Reports"), windowsGroup);
				}
				else
				{
					FolderProtection.SetupNonInheritedPermissionsForIdentities(map, AssayDataUsername, windowsGroup);
				}

				FolderProtection.AddFullControlToFolder(map, WinUsers.CurrentIdentityName);
			}
			catch (Exception exception)
			{
				Logger.Write.Error(exception);
				// The original exception is logged but not attached, so callers see only this
				// user-facing message.
				throw new ArgumentException
				(
					$"It is not possible to apply Secure File Protection on files stored at {map}. " +
					"(Please remove this option or select a different shared folder location.)"
				);
			}
		}

		/// <summary>
		/// The comparison ignores case, so "&lt;userdefault&gt;" matches too. A null location
		/// throws NullReferenceException.
		/// </summary>
		private static bool IsNothingLocation(string location) => location.Equals(UserDefaultLocationString, StringComparison.OrdinalIgnoreCase);

		private static bool BackupCurrentSecurityConfiguration()
		{
			if (!Directory.Exists(ApplicationDataPath))
				return false;

			try
			{
				// Full control is granted first so every file can be read while cloning.
				AddCurrentUserFullControlToFolder(ApplicationDataPath);
				CloneDirectory(ApplicationDataPath, EnhancedSecuritySettings.SecurityRootDataFolderBackup);
				return true;
			}
			catch (Exception exception)
			{
				Logger.Write.Error("Backup Secure backup failed.", exception);
				throw new InvalidOperationException("Unable to backup current security configuration. Please make sure the configuration files or folders are not locked and try again.");
			}
		}

		/// <summary>
		/// The live folder is replaced with the backup, and folder permissions are then reapplied
		/// from the old configuration. Failures are only logged, so the caller's rethrow of the
		/// original error still happens.
		/// </summary>
		private static void RestoreSecurityData(SecurityConfiguration oldSecurityConfiguration)
		{
			try
			{
				AddCurrentUserFullControlToFolder(ApplicationDataPath);
				DeleteSecurityFolder(ApplicationDataPath);
				CloneDirectory(EnhancedSecuritySettings.SecurityRootDataFolderBackup, ApplicationDataPath);
				ConfigureActiveDirectoryAndMadFileSecurity(oldSecurityConfiguration);
			}
			catch (Exception exception)
			{
				Logger.Write.Error("Unable to restore security folder configuration. Some settings might be lost", exception);
			}
		}

		private static void DeleteSecurityFolder(string folder)
		{
			Logger.Write.Debug($"Protected folder {folder} will be deleted.");
			try
			{
				DeleteRecursive(folder);
			}
			catch (Exception exception)
			{
				Logger.Write.Error($"Unable to delete folder {folder}.", exception);
			}
		}

		/// <summary>
		/// Deletes depth-first: subdirectories, then files, then the now-empty folder itself.
		/// </summary>
		private static void DeleteRecursive(string path)
		{
			if (!Directory.Exists(path))
				return;

			string[] directories = Directory.GetDirectories(path);
			for (int i = 0; i < directories.Length; i++)
				DeleteRecursive(directories[i]);

			string[] files = Directory.GetFiles(path);
			for (int i = 0; i < files.Length; i++)
				DeleteFile(files[i]);
			// We have to set up proper permission before removing the file because previous behaviour could generate a folder with odd permission
			// This behaviour made the old app folder was not possible to be accessed by a regular user.
			AddCurrentUserFullControlToFolder(path);

			// This non-recursive Delete succeeds only because every child was removed above.
			Directory.Delete(path);
		}

		private static void DeleteFile(string path)
		{
			FileAttributes attributes = File.GetAttributes(path);
			// ReadOnly is toggled off by XOR only when it is set, since XOR on a clear bit would
			// turn it on instead.
			if ((attributes & FileAttributes.ReadOnly) > 0)
			{
				File.SetAttributes(path, attributes ^ FileAttributes.ReadOnly);
			}

			FolderProtection.AddCurrentUserFullControlToFile(path);
			File.Delete(path);
		}

		private static void AddCurrentUserFullControlToFolder(string folder)
		{
			FolderProtection.AddFullControlToFolder(folder, WinUsers.CurrentIdentityName, WinUsers.CurrentUser.Sid);
		}

		/// <summary>
		/// A missing source does nothing. An existing destination is deleted first so stale files
		/// cannot survive. Files are copied with overwrite, and subfolders are cloned recursively.
		/// </summary>
		private static void CloneDirectory(string sourceRootFolder, string newSecurityManagerRootData)
		{
			if (!Directory.Exists(sourceRootFolder))
				return;

			if (Directory.Exists(newSecurityManagerRootData))
				DeleteSecurityFolder(newSecurityManagerRootData);

			DirectoryInfo createDirectory = Directory.CreateDirectory(newSecurityManagerRootData);

			foreach (string oldSecurityRootFile in Directory.EnumerateFiles(sourceRootFolder))
			{
				string newSecurityRootFile = Path.Combine(newSecurityManagerRootData, Path.GetFileName(oldSecurityRootFile));
				File.Copy(oldSecurityRootFile, newSecurityRootFile, true);
			}

			foreach (string oldSubdirectoryPath in Directory.EnumerateDirectories(sourceRootFolder))
			{
				string newSubdirectoryPath = Path.Combine(newSecurityManagerRootData, Path.GetFileName(oldSubdirectoryPath));
				CloneDirectory(oldSubdirectoryPath, newSubdirectoryPath);
			}
		}

		private static void CopySecurityData(ProtectedFileSerializer protectedFileSerializer)
		{
			string securityFolder = EnhancedSecuritySettings.ProtectedSecurityManagerDataFolder;
			if (!Directory.Exists(securityFolder))
				Directory.CreateDirectory(securityFolder);

			Logger.Write.Debug($"Security folder exists:{Directory.Exists(securityFolder)}");
			// Files not on the keep-list are deleted and every subdirectory is removed
			// recursively. Kept files are overwritten by the loop below.
			Directory.EnumerateFiles(securityFolder).Where(file => !SecurityFilesNames.Contains(Path.GetFileName(file), StringComparer.OrdinalIgnoreCase)).ToList().ForEach(DeleteFile);
			Directory.EnumerateDirectories(securityFolder).ToList().ForEach(directory => Directory.Delete(directory, true));

			foreach (string securityFileName in SecurityFilesNames)
			{
				Logger.Write.Debug($"Copying config file :{securityFileName}");
				// The resource name is the Assets namespace followed by the file name, for example
				// NormeRex.Desktop.Security.Assets.Users.xml.
				using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"NormeRex.Desktop.Security.Assets.{securityFileName}"))
				{
					Logger.Write.Debug($"Config file resourse is null:{manifestResourceStream == null}");
					string securityDataFile = Path.Combine(securityFolder, securityFileName);
					// The write runs through the serializer's impersonation. FileMode.Create
					// truncates before the null check, so a missing resource leaves an empty
					// target file.
					protectedFileSerializer.ImpersonateFileAction(delegate(string targetPath, Stream sourceStream)
					{
						using (FileStream fileStream = new FileStream(targetPath, FileMode.Create, FileAccess.ReadWrite))
						{
							if (sourceStream == null)
								return;

							sourceStream.CopyTo(fileStream);
						}
					}, securityDataFile, manifestResourceStream);
					Logger.Write.Debug($"Target config file exists:{File.Exists(securityDataFile)}");
				}
			}
		}

		private static void ConfigureUsers(SecurityConfiguration securityConfiguration, ProtectedFileSerializer protectedFileSerializer)
		{
			string usersFile = GetNewPath(UsersConfigFileName);

			// A missing file is only logged; reading still proceeds below.
			if (!File.Exists(usersFile))
			{
				Logger.Write.Debug("Config file does not exist.");
			}

			Users users;
			try
			{
				users = NormeRexObjectSerializer.DeserializeFile<Users>(usersFile);
			}
			catch (Exception)
			{
				// Any read failure becomes this XmlException, and the original exception is
				// dropped.
				throw new XmlException("Can't read users config because Users.xml file is corrupted.");
			}

			// The Windows group is kept only for Active Directory authentication and cleared
			// otherwise.
			users.WindowsGroup = securityConfiguration.AuthenticationMethod == AuthenticationMethod.ActiveDirectory ? securityConfiguration.GroupSecurityUsers : null;
			users.UserManagementLocalSpecified = true;
			users.UserManagementLocal = securityConfiguration.AuthenticationSystem.HasFlag(AuthenticationContext.LocalComputer);

			// Both the domain flag and its Specified companion are set to the ActiveDirectory bit.
			// Local management is always marked as specified. CurrentSecurityConfiguration reads
			// these flags back.
			users.UserManagementDomain = users.UserManagementDomainSpecified = securityConfiguration.AuthenticationSystem.HasFlag(AuthenticationContext.ActiveDirectory);
			users.UserDomain = users.UserManagementDomain ? securityConfiguration.AuthenticationDomain : null;

			// For MYA, or when asked, the current identity is found ignoring case or appended,
			// then made the unrestricted local system administrator.
			if (securityConfiguration.AuthenticationMethod == AuthenticationMethod.MYA || securityConfiguration.AddCurrentUserToGroup)
			{
				var currentIdentityName = WinUsers.CurrentIdentityName;
				var currentUserName = WinUsers.CurrentUserName;
				var user = users.User.FirstOrDefault(existingUser => string.Equals(existingUser.UserName, currentIdentityName, StringComparison.OrdinalIgnoreCase));
				if (user == null)
				{
					user = new UsersUser
					{
						UserName = currentIdentityName,
						Enabled = true,
						FullName = currentUserName,
						Locked = false,
						PasswordHistory = new string[] {}
					};
					users.User = users.User.Union(new[] { user }).ToArray();
				}

				user.Group = "Unrestricted";
				user.Level = UsersUserLevel.LocalSystemAdmin;
				users.LocalSysAdmin = currentIdentityName;
			}

			// The autologin account is created or updated only in Active Directory mode; other
			// modes leave any existing entry as it is.
			if (securityConfiguration.UseAnonymousAccount)
			{
				if (securityConfiguration.AuthenticationMethod == AuthenticationMethod.ActiveDirectory)
				{
					const string userName = AnonymousAccountUserName;
					const string fullName = AnonymousAccountUserName;
					// This lookup is case-sensitive, unlike the case-insensitive one in
					// CurrentSecurityConfiguration.
					var user = users.User.FirstOrDefault(existingUser => existingUser.UserName == userName);
					if (user == null)
					{
						user = new UsersUser
						{
							UserName = userName,
							Enabled = true,
							FullName = fullName,
							Locked = false,
							PasswordHistory = new string[] {}
						};
						users.User = users.User.Union(new[] { user }).ToArray();
					}

					user.Group = securityConfiguration.AnonymousAccountGroup;
					user.Level = UsersUserLevel.Client;
				}
			}

			// Written through the serializer bound to the security service account.
			protectedFileSerializer.Serialize(usersFile, users);
		}

		private static string GetNewPath(string fileName) => Path.Combine(EnhancedSecuritySettings.ProtectedSecurityManagerDataFolder, fileName);

		private static void ConfigureWindows(string groupName, bool addCurrentUser = false)
		{
			Logger.Write.Debug($"Get or create group {groupName}");
			// Creates the group if it is absent. The current user is added only when requested.
			GroupPrincipal group = WinGroups.GetOrCreateGroup(groupName);
			if (addCurrentUser)
			{
				Logger.Write.Debug($"Add {WinUsers.CurrentUser.Name} to {groupName} group.");
				WinGroups.AddUser(group, WinUsers.CurrentUser);
			}
		}

		/// <summary>
		/// Ensures both local service accounts exist and belong to the internal security group.
		/// Existing accounts are reused.
		/// </summary>
		private static void TryConfigureServiceAccount()
		{
			Logger.Write.Debug("Get or create impersonation service credentials.");
			GroupPrincipal internalSecurityGroup = WinGroups.GetOrCreateGroup("MAD Internal Security");
			string assayDataFullName = "NormeRex Assay Data Account";
			string securityFullName = "NormeRex Security Data Account";
			UserPrincipal assayDataAccount = WinUsers.GetOrCreateNewUser(WinContext.LocalContext, AssayDataUsername, AssayDataPassword, assayDataFullName);
			WinGroups.AddUser(internalSecurityGroup, assayDataAccount);
			UserPrincipal securityDataAccount = WinUsers.GetOrCreateNewUser(WinContext.LocalContext, SecurityServiceUsername, SecurityServicePassword, securityFullName);
			WinGroups.AddUser(internalSecurityGroup, securityDataAccount);
		}

		private static void SetRegistrySettings(SecurityConfiguration securityConfiguration)
		{
			Registry.IsEnabled = securityConfiguration.Enable;

			if (securityConfiguration.AuthenticationMethod == AuthenticationMethod.ActiveDirectory)
				Registry.WindowsAccountRoutine = securityConfiguration.WindowsAccountRoutine;

			Registry.ProtectedDataFolder = securityConfiguration.DataRootFolder;
			Registry.SecureFileProtection = securityConfiguration.SecureFileProtection;

			Registry.UseReportProtection = securityConfiguration.UseReportProtection;
			// The password and the Word option are written only when report protection is on;
			// otherwise their previous registry values remain.
			if (securityConfiguration.UseReportProtection)
			{
				// Stored encrypted, and decrypted again by GetCurrentPassword.
				Registry.ExcelProtectionPassword = Encryptor.Encrypt(securityConfiguration.ExcelProtectionPassword);
				Registry.WordProtectReportElementsOnly = securityConfiguration.WordProtectReportElementsOnly;
			}

			bool useApprovedImportFolder = securityConfiguration.UseApprovedImportFolder;
			Registry.UseApprovedImportFolder = useApprovedImportFolder;
			// Turning the option off stores an empty string rather than keeping the old folder.
			Registry.ApprovedImportFolder = useApprovedImportFolder ? securityConfiguration.ApprovedImportFolder : string.Empty;
		}

		private static void SetSettings(SecurityConfiguration securityConfiguration, ProtectedFileSerializer protectedFileSerializer)
		{
			string configPath = GetNewPath(SecurityConfigFileName);
			Configuration security = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configPath }, ConfigurationUserLevel.None);

			// The assembly and class for the chosen method come from the plugin table.
			// GetAuthenticationMethod later maps the class name back to the method.
			AddOrUpdateConfigValue(security.AppSettings, "AuthenticationAssembly", EnhancedSecuritySettings.AuthenticationPlugins[securityConfiguration.AuthenticationMethod].AssemblyName);
			AddOrUpdateConfigValue(security.AppSettings, "AuthenticationClass", EnhancedSecuritySettings.AuthenticationPlugins[securityConfiguration.AuthenticationMethod].ClassName);

			// Non-Active Directory methods write the default ModuleAddress's members, clearing any
			// delegated plugin.
			ModuleAddress delegatedAuthentication = securityConfiguration.AuthenticationMethod == AuthenticationMethod.ActiveDirectory ? EnhancedSecuritySettings.DelegatedAuthenticationPlugin : default(ModuleAddress);
			AddOrUpdateConfigValue(security.AppSettings, "DelegatedAuthenticationAssembly", delegatedAuthentication.AssemblyName);
			AddOrUpdateConfigValue(security.AppSettings, "DelegatedAuthenticationClass", delegatedAuthentication.ClassName);

			// The value is written as "True"/"False", which bool.TryParse in
			// CurrentSecurityConfiguration reads back.
			AddOrUpdateConfigValue(security.AppSettings, "UseAutologinAccount", securityConfiguration.UseAnonymousAccount.ToString());

			AddOrUpdateConfigValue(security.AppSettings, "AutologinUserName", AnonymousAccountUserName);

			// The save runs under impersonation; the lambda ignores its path argument and saves to
			// the mapped file.
			protectedFileSerializer.ImpersonateFileAction(path => security.Save(), configPath);
		}

		private static void AddOrUpdateConfigValue(AppSettingsSection settings, string key, string value)
		{
			KeyValueConfigurationElement element = settings.Settings[key];
			if (element != null)
			{
				element.Value = value;
			}
			else
			{
				settings.Settings.Add(key, value);
			}
		}

		/// <summary>
		/// Returns the default when the section is null or the key is absent.
		/// </summary>
		private static string GetValueOrDefault(this AppSettingsSection settings, string key, string defaultValue = null) => settings?.Settings[key]?.Value ?? defaultValue;

		/// <summary>
		/// Returns null when MAD.config is absent, which callers treat as "use defaults".
		/// </summary>
		private static Configuration GetConfiguration()
		{
			string configPath = GetNewPath(SecurityConfigFileName);
			if (!File.Exists(configPath))
				return null;

			Configuration security = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configPath }, ConfigurationUserLevel.None);
			return security;
		}

		private static AuthenticationMethod GetAuthenticationMethod(Configuration securityConfiguration)
		{
			string value = securityConfiguration?.AppSettings.GetValueOrDefault("AuthenticationClass");
			// This is a reverse lookup by class name, ignoring case. When nothing matches, for
			// example when there is no MAD.config, FirstOrDefault yields a default pair and so the
			// enum's default value.
			return EnhancedSecuritySettings.AuthenticationPlugins.FirstOrDefault(plugin => string.Equals(plugin.Value.ClassName, value, StringComparison.OrdinalIgnoreCase)).Key;
		}
	}
}
