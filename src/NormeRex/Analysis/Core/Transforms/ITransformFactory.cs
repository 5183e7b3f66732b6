/*
 * Contract for creating a plug-in transform from its settings plus its container and transform
 * indices.
 */
using            NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.Transforms
{
    #region Interfaces

    public interface ITransformFactory
    {
        PlugIns.ITransform Create(
            NormeRex.Data.Xml.Transform transformSettings,
            int zContainerIndex,
            int zTransformIndex);
    }

    #endregion
}
