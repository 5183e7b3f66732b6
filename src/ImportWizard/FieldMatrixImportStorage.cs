/*
 * Stores one imported field matrix. Save rejects a null result and logs the target name. It then
 * hands the result's list data to the data hub for the run-details field data entry that the
 * target's index selects.
 */
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.PlugIns.ImportMethod;
using System;

#nullable enable

namespace ImportWizard;

internal class FieldMatrixImportStorage : SelectableImportStorageBase<FieldMatrixImportTarget>
{
    public FieldMatrixImportStorage(AssayProtocolDataHub dataHub, PackageContent package, FieldMatrixImportTarget target) : base(dataHub, package, target)
    {
    }

    public override void Save(IImportResult importResult, MetaDataData[] certificationMetaData = null)
    {
        if (importResult == null)
        {
            throw new ArgumentNullException(nameof(importResult));
        }

        Logger.Debug("Applying imported data for " + Target.ImportTargetName + " section.", LastExceptionHolder.LastException);
        // Target.Index picks which field data entry receives this list data.
        DataHub.UpdateRunDetailsFieldData(importResult.ListData, Target.Index);
    }
}
