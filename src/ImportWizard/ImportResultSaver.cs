/*
 * Stores an import result in the storage chosen for its target and records the action in the audit
 * trail.
 */
namespace ImportWizard
{
    using System;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.Security;

    internal class ImportResultSaver
    {
        private readonly IImportResultStorageFactory storageFactory;
        private readonly ISecurityManagerClient security;

        public ImportResultSaver(IImportResultStorageFactory storageFactory, ISecurityManagerClient security)
        {
            this.storageFactory = storageFactory
                                  ?? throw new ArgumentNullException(nameof(storageFactory));
            this.security = security
                            ?? throw new ArgumentNullException(nameof(security));
        }

        private IImportResultStorageFactory StorageFactory => storageFactory;
        private ISecurityManagerClient Security => security;

        /// <summary>
        /// metaData defaults to null and is passed to Save as given.
        /// </summary>
        public void SaveImportResult(IImportTarget target, NormeRex.PlugIns.ImportMethod.IImportResult importResult, NormeRex.Data.Xml.MetaDataData[] metaData = null)
        {
            // The factory picks the storage for this target; its Name appears in the audit
            // message.
            var storage = StorageFactory.Get(target);
            storage.Save(importResult, metaData);
            // The audit entry is written only after Save returns, so a Save that throws leaves no
            // entry.
            Security.AddAuditTrailEntryOperation(
                "Apply imported data",
                $"The {importResult.ImportedType} was imported and applied to {storage.Name}");
        }
    }
}
