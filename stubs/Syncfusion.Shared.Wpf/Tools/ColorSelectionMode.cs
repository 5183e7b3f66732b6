// Stand-in for Syncfusion's ColorSelectionMode (Syncfusion.Shared.Wpf, not served): the colour models a ColorPicker shows.
namespace Syncfusion.Windows.Tools
{
    public enum ColorSelectionMode
    {
        RGB,
        HSV,
    }
}
