/*
 * Maps a DataPointReference to the DataPointStyle used for that point.
 */
using NormeRex.Data.Pmc;

namespace NormeRex.Desktop.LayoutGrid
{
    public interface IStyleProvider
    {
        DataPointStyle GetStyle(DataPointReference dataPointReference);       
    }
}
