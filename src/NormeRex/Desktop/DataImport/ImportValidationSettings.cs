/*
 * Adapts local settings, common settings, license features and security configuration into the
 * values of IImportValidationSettings. The security flag and approved folder are computed once in
 * the constructor, so later changes to the license or the security configuration are not seen by
 * this instance. The file size limit and the ignored modification duration are read from their
 * providers on every access.
 */
using System;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Licensing;

namespace NormeRex.Desktop.DataImport
{
    public class ImportValidationSettings : IImportValidationSettings
    {
        private readonly ILocalSettingsProvider localSettingsProvider;
        private readonly ICommonSettings commonSettings;
        private readonly ILicenseFeatures licenseFeatures;
        private readonly SecurityConfiguration securityConfiguration;

        private readonly bool hasSecurityFeature;
        private readonly string approvedFolderPath;

        public ImportValidationSettings(
            ILocalSettingsProvider localSettingsProvider, 
            ICommonSettings commonSettings, 
            ILicenseFeatures licenseFeatures, 
            SecurityConfiguration securityConfiguration)
        {
            // All four dependencies are required; a null argument throws ArgumentNullException.
            if (localSettingsProvider == null)
            {
                throw new ArgumentNullException(nameof(localSettingsProvider));
            }

            this.localSettingsProvider = localSettingsProvider;
            this.commonSettings = commonSettings ?? throw new ArgumentNullException(nameof(commonSettings));
            this.licenseFeatures = licenseFeatures ?? throw new ArgumentNullException(nameof(licenseFeatures));
            this.securityConfiguration = securityConfiguration ?? throw new ArgumentNullException(nameof(securityConfiguration));

            // These lines read through the properties, so they must stay after the fields are
            // assigned. The flag is true only when the license has EnhancedSecurity and the
            // security configuration is enabled; either missing gives false.
            hasSecurityFeature = LicenseFeatures.HasFeature(Features.EnhancedSecurity) && SecurityConfiguration.Enable;
            // When security is off, the folder is an empty string rather than null, and
            // ApprovedImport is not read at all.
            approvedFolderPath = HasSecurityFeature ? SecurityConfiguration.ApprovedImport.Folder : string.Empty;
        }

        private ILocalSettingsProvider LocalSettingsProvider => localSettingsProvider;

        private ICommonSettings CommonSettings => commonSettings;

        private ILicenseFeatures LicenseFeatures => licenseFeatures;

        private SecurityConfiguration SecurityConfiguration => securityConfiguration;

        public bool HasSecurityFeature => hasSecurityFeature;

        public string ApprovedFolderPath => approvedFolderPath;

        public double ImportFileSizeLimitMB => CommonSettings.ImportFileSizeLimitMB;

        public int IgnoredFileModificationDuration => LocalSettingsProvider.IgnoredFileModificationDuration;
    }
}
