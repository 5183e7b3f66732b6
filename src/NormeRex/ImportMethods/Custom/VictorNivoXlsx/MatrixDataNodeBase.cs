using NormeRex.Data;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class MatrixDataNodeBase.
    /// </summary>
    internal abstract class MatrixDataNodeBase
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <returns>System.String.</returns>
        public abstract string GetName();

        /// <summary>
        /// Reads the data.
        /// </summary>
        /// <returns>IMatrix&lt;System.Double&gt;.</returns>
        public abstract IMatrix<double> ReadData();
    }
}
