using System;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.PlugIns.DataImport;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// An import target.
    /// </summary>
    public interface IImportTarget
    {
        /// <summary>
        /// The particular target name.
        /// </summary>
        String ImportTargetName { get; }

        /// <summary>
        /// The dataype of this instance.
        /// </summary>
        DataType DataType { get; }

        /// <summary>
        /// Gets the measurement data types supported by this instance.
        /// </summary>
        NormeRex.Data.SupportedMeasurements Measurements { get; }

        /// <summary>
        /// The priority assigned to this data type.
        /// </summary>
        Int32 Priority { get; }
        
        /// <summary>
        /// Gets the known type.
        /// </summary>
        ImportTargetKnownType KnownType { get; }
    }
}
