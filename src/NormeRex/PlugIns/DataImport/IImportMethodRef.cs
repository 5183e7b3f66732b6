using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Describes where an import method lives and how it ranks. Its assembly path and type name
    /// together identify the type that is created.
    /// </summary>
    public interface IImportMethodRef
    {
        /// <summary>
        /// Gets the path to the assembly that contains the method.
        /// </summary>
        string AssemblyPath { get; }

        /// <summary>
        /// Gets the name of the class that provides a published instance of
        /// the import method as <see cref="NormeRex.PlugIns.ImportMethod.IImportMethod"/>.
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// Gets the method (i.e. CSV, MIDAS, ACCESS etc).
        /// </summary>
        NormeRex.Data.Xml.ImportMethod Method { get; }

        /// <summary>
        /// Gets the numeric priority of the method. Methods with lower numeric values
        /// are tested first and get a first-level attempt to import the data. Methods with
        /// higher numeric values are fallback methods, which are tested only when the
        /// data cannot be processed by methods with lower numeric values.
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// Gets a value indicating whether this method is a fallback method.
        /// </summary>
        bool IsFallback { get; }
    }
}
