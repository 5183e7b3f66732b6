/*
 * Edits the approved-import-folder part of the security setup configuration as one wizard step.
 * The constructor copies stored values into fields, hooks credential changes and declares
 * validation rules, so the step starts from saved settings. Property setters and credential events
 * re-run validation and refresh the Next state. A dialog lets the user test folder access under
 * the chosen account and write back its result. On Next, the settings are saved and the next step
 * depends on a license feature.
 */
#region Using Directives

using System;
using System.IO;
using GalaSoft.MvvmLight.CommandWpf;
using SecuritySetup;
using NormeRex;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Security;
using NormeRex.PlugIns.Validation;
using NormeRex.Constants;
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Helpers;

#endregion

namespace SecuritySetup;

internal class ImportFolderStep : ConfigurationStepViewModelBase
{
    #region Fields

    private readonly IConfigurationLocation configurationLocation;

    private string importFolder;
    private bool useApprovedImportFolder;
    private bool useImpersonation;
        
    private readonly RelayCommand testAccessCommand;
    private readonly CredentialsViewModel credentials = new();

    #endregion

    #region Constructors

    public ImportFolderStep(IDependencyContainer container)
        : base(container)
    {
        IsNextButtonAvailable = true;
        IsBackButtonAvailable = true;

        // The command is created before anything else because the ImportFolder setter calls
        // RaiseCanExecuteChanged on it.
        testAccessCommand = new RelayCommand(TestAccess, CanTestAccess);
        configurationLocation = container.Resolve<IConfigurationLocation>();

        // Runs before the CredentialsChanged subscription, so filling Credentials here does not
        // trigger OnCredentialsChanged.
        LoadConfiguration();

        Credentials.CredentialsChanged += OnCredentialsChanged;

        ValidationRulesDeclaration();
    }

    #endregion

    #region Properties

    private IConfigurationLocation ConfigurationLocation => configurationLocation;

    public string ImportFolder
    {
        get => importFolder;
        set
        {
            _ = Set(ref importFolder, value);
            UpdateCanMoveNext();
            TestAccessCommand.RaiseCanExecuteChanged();
        }
    }

    public bool UseApprovedImportFolder
    {
        get => useApprovedImportFolder;
        set
        {
            _ = Set(ref useApprovedImportFolder, value);
            // Every ImportFolder rule reads this flag, so ImportFolder is reported as changed too
            // and its errors get re-evaluated.
            RaisePropertyChanged("ImportFolder");
            UpdateCredentialsValidation();
            UpdateCanMoveNext();
        }
    }

    public bool UseImpersonation
    {
        get => useImpersonation;
        set
        {
            _ = Set(ref useImpersonation, value);
            UpdateCredentialsValidation();
        }
    }

    public CredentialsViewModel Credentials => credentials;

    public RelayCommand TestAccessCommand => testAccessCommand;
    #endregion

    #region Other Methods

    private void LoadConfiguration()
    {
        // Writes the fields directly instead of using the setters, so no Next-state or command
        // refresh happens during construction.
        importFolder = Configuration.ApprovedImport.Folder;
        useApprovedImportFolder = Configuration.ApprovedImport.Enabled;
        useImpersonation = Configuration.ApprovedImport.UseImpersonation;

        Credentials.Username = Configuration.ApprovedImport.Username;
        Credentials.Password = Configuration.ApprovedImport.Password;
        // A null or empty stored domain is shown as ".".
        Credentials.Domain = string.IsNullOrEmpty(Configuration.ApprovedImport.Domain) ? "." : Configuration.ApprovedImport.Domain;
        Credentials.SelectedLogonType = Configuration.ApprovedImport.LogonType;

        // A stored logon type outside the enum is replaced with Interactive.
        if (!Enum.IsDefined(typeof(LogonType), Configuration.ApprovedImport.LogonType))
        {
            Credentials.SelectedLogonType = LogonType.Interactive;
        }
    }

    private void OnCredentialsChanged()
    {
        RaisePropertyChanged("Credentials");
        UpdateCanMoveNext();
    }
    
    private void UpdateCredentialsValidation()
    {
        // Credential errors only count when the folder is enabled and impersonation is on;
        // otherwise validation is switched off.
        Credentials.IsValidationEnabled = UseApprovedImportFolder && UseImpersonation;
        Credentials.Validate();
        RaisePropertyChanged("Credentials");
    }

    private bool CanTestAccess()
    {
        return (object)this[nameof(ImportFolder)] == LastStringHolder.Value;
    }

    private void TestAccess()
    {
        FolderImpersonationDialog folderImpersonationDialog = Container.Resolve<FolderImpersonationDialog>();
        
        folderImpersonationDialog.FolderPath = ImportFolder;
        folderImpersonationDialog.ImpersonationSettings = Credentials.GetCurrent();

        // ShowDialog returns a nullable bool, so only an explicit true applies the results; false
        // and null both leave the step unchanged.
        var result = folderImpersonationDialog.ShowDialog(FindMainWindow());
        
        if (result != true)
        {
            return;
        }

        // Goes through the setter so validation, the Next state and the command all refresh for
        // the path the dialog returned.
        ImportFolder = folderImpersonationDialog.FolderPath;
        Credentials.Import(folderImpersonationDialog.ImpersonationSettings);
    }

