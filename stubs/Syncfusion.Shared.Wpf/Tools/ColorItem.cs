// Stand-in for Syncfusion's ColorItem (Syncfusion.Shared.Wpf, not served): one entry of a palette's colors.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Media;

    public class ColorItem
    {
        public string ColorName { get; set; }

        public Brush Color { get; set; }
    }
}
