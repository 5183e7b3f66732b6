/*
 * Writes a security configuration into registry settings. Write stores the configuration and then,
 * in turn, sets enablement, the schema version, the routine account, the data folder, report
 * protection, the approved import folder, signatures, data certification, autologin and the
 * internal account passwords. Dependent settings take effect only when their parent feature is on;
 * otherwise flags are false, credential strings fall back to empty and logon types to Interactive,
 * so a disabled feature overwrites the earlier values. Internal account passwords are the
 * exception and are left alone when default.
 */
using JetBrains.Annotations;
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Interfaces;
using NormeRex.PlugIns;
using System;

namespace NormeRex.Security.Files
{
  public class RegistryConfigurationWriter
  {
    /// <summary>
    /// SetConfigVersion formats this with ToString(2), so only major and minor are written, giving
    /// 10.0.
    /// </summary>
    private static readonly Version RegistrySchemaVersion = new Version(10, 0);
    
    public RegistryConfigurationWriter(
      [NotNull] IRegistrySettings registry, IWinUsers winUsers)       
    {
      Registry = registry ?? throw new ArgumentNullException(nameof(registry));
      WinUsers = winUsers ?? throw new ArgumentNullException(nameof(winUsers));
    }
    
    #region Private properties

    private IRegistrySettings Registry { get; }
    private IWinUsers WinUsers { get; }
    private SecurityConfiguration Configuration { get; set; }
    
    #endregion

    public void Write(SecurityConfiguration configuration)
    {
      Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
      
      SetEnabled();
      SetConfigVersion();
      WriteAuthentication();
      WriteProtectedDataFolder();
      WriteReportProtection();
      WriteApprovedImportFolder();
      WriteElectronicSignatures();
      WriteDataCertification();
      WriteAutologin();
      WriteInternalAccounts();
    }

    private void WriteInternalAccounts()
    {
      var accounts = Configuration.InternalAccounts;
      // A default password is not written, so whatever the registry already holds for that account
      // is left unchanged.
      if (!accounts.IsDataAccountPasswordDefault)
        Registry.InternalDataAccountPassword = accounts.DataAccountPassword;

      if (!accounts.IsManagerAccountPasswordDefault)
        Registry.InternalManagerAccountPassword = accounts.ManagerAccountPassword;
    }

    #region Private methods

    private void WriteAuthentication()
    {
      var userName = Configuration.Authentication.RoutineAccount;
      // The SID is stored when GetUserSid returns one; when it returns null, the plain account
      // name is stored instead.
      Registry.WindowsAccountRoutine = WinUsers.GetUserSid(userName) ?? userName;
    }

    private void WriteProtectedDataFolder()
    {
      Registry.ProtectedDataFolder = Configuration.DataFolder.Path;
      Registry.SecureFileProtection = Configuration.DataFolder.IsProtected;
      WriteDataFolderCredentials();
    }

    private void WriteDataFolderCredentials()
    {
      // Custom credentials count only for a protected folder: with protection off, the username,
      // password and domain become empty and the logon type Interactive, even if
      // UseCustomCredentials is true.
      var useCustomCredentials = 
        Configuration.DataFolder.IsProtected && Configuration.DataFolder.UseCustomCredentials;
      Registry.UseCustomAssayDataFolderCredentials = useCustomCredentials;
      Registry.AssayDataFolderUsername = WithCredentialsOrDefault(Configuration.DataFolder.Username, useCustomCredentials);
      Registry.AssayDataFolderPassword = WithCredentialsOrDefault(Configuration.DataFolder.Password, useCustomCredentials);
      Registry.AssayDataFolderDomain = WithCredentialsOrDefault(Configuration.DataFolder.Domain, useCustomCredentials);
      // The cast stores the numeric value of the logon type enum.
      Registry.AssayDataFolderLogonType = (int)WithCredentialsOrDefault(Configuration.DataFolder.LogonType, useCustomCredentials);
    }

