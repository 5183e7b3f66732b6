using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a common matrix model.
    /// </summary>
    public interface IMatrixFacade
    {
        /// <summary>
        /// Gets Z index.
        /// </summary>
        int ZIndex { get; }

        /// <summary>
        /// Gets matrix ID.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets matrix name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets matrix data type.
        /// </summary>
        MatrixType Type { get; }

        /// <summary>
        /// Gets matrix field data type.
        /// </summary>
        MatrixFieldType FieldType { get; }

        /// <summary>
        /// Gets a value indicating whether the matrix is raw.
        /// </summary>
        bool IsRaw { get; }

        /// <summary>
        /// Gets matrix numerical formatting.
        /// </summary>
        MatrixNumericalFormatting NumericalFormatting { get; }

        /// <summary>
        /// Flag label based on matrix ID if matrix has settings; otherwise - null.
        /// </summary>
        string FlagLabel { get; }

        /// <summary>
        /// Gets matrix XAxis time view type.
        /// </summary>
        MatrixXAxisTimeViewType TimeScale { get; }

        /// <summary>
        /// Gets matrix definition.
        /// </summary>
        /// <returns>Matrix definition.</returns>
        Matrix GetDefinition();

        /// <summary>
        /// Gets matrix settings.
        /// </summary>
        /// <returns>Matrix settings.</returns>
        MatrixSettings GetSettings();

        /// <summary>
        /// Gets matrix title.
        /// </summary>
        /// <param name="zContainerIndex">Z container index.</param>
        /// <returns>Matrix title.</returns>
        string GetName(int zContainerIndex);

        /// <summary>
        /// Gets a value indicating whether the matrix is excluded.
        /// </summary>
        /// <param name="zContainerIndex">Z container index.</param>
        bool IsExcluded(int zContainerIndex);

        /// <summary>
        /// Gets matrix axis.
        /// </summary>
        /// <param name="zAxisIndex">Z axis index</param>
        /// <returns>Matrix axis.</returns>
        MatrixAxis GetAxis(int zAxisIndex);

        /// <summary>
        /// Excludes matrix.
        /// </summary>
        /// <param name="zContainerIndex">Z container index.</param>
        /// <param name="substituteName">Substituting name.</param>
        void Exclude(int zContainerIndex, string substituteName);

        /// <summary>
        /// Gets matrix title.
        /// </summary>
        /// <param name="zContainerIndex">Z container index.</param>
        /// <returns>Matrix title.</returns>
        string GetTitle(int zContainerIndex);

        /// <summary>
        /// Gets matrix title units.
        /// </summary>
        /// <param name="zContainerIndex">Z container index.</param>
        /// <returns>Matrix title units.</returns>
        string GetUnits(int zContainerIndex);
    }
}
