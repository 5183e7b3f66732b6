/*
 * Builds import contexts for a data type and its method settings. Each context is filled from the
 * assay configuration, common settings, storage and log that the constructor receives. Every
 * Create call returns a new RemoteImportContext. It reads the configuration's measurements and
 * layout and the import config at the moment of the call.
 */
using System;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;
using NormeRex.Data;
using NormeRex.Data.Import;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Configuration;
using ImportSupport;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Represents an import context factory.
    /// </summary>
    public class ImportContextFactory : IImportContextFactory
    {
        #region Constructor

        /// <summary>
        /// All four dependencies are required, and a null for any of them throws
        /// ArgumentNullException.
        /// </summary>
        public ImportContextFactory(IAssayConfiguration assayConfiguration, ICommonSettings commonSettings, IPrimitiveStorage primitiveStorage, ILog log)
        {
            if (assayConfiguration == null) throw new ArgumentNullException(nameof(assayConfiguration));

            AssayConfiguration = assayConfiguration;
            CommonSettings = commonSettings ?? throw new ArgumentNullException(nameof(commonSettings));
            PrimitiveStorage = primitiveStorage ?? throw new ArgumentNullException(nameof(primitiveStorage));
            Log = log ?? throw new ArgumentNullException(nameof(log));
        }

        #endregion

        #region Properties

        private IAssayConfiguration AssayConfiguration { get; }

        private ICommonSettings CommonSettings { get; }

        private IPrimitiveStorage PrimitiveStorage { get; }

        private ILog Log { get; }

        #endregion

        #region IImportContextFactory Members

        public IImportContext Create(DataType dataType, ImportMethodSettings settings)
        {
            // Every context this factory creates shares the same storage and log instances.
            return new RemoteImportContext
            {
                DataType = dataType,
                Measurements = AssayConfiguration.SupportedMeasurements,
                Layout = AssayConfiguration.Layout,
                Settings = settings,
                ImportConfig = CommonSettings.ImportConfig,
                Storage = PrimitiveStorage,
                Log = Log
            };
        }

        #endregion
    }
}
