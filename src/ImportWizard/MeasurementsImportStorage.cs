/*
 * Applies an imported measurements result to the data hub. Units go first, then plate container
 * data and flagged run details, then field output, container IDs and certification metadata where
 * they apply. Save is the only entry point and needs a non-null result whose Measurements is set.
 */
using NormeRex.Common;
using NormeRex.Data.Analysis;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Performance;
using NormeRex.Desktop.QualityControl;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;
using System;
using System.Linq;

#nullable enable

namespace ImportWizard;

internal class MeasurementsImportStorage : ImportResultStorageBase<NamedImportTarget>
{
    public MeasurementsImportStorage(AssayProtocolDataHub dataHub, PackageContent package, NamedImportTarget target) : base(dataHub, package, target)
    {
    }

    public override void Save(IImportResult importResult, MetaDataData[] certificationMetaData = null)
    {
        if (importResult == null)
        {
            throw new ArgumentNullException(nameof(importResult));
        }

        Logger.Debug("Applying imported data for " + Target.ImportTargetName + " section.", LastExceptionHolder.LastException);
        // The ! operator skips the nullable check, so a result without Measurements throws here,
        // before anything is written.
        DataHub.UpdateMatricesUnits(importResult.Measurements!.Matrices);
        NormeRex.PlugIns.ImportMethod.MetaData[] metaData = importResult.MetaData;
        // Multiple container mode is not forced here; field output is written
        // separately below, and only when wanted.
        DataHub.Layout.UpdatePlateContainer(importResult.ImportedData, false, metaData, false);
        DataHub.ReplaceRunDetailsFlagged(importResult.ImportedData);
        // Field output is written only when the target declares at least one field matrix and the
        // result carries field data; a null FieldMatrices counts as none.
        if (Target.Measurements.FieldMatrices?.Any() == true && importResult.ImportedFieldData != null)
        {
            DataHub.Layout.UpdateFieldContainerOutput(importResult.ImportedFieldData);
        }

        if (importResult.ContainerIDs != null)
        {
            DataHub.UpdateRunDetailsContainerIDs(importResult.ContainerIDs);
        }

        // Runs last and receives the optional argument as given, which may be null.
        DataHub.ApplyCertificationMetaData(certificationMetaData);
    }
}
