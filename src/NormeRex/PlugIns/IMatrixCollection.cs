using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for matrix collection.
    /// </summary>
    public interface IMatrixCollection : IEnumerable<IMatrixFacade>
    {
        /// <summary>
        /// Gets the number of elements contained in the matrix collection.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets matrix model by its ID.
        /// </summary>
        /// <param name="matrixId">Matrix ID.</param>
        IMatrixFacade this[string matrixId] { get; }

        /// <summary>
        /// Gets numeric matrices.
        /// </summary>
        IReadOnlyList<IMatrixFacade> Numeric { get; }

        /// <summary>
        /// Gets field matrices.
        /// </summary>
        IReadOnlyList<IMatrixFacade> Field { get; }

        /// <summary>
        /// Gets matrix settings by its ID.
        /// </summary>
        /// <param name="matrixId">Matrix ID.</param>
        /// <returns>Matrix settings.</returns>
        MatrixSettings GetSettings(string matrixId);

        /// <summary>
        /// Gets a value indicating whether the <see cref="IMatrixCollection"/> contains a specific value.
        /// </summary>
        /// <param name="matrixId">Matrix ID.</param>
        /// <returns>The value indicating whether the MatrixInfoCollection contains the specified value.</returns>
        bool Contains(string matrixId);

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="matrixId">The key of the value to get.</param>
        /// <param name="value"> When this method returns, the value associated with the specified key. </param>
        /// <returns> true if the <see cref="IMatrixCollection"/> contains an element with the specified key; otherwise, false. </returns>
        bool TryGetValue(string matrixId, out IMatrixFacade value);

        /// <summary>
        /// Gets matrix index.
        /// </summary>
        /// <param name="matrix">Matrix.</param>
        /// <returns>Matrix index.</returns>
        int GetIndex(IMatrixFacade matrix);

        /// <summary>
        /// Extended matrix collection by new matrices, which are not present in the processor
        /// collection. For example, FLUI, FLUAVG. Also instance of extended version of anonymous
        /// matrix info is returned if it exists in the newly created matrices collection.
        /// </summary>
        /// <param name="raw">Collection of matrix identifiers, which are present in current
        /// report transform file</param>
        /// <returns>Extended matrix collection with new matrices</returns>
        SupportedMeasurements BuildExtended(SupportedMeasurements raw);
    }
}
