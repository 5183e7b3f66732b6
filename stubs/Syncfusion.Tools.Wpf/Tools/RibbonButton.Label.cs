// Stand-in for Syncfusion's RibbonButton (Syncfusion.Tools.Wpf, not served): its label and size.
namespace Syncfusion.Windows.Tools.Controls
{
    public partial class RibbonButton
    {
        /// <summary>The button's text.</summary>
        public string Label { get; set; }

        /// <summary>How large the button is drawn on its bar.</summary>
        public SizeForm SizeForm { get; set; } = SizeForm.Small;
    }

    /// <summary>The sizes of a ribbon item.</summary>
    public enum SizeForm
    {
        ExtraSmall,
        Small,
        Large,
    }
}
