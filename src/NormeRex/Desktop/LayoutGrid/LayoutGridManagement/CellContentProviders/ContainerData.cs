using System.Collections.Generic;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders
{
    /// <summary>
    /// Container data for a container e.g. a <see cref="Plate{T}"/> or <see cref="Slide"/>.
    /// </summary>
    public class ContainerData : IContainerData
    {
        private readonly IEnumerable<IMatrixDataIterator> _dataLayers;

        /// <summary>
        /// The sequence is stored as passed. If it is lazy, each enumeration of Matrices evaluates
        /// it again.
        /// </summary>
        public ContainerData(IEnumerable<IMatrixDataIterator> matrices)
        {
            _dataLayers = matrices;
        }

        /// <summary>
        /// The matrices in this container.
        /// </summary>
        public IEnumerable<IMatrixDataIterator> Matrices => _dataLayers;
    }
}
