/*
 * Intermediate base that only narrows the target to ISelectableImportTarget and passes the
 * constructor arguments straight through. Storages such as FieldMatrixImportStorage derive from it
 * to get a selectable target, and Save stays abstract for them to implement.
 */
using NormeRex.CurveFits;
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

namespace ImportWizard
{
    internal abstract class SelectableImportStorageBase<TTarget> : ImportResultStorageBase<TTarget>
        where TTarget : class, ISelectableImportTarget
    {
        protected SelectableImportStorageBase(AssayProtocolDataHub dataHub, PackageContent package, TTarget target)
            : base(dataHub, package, target)
        {
        }
    }
}
