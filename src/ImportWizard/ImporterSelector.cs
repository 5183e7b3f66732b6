/*
 * Chooses the import runner for a setout from the dependency container. Measurement targets get
 * SignatureImportRunner, and every other data type gets StandardImportRunner.
 */
using System;
using NormeRex.Desktop.DataImport;

namespace ImportWizard
{
    /// <summary>
    /// Resolves an <see cref="IImporter"/> via a <see cref="NormeRex.PlugIns.IDependencyContainer"/>.
    /// </summary>
    internal class ImporterSelector : IImporterProvider
    {
        readonly NormeRex.PlugIns.IDependencyContainer container;

        public ImporterSelector(NormeRex.PlugIns.IDependencyContainer container)
        {
            this.container = container ?? throw new System.ArgumentNullException(nameof(container));
        }

        NormeRex.PlugIns.IDependencyContainer Container => container;

        /// <summary>
        /// Each read of this property resolves from the container again. The conditional in
        /// CreateImporter reads only the one property it returns.
        /// </summary>
        IImporter SignatureImporter => Container.Resolve<SignatureImportRunner>();

        IImporter StandardImporter => Container.Resolve<StandardImportRunner>();

        public IImporter CreateImporter(NormeRex.Desktop.DataImport.ImportSetout setout)
        {
            bool isMeasurements = setout.ImportTarget.DataType == NormeRex.Data.DataType.Measurements;
            return isMeasurements ? SignatureImporter : StandardImporter;
        }
    }
}
