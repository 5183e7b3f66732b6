/*
 * Chooses the view for each setup-wizard step by testing the step object's runtime type against a
 * fixed list and returning the matching DataTemplate property, which XAML assigns. WPF calls
 * SelectTemplate with the displayed step, so adding a step type means adding a property, a type
 * test here and a XAML template.
 */
using NormeRex.Desktop.Security.SetupWizard.ViewModels;
using SecuritySetup;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Security.SetupWizard.Views
{
    /// <summary>
    /// Maps each wizard step view model type to its DataTemplate; every property must be set in
    /// XAML, or a matched step renders with a null template.
    /// </summary>
    public class WizardStepTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These are plain auto-properties with no defaults, read only inside SelectTemplate, so
        /// the order in which XAML sets them has no effect.
        /// </summary>
        public DataTemplate SecurityStatusStepTemplate { get; set; }
        public DataTemplate ConfigurationSourceStepTemplate { get; set; }
        public DataTemplate ImportLogsStepTemplate { get; set; }

        public DataTemplate AdministratorStepTemplate { get; set; }
        public DataTemplate AuthenticationMethodStepTemplate { get; set; }
        public DataTemplate AssayDataFolderStepTemplate { get; set; }

        public DataTemplate MADAuthenticationContextStepTemplate { get; set; }
        public DataTemplate WindowsAuthenticationContextStepTemplate { get; set; }

        public DataTemplate GroupSecurityUsersStepTemplate { get; set; }
        public DataTemplate AutoLoginAccountStepTemplate { get; set; }
        public DataTemplate ApprovedImportFolderStepTemplate { get; set; }
        public DataTemplate ReportProtectionStepTemplate { get; set; }
        public DataTemplate ElectronicSignaturesStepTemplate { get; set; }

        public DataTemplate AutoLoginSigningRightsWarningStepTemplate { get; set; }

        public DataTemplate ManagerDataContentStepTemplate { get; set; }

        public DataTemplate SecuritySummaryStepTemplate { get; set; }
        public DataTemplate DataCertificationStepTemplate { get; set; }
        public DataTemplate LoggingMethodSelectionStepTemplate { get; set; }
        public DataTemplate ManageExistingConfigurationStepTemplate { get; set; }

        /// <summary>
        /// The first matching "is" test wins, so a view model deriving from another listed type
        /// must be tested before its base.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item fails every is test and reaches the base call at the end.
            if (item is SecurityOptionsStep) return SecurityStatusStepTemplate;
            if (item is RestoreBackupStep) return ConfigurationSourceStepTemplate;
            if (item is RestoreLogsStep) return ImportLogsStepTemplate;
            if (item is AdministratorAccountsStep) return AdministratorStepTemplate;
            if (item is RoutineAccountStep) return AuthenticationMethodStepTemplate;
            if (item is SharedFolderStep) return AssayDataFolderStepTemplate;
            // Under the first-match rule, this test is reached only when the item is not a
            // SharedFolderStep.
            if (item is SharedFolderStep2) return MADAuthenticationContextStepTemplate;
            if (item is PrivateFolderStep) return WindowsAuthenticationContextStepTemplate;
            if (item is UserGroupStep) return GroupSecurityUsersStepTemplate;
            if (item is AutologinStep) return AutoLoginAccountStepTemplate;
            if (item is ImportFolderStep) return ApprovedImportFolderStepTemplate;
            if (item is ReportProtectionStep) return ReportProtectionStepTemplate;
            if (item is SignaturesStep) return ElectronicSignaturesStepTemplate;
            // The pairing of this view model with this template is set only here, because the two
            // names do not correspond; renaming either side means checking both this line and the
            // XAML key.
            if (item is StorageLocationStepViewModel) return AutoLoginSigningRightsWarningStepTemplate;
            if (item is ExistingDataStep) return ManagerDataContentStepTemplate;
            // This is another pairing whose names differ, so the summary template is shown for
            // ApplyConfigurationStepViewModel.
            if (item is ApplyConfigurationStepViewModel) return SecuritySummaryStepTemplate;
            if (item is CertificationMethodStep) return DataCertificationStepTemplate;
            if (item is LoggingMethodStep) return LoggingMethodSelectionStepTemplate;
            // This is tested last, so it applies only after every earlier test, including the one
            // for ExistingDataStep, has failed.
            if (item is ExistingDataStep2) return ManageExistingConfigurationStepTemplate;

            // Unlisted step types fall back to the default selection, which returns null and
            // leaves the step without a chosen template.
            return base.SelectTemplate(item, container);
        }
    }
}