    private void ValidationRulesDeclaration()
    {
        // In the first rule && binds tighter than ||, so it passes when the feature is off, or
        // when the path is non-blank and Paths.TryValidate accepts it. The remaining four rules
        // keep the folder from sitting inside, or above, the data root or the security
        // configuration folder.
        AddRule(
            () => ImportFolder,
            new ValidationRule(
                () =>
                    !UseApprovedImportFolder || !string.IsNullOrWhiteSpace(ImportFolder) &&
                    Paths.TryValidate(ImportFolder, false, false, out _),
                () => "Please provide a valid approved folder path"),
                
            new ValidationRule(() => !UseApprovedImportFolder ||
                                     IsOutside(ImportFolder, UsersDataRootFilePath),
                () => "The approved folder must not be located inside the Data Root folder"),

            new ValidationRule(() => !UseApprovedImportFolder ||
                                     IsOutside(UsersDataRootFilePath, ImportFolder),
                () => "The approved folder must not be a parent of the Data Root folder"),

            new ValidationRule(() => !UseApprovedImportFolder ||
                                     IsOutside(ImportFolder, ConfigurationLocation.ManagerFolder.Path),
                () => "The approved folder must not be located inside the Security Configuration folder"),

            new ValidationRule(
                () => !UseApprovedImportFolder || 
                      IsOutside(ConfigurationLocation.ManagerFolder.Path, ImportFolder),
                () => "The approved folder must not be a parent of the Security Configuration folder")
        );

        AddRule(
            () => Credentials,
            new ValidationRule(() => !UseApprovedImportFolder || 
                                     !UseImpersonation ||
                                     !Credentials.HasErrors,
                () => Credentials.Error)
        );
    }

    /// <summary>
    /// Uses the configured data folder unless it is the per-user default, in which case AssayData
    /// supplies the root.
    /// </summary>
    private string UsersDataRootFilePath => !Configuration.DataFolder.IsUserDefault()
        ? Configuration.DataFolder.Path
        : AssayData.UsersDataRootFilePath;

    /// <summary>
    /// Returns false, counting as a violation, when the result of E() holds for either path.
    /// Otherwise it is true only if folder is not under other or equal to it. Example:
    /// "C:\Database" against "C:\Data" normalizes to "C:\Database\" and "C:\Data\", so there is no
    /// prefix match and the result is true.
    /// </summary>
    private bool IsOutside(string folder, string other)
    {
        if (folder.E() || other.E())
        {
            return false;
        }

        folder = NormalizePath(folder);
        other = NormalizePath(other);

        // The comparison ignores case, so "c:\data\x" counts as inside "C:\Data".
        return !folder.StartsWith(other, StringComparison.OrdinalIgnoreCase);
    }

    protected override bool CanMoveNext()
    {
        return !HasErrors;
    }

    protected override void DoMoveNext()
    {
        SaveConfiguration();

        // With the DataCertification feature, the method is fixed to SinglePrint and the
        // certification-method step is skipped.
        if (LicenseFeatures.HasFeature(Features.DataCertification))
        {
            Configuration.DataCertification.Method = DataCertificationMethod.SinglePrint;
            RaiseNavigatingTo(StepFactory.Create<ReportProtectionStep>());
            return;
        }

        RaiseNavigatingTo(StepFactory.Create<CertificationMethodStep>());
    }
        
    private void SaveConfiguration()
    {
        ApprovedImportFolder approvedImport = Configuration.ApprovedImport;
        approvedImport.Folder = ImportFolder;
        approvedImport.Enabled = UseApprovedImportFolder;
        // When the folder is disabled, the stored impersonation settings are left exactly as they
        // were.
        if (!UseApprovedImportFolder)
        {
            return;
        }

        approvedImport.UseImpersonation = UseImpersonation;
        // Without impersonation, account fields are blanked and the logon type reset to Interactive.
        approvedImport.Username = UseImpersonation ? Credentials.Username : "";
        approvedImport.Password = UseImpersonation ? Credentials.Password : "";
        approvedImport.Domain = UseImpersonation ? Credentials.Domain : "";
        approvedImport.LogonType = UseImpersonation ? Credentials.SelectedLogonType : LogonType.Interactive;
    }

    internal static string NormalizePath(string path)
    {
        // Resolves relative parts, then ensures exactly one trailing separator, so "C:\A" and
        // "C:\A\" both become "C:\A\". The trailing separator keeps a sibling like "C:\AB" from
        // matching "C:\A" as a prefix.
        return $"{Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}";
    }
        
    #endregion
}
