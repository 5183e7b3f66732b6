/*
 * Three choices for where the histogram's vertical axis crosses: minimum, maximum or automatic.
 */
namespace NormeRex.Desktop.ExcelChartEditor.ViewModel
{
    public enum HistogramVerticalAxisCrosses
    {
        MinimumAxisValue,
        MaximumAxisValue,
        Automatic
    }
}
