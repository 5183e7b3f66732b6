using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// A factory for creating a transform's inclusion in the report.
    /// </summary>
    public interface ITransformInclusionFactory
    {
        /// <summary>
        /// Creates a transform report inclusion.
        /// </summary>
        /// <param name="transformSettings">The transform settings.</param>
        /// <param name="zContainerIndex">Index of the z container.</param>
        /// <param name="zTransformIndex">Index of the z transform.</param>
        /// <returns>The new transform report inclusion instance.</returns>
        ITransformInclusion Create(Transform transformSettings, int zContainerIndex, int zTransformIndex);
    }
}