    private void WriteReportProtection()
    {
      var reportProtection = Configuration.ReportProtection;
      Registry.UseReportProtection = reportProtection.Enabled;
      // With protection off, the Excel password is blanked and WordProtectReportElementsOnly is
      // forced false.
      Registry.ExcelProtectionPassword = reportProtection.Enabled ? reportProtection.Password : string.Empty;
      Registry.WordProtectReportElementsOnly = 
        reportProtection.Enabled && reportProtection.WordProtectReportElementsOnly;
    }

    private void WriteElectronicSignatures()
    {
      var signatures = Configuration.Signatures;
      Registry.UseElectronicSignatures = signatures.Enabled;
      // With signatures off, the validity requirement is forced false whatever the configuration
      // holds.
      Registry.SignatureRequiresSignerToRemainValid = signatures.Enabled && signatures.SignatureRequiresSignerToRemainValid;
    }

    private void WriteApprovedImportFolder()
    {
      var approvedImport = Configuration.ApprovedImport;
      var useApprovedImportFolder = approvedImport.Enabled;
      Registry.UseApprovedImportFolder = useApprovedImportFolder;
      // The credential helper is reused for the folder path, so a disabled feature or an empty
      // path stores an empty string.
      Registry.ApprovedImportFolder = WithCredentialsOrDefault(approvedImport.Folder, useApprovedImportFolder);
      WriteApprovedFolderImpersonation();
    }

    private void WriteApprovedFolderImpersonation()
    {
      var approvedImport = Configuration.ApprovedImport;
      // Impersonation needs both the feature and UseImpersonation; for example, Enabled true with
      // UseImpersonation false writes false, empty username, password and domain, and Interactive.
      var useApprovedImportImpersonation = approvedImport.Enabled && approvedImport.UseImpersonation;
      Registry.UseApprovedImportFolderImpersonation = useApprovedImportImpersonation;
      Registry.ApprovedImportFolderUsername = WithCredentialsOrDefault(approvedImport.Username, useApprovedImportImpersonation);
      Registry.ApprovedImportFolderPassword = WithCredentialsOrDefault(approvedImport.Password, useApprovedImportImpersonation);
      Registry.ApprovedImportFolderDomain = WithCredentialsOrDefault(approvedImport.Domain, useApprovedImportImpersonation);
      Registry.ApprovedImportFolderLogonType = (int)WithCredentialsOrDefault(Configuration.ApprovedImport.LogonType, 
        useApprovedImportImpersonation);
    }

    private void WriteDataCertification()
    {
      Registry.DataCertificationMethod = (int)Configuration.DataCertification.Method;
    }

    private void WriteAutologin()
    {
      Registry.AutologinAnyWindowsAccount = Configuration.Autologin.AnyWindowsAccount;
    }
    
    private void SetEnabled()
    {
			Registry.IsEnabled = Configuration.Enable;
    }

    private void SetConfigVersion()
    {
      Registry.ConfigVersion = RegistrySchemaVersion.ToString(2);
    }

    /// <summary>
    /// Returns defaultValue when custom values are off or the value is null or empty; for example,
    /// ("admin", true) gives "admin", while ("", true) and ("admin", false) both give "".
    /// </summary>
    private string WithCredentialsOrDefault(string value, bool useCustomCredentials, string defaultValue = "")
    {
      return !useCustomCredentials || string.IsNullOrEmpty(value)
        ? defaultValue
        : value;
    }

    /// <summary>
    /// Unlike the string overload, the value is kept whenever custom use is on, since an enum value
    /// has no empty case.
    /// </summary>
    private LogonType WithCredentialsOrDefault(LogonType value, bool useCustomCredentials, 
      LogonType defaultValue = LogonType.Interactive)
    {
      return !useCustomCredentials
        ? defaultValue
        : value;
    }

    #endregion
  }
}
