/*
 * An ISampleDataContext that holds only a layout and a container count, both fixed when it is
 * constructed.
 */
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Data.Assays
{
    public class SampleDataContextSlim : ISampleDataContext
    {
        private readonly NormeRex.Data.Layout.LayoutDetails.Layout _layout;
        private readonly int _containerCount;

        public SampleDataContextSlim(NormeRex.Data.Layout.LayoutDetails.Layout layout, int containerCount)
        {
            _layout = layout;
            _containerCount = containerCount;
        }

        public NormeRex.Data.Layout.LayoutDetails.Layout Layout => _layout;
        public int ContainerCount => _containerCount;
    }
}
