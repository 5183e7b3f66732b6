using System.Collections.Generic;
using NormeRex.Data.Assays;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.ImportMethods;

using SecLogUtils = NormeRex.Desktop.Shared.EnhancedSecurity;

namespace NormeRex.Desktop.Analysis.Helpers
{
    /// <summary>
    /// Helper extension methods for dealing with import results
    /// </summary>
    public static class ImportHelpers
    {
        /// <summary>
        /// Apply imported data to a target and add appropriate log entries
        /// </summary>
        public static void ApplyImportedDataAndAddLog(this IImportTarget target,
            AssayProtocolDataHub dataHub,
            ImportResult<double> importResult, IEnumerable<MetaData> customMeta = null)
        {
            // The audit entry is written before the data is applied, so it is recorded even if
            // applying then throws.
            SecLogUtils.AddAuditTrailEntryOperation(
                "Apply imported data",
                $"The {importResult.ImportedType} was imported and applied to {dataHub.Settings.GetOpenedPackageFileName(true)}");
            // customMeta may be null and is passed on unchanged.
            target.ApplyImportedData(dataHub, importResult, customMeta);
        }
    }
}
