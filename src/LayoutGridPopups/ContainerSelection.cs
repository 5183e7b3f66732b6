/*
 * Immutable holder that pairs a set of field containers with a flag for using a common container;
 * both values are set once, in the constructor.
 */
using NormeRex.Data.Pmc;

namespace LayoutGridPopups
{
    internal class ContainerSelection
    {
        private readonly FieldContainers mContainers;
        private readonly bool mUseCommonContainer;

        public ContainerSelection(FieldContainers containers, bool useCommonContainer)
            => (mContainers, mUseCommonContainer) = (containers, useCommonContainer);

        public FieldContainers Containers => mContainers;
        public bool UseCommonContainer => mUseCommonContainer;
	}
}
