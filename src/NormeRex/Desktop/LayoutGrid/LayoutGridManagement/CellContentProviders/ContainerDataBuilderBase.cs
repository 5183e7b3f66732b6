/*
 * Turns a list of matrix references into container data by mapping each reference to a matrix data
 * iterator, with subclasses supplying that mapping for their container type. The constructor
 * rejects null for every dependency and gives subclasses read-only access to them.
 */
using System;
using System.Linq;
using NormeRex.Data.Pmc;
using System.Collections.Generic;

using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories;
using Models_GridContentSize = NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models.GridContentSize;
using DataIterators_IMatrixDataIterator = NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators.IMatrixDataIterator;
using ArgumentNullException = System.ArgumentNullException;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders
{
    public abstract class ContainerDataBuilderBase<T> : IContainerDataBuilder
    {
        private readonly ContainersBase<T> _containers;
        private readonly IEnumerable<DataPointReference> _matricesToBuild;
        private readonly Models_GridContentSize _gridContentSize;
        private readonly LayoutGridStyle _style;
        private readonly IStyleProvider _styleProvider;

        protected ContainerDataBuilderBase(ContainersBase<T> containers, IEnumerable<DataPointReference> matricesToBuild, Models_GridContentSize gridContentSize, LayoutGridStyle style, IStyleProvider styleProvider)
        {
            // The null checks run in this order, so when several arguments are null the exception
            // names styleProvider first.
            _styleProvider = styleProvider ?? throw new ArgumentNullException(nameof(styleProvider));
            _containers = containers ?? throw new ArgumentNullException(nameof(containers));
            _matricesToBuild = matricesToBuild ?? throw new ArgumentNullException(nameof(matricesToBuild));
            _gridContentSize = gridContentSize ?? throw new ArgumentNullException(nameof(gridContentSize));
            _style = style ?? throw new ArgumentNullException(nameof(style));
        }

        protected ContainersBase<T> Containers => _containers;

        protected IEnumerable<DataPointReference> MatricesToBuild =>_matricesToBuild;

        protected Models_GridContentSize GridContentSize => _gridContentSize;

        protected LayoutGridStyle Style => _style;

        protected IStyleProvider StyleProvider => _styleProvider; 

        public IContainerData Build()
        {
            // Select is deferred, so GetMatrixDataIterator runs only when the container's Matrices
            // are enumerated. It runs again on each enumeration, not once here.
            return new ContainerData(BuildIterators());
        }

        private IEnumerable<DataIterators_IMatrixDataIterator> BuildIterators()
        {
            return MatricesToBuild.Select(GetMatrixDataIterator);
        }

        /// <summary>
        /// Called once per matrix reference on each enumeration, in the order of MatricesToBuild.
        /// </summary>
        protected abstract DataIterators_IMatrixDataIterator GetMatrixDataIterator(DataPointReference matrixReference);
    }
}
