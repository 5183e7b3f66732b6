/*
 * Declares the contract for building sample table data from a context that exposes a layout and a
 * container count.
 */
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Data.Assays
{
    public interface ISampleDataBuilder
    {
        SampleTableData Build(ISampleDataContext context, string[] currentValues = null);
    }

    public interface ISampleDataContext
    {
        Layout.LayoutDetails.Layout Layout { get; }

        int ContainerCount { get; }
    }
}
