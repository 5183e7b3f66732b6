using System.Collections.Generic;
using NormeRex.PlugIns.Scripts.Events;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents a sinlge raw or calculated matrix, containing all container and sampleInfo dependant data values.
    /// </summary>
    public interface IMatrixFacade
    {
        /// <summary>
        /// Gets the data values in the matrix, indexed by the findDependantValues.
        /// </summary>
        IReadOnlyList<double> Values { get; }

        /// <summary>
        /// This method is to set the massive values if no file import intended.
        /// </summary>
        /// <param name="values">Values stored in standard methodology</param>
        void SetAllValues(IReadOnlyList<double> values);

        /// <summary>
        /// Gets the data measurement id of the matrix.
        /// </summary>
        string MeasurementName { get; }

        /// <summary>
        /// Gets the name of this method.
        /// </summary>
        string Name { get; }

    }
}
