using System;
using NormeRex.Data.Xml;
using NormeRex.Data.Analysis;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for transform operating with a single plate.
    /// </summary>
    public interface ITransform : IDisposable
    {
        /// <summary>
        /// Gets <see cref="ITransform"/> z container index.
        /// </summary>
        int ZContainerIndex { get; }

        /// <summary>
        /// Gets Z transform number.
        /// </summary>
        int ZTransformIndex { get; }

        /// <summary>
        /// Executes transform and provides separate part of the transform computation.
        /// </summary>
        /// <returns>Executed transform output.</returns>
        TransformOutput Execute();

        /// <summary>
        /// Creates transform control.
        /// </summary>
        /// <returns>Transform control.</returns>
        Data.Xml.AnalysisControl CreateAnalysisControl(string id);
    }
}
