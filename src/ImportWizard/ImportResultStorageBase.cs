/*
 * Base class for import storages. The constructor null-checks the data hub, package and target and
 * keeps them, and subclasses read them through protected properties when their Save applies a
 * result. The package name is read once at construction and exposed as Name, so it reflects the
 * package that is current at that moment, not at save time.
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
using System;

namespace ImportWizard
{
    /// <summary>
    /// Subclasses fix TTarget to the target type their Save reads, such as a named or field matrix
    /// target.
    /// </summary>
    internal abstract class ImportResultStorageBase<TTarget> : IImportResultStorage
        where TTarget : class, IImportTarget
    {
        private readonly AssayProtocolDataHub _dataHub;
        private readonly PackageContent _package;
        private readonly TTarget _target;
        private readonly string _name;

        public abstract void Save(IImportResult importResult, MetaDataData[] certificationMetaData = null);

        protected ImportResultStorageBase(AssayProtocolDataHub dataHub, PackageContent package, TTarget target)
        {
            AssayProtocolDataHub checkedDataHub = dataHub;
            if (dataHub == null)
            {
                throw new ArgumentNullException(nameof(dataHub));

            };
            _dataHub = checkedDataHub;
            _package = package;
            if (package == null)
            {
                throw new ArgumentNullException(nameof(package));

            };
            TTarget checkedTarget = target;
            if ((object)target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            _target = checkedTarget;
            // Reads through the Package property, so this must stay after _package is assigned.
            _name = Package.GetCurrentPackageName();
        }

        protected AssayProtocolDataHub DataHub => _dataHub;

        protected PackageContent Package => _package;

        protected TTarget Target => _target;

        public string Name => _name;
    }
}
