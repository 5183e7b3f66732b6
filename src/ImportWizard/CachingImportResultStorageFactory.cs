/*
 * Hands out one import storage object per import target and reuses it on later calls for the same
 * target. Get first checks the cache dictionary. On a miss it calls BuildInstance, which picks a
 * concrete storage class from the target's runtime type and passes it the shared data hub and
 * package from the constructor. RunDetailsImportResultStorage is one such storage. On save, it
 * logs and then pushes the imported list data into the data hub's run-details container IDs.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.ImportMethod;

namespace ImportWizard
{
    internal class CachingImportResultStorageFactory : IImportResultStorageFactory
    {
        #region Fields

        private readonly AssayProtocolDataHub _dataHub;
        private readonly PackageContent _package;
        /// <summary>
        /// Keyed by the target object using its own equality. It holds only non-null storages, so
        /// each target maps to at most one instance for the factory's lifetime.
        /// </summary>
        private readonly Dictionary<IImportTarget, IImportResultStorage> _generatedInstances = new Dictionary<IImportTarget, IImportResultStorage>();

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Both arguments are required, and null throws at once. This ensures every storage built
        /// later receives a usable hub and package.
        /// </summary>
        public CachingImportResultStorageFactory(AssayProtocolDataHub dataHub, PackageContent package)
        {
            if (dataHub == null) throw new ArgumentNullException("dataHub");
            _dataHub = dataHub;
            _package = package ?? throw new ArgumentNullException("package");
        }

        #endregion

        #region Properties

        private AssayProtocolDataHub DataHub { get { return _dataHub; } }
        private PackageContent Package { get { return _package; } }

        #endregion

        #region Public methods

        /// <summary>
        /// A null target throws from the dictionary lookup before any type matching happens.
        /// </summary>
        public IImportResultStorage Get(IImportTarget target)
        {
            if (_generatedInstances.ContainsKey(target))
            {
                return _generatedInstances[target];
            }

            // A null result is returned but not cached, so an unsupported target is matched again
            // on every call.
            var instance = BuildInstance(target);
            if (instance != null)
            {
                _generatedInstances[target] = instance;
            }

            return instance;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The checks run top to bottom, and the first type that matches wins. A target that fits
        /// several of these types gets the storage of the earliest one, so reordering the checks
        /// can change which storage is used.
        /// </summary>
        private IImportResultStorage BuildInstance(IImportTarget target)
        {
            var namedTarget = target as NamedImportTarget;
            if (namedTarget != null)
            {
                return new MeasurementsImportStorage(DataHub, Package, namedTarget);
            }

            var containerIdsTarget = target as ContainerIdsImportTarget;
            if (containerIdsTarget != null)
            {
                return new RunDetailsImportResultStorage(DataHub, Package, containerIdsTarget);
            }

            var fieldMatrixDataTarget = target as FieldMatrixImportTarget;
            if (fieldMatrixDataTarget != null)
            {
                return new FieldMatrixImportStorage(DataHub, Package, fieldMatrixDataTarget);
            }

            var transformParameterTarget = target as TransformParameterSection;
            if (transformParameterTarget != null)
            {
                return new ListDataImportSaver(DataHub, Package, transformParameterTarget);
            }

            var paramEntryTarget = target as ParamEntryImportTarget;
            if (paramEntryTarget != null)
            {
                return new ListDataSaveHandler(DataHub, Package, paramEntryTarget);
            }

            var layoutTarget = target as LayoutImportTarget;
            if (layoutTarget != null)
            {
                return new RawDataImportSaver(DataHub, Package, layoutTarget);
            }

            var indexedTarget = target as IndexedImportTarget;
            if (indexedTarget != null)
            {
                return new MatrixTransformSaveHandler(DataHub, Package, indexedTarget);
            }

            // Reached when the target matches none of the seven types.
            return null;
        }

        #endregion
    }

    internal class RunDetailsImportResultStorage : ImportResultStorageBase<ContainerIdsImportTarget>
    {
        public RunDetailsImportResultStorage(AssayProtocolDataHub dataHub, PackageContent package, ContainerIdsImportTarget containerIdsTarget) : base(dataHub,  package, containerIdsTarget)
        {
        }

        /// <summary>
        /// A null import result throws before anything is logged or written to the hub.
        /// </summary>
        public override void Save(IImportResult importResult, MetaDataData[] certificationMetaData = null)
        {
            if (importResult == null)
            {
                throw new ArgumentNullException("importResult");
            }
            NormeRex.Common.Logger.Debug("Applying imported data for " + Target.ImportTargetName + " section.", LastExceptionHolder.LastException);
            // Only importResult.ListData is used. It goes straight to the hub's run-details
            // container ID update.
            DataHub.UpdateRunDetailsContainerIDs(importResult.ListData);
        }
    }
}
