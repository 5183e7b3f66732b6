using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// A transform's inclusion in the report.
    /// </summary>
    public interface ITransformInclusion
    {
        /// <summary>
        /// Returns a value indicating whether this instance is included.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is included; otherwise, <c>false</c>.
        /// </returns>
        bool IsIncluded();

        /// <summary>
        /// Copies the matrix results from the cached transform data to the current data context.
        /// </summary>
        void CopyMatrix();
    }
}
