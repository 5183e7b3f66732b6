using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Validation;

namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Checks run before import. Each method returns a ValidationResult instead of throwing, and
    /// addToAuditTrail controls whether the check is recorded.
    /// </summary>
    public interface IImportValidation
    {
        /// <summary>
        /// Validates the specified import source.
        /// This includes validation of the security permission level, the file contents, the file
        /// modification date, the size and dimensions etc.
        /// </summary>
        ValidationResult ValidateImportSource(ImportSource source, DataType dataType, bool addToAuditTrail = false);
        
        /// <summary>
        /// Validates the files in the specified import source.
        /// </summary>
        ValidationResult ValidateImportFiles(ImportSource source);

        /// <summary>
        /// Gets the import permission level.
        /// </summary>
        ImportPermissionLevel GetImportSecurityUserLevel(bool addToAuditTrail, out RichTextMessage errorMessage);

        /// <summary>
        /// Validates import permissions.
        /// </summary>
        ValidationResult ValidateImportPermissions(ImportSource source, DataType dataType, bool addToAuditTrail);

        /// <summary>
        /// Validate file modifications.
        /// </summary>
        ValidationResult ValidateNoModification(ImportSource source, DataType dataType, bool addToAuditTrail);

        /// <summary>
        /// Validates the import certificate.
        /// </summary>
        ValidationResult ValidateCertificate(ImportSource source, DataType dataType, bool addToAuditTrail);
    }
}
