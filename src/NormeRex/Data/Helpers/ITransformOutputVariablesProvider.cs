using NormeRex.Data.MatrixTransform;
using System.Collections.Generic;

namespace NormeRex.Data.Helpers {
    /// <summary>
    /// Provides variables to be output in text to the report or to a file.
    /// </summary>
    public interface ITransformOutputVariablesProvider {
        /// <summary>
        /// The index is zero-based, and the current transform is left out unless
        /// includeCurrentTransform is true.
        /// </summary>
        IEnumerable<TransformOutputVariable> GetVariables(int zTransformIndex,
            bool includeCurrentTransform = false);
    }
}
