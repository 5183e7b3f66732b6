using System.ComponentModel;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Defines a data transfer object for an <see cref="PlugIns.ImportMethod.ImportResult"/>.
    /// <para>Since there is a high chance of breaking changes in the future,
    /// this type intentionally breaks the other model types.</para>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ImportResultData
    {
        /// <summary>
        /// Gets or sets the <see cref="Data.Pmc.Containers{T}"/> double values
        /// in <see cref="NormeRex.Data.Persistence.ExportType.Output1"/> format.
        /// </summary>
        public string ImportedData { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Data.Pmc.FieldContainers"/> values.
        /// </summary>
        public string FieldData { get; set; }

        /// <summary>
        /// Gets the container IDs.
        /// </summary>
        public string[] ContainerIDs { get; set; }

        /// <summary>
        /// Gets the raw data.
        /// </summary>
        public string Raw { get; set; }
    }
}
