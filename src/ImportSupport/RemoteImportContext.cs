/*
 * Holds what one import needs (data type, measurements, layout, method settings, import config,
 * storage and log) as settable properties; deriving from MarshalByRefObject lets it be used by
 * reference across application domain boundaries.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Import;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;


namespace ImportSupport
{
    /// <summary>
    /// Represents the import context.
    /// </summary>
    internal class RemoteImportContext : MarshalByRefObject, IImportContext
    {
        #region IImportContext Members

        public DataType DataType { get; set; }

        /// <summary>
        /// The factory copies this from the assay configuration when the context is created.
        /// </summary>
        public NormeRex.Data.SupportedMeasurements Measurements { get; set; }

        public BaseLayout Layout { get; set; }

        public ImportMethodSettings Settings { get; set; }

        public ImportConfig ImportConfig { get; set; }

        /// <summary>
        /// The factory passes the same storage instance to every context it creates.
        /// </summary>
        public IPrimitiveStorage Storage { get; set; }

        public ILog Log { get; set; }

        #endregion
    }
}
