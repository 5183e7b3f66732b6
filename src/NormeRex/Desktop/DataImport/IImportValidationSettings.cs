/*
 * Declares read-only settings for import validation: a security-feature flag, an approved folder
 * path, a file size limit and an ignored-modification duration.
 */
namespace NormeRex.Desktop.DataImport
{
    public interface IImportValidationSettings
    {
        bool HasSecurityFeature { get; }
        
        string ApprovedFolderPath { get; }
        
        double ImportFileSizeLimitMB { get; }

        int IgnoredFileModificationDuration { get; }
    }
}
