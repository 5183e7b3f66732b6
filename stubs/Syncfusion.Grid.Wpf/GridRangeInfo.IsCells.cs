// Stand-in for Syncfusion.Grid.Wpf (not served): GridRangeInfo's IsCells, which MeasurementsEditor reads on the field
// grid's selected ranges (a range of cells: neither whole rows, whole columns nor the whole table).
namespace Syncfusion.Windows.Controls.Grid
{
    public partial class GridRangeInfo
    {
        public bool IsCells => !IsRows && !IsCols && !IsTable;
    }
}
