// Stand-in for Syncfusion's DropDownButtonAdv and DropDownMenuItem (Syncfusion.Shared.Wpf, not served): plain WPF
// controls with only the members our code uses; they render nothing of their own (no drop-down opens).
namespace Syncfusion.Windows.Tools.Controls
{
    using System.ComponentModel;
    using System.Windows.Controls;

    /// <summary>A button holding a drop-down of menu items.</summary>
    public class DropDownButtonAdv : ContentControl
    {
#pragma warning disable CS0067 // the stand-in has no drop-down to open or close
        /// <summary>Raised before the drop-down opens; a handler may cancel it.</summary>
        public event CancelEventHandler DropDownOpening;

        /// <summary>Raised before the drop-down closes; a handler may cancel it.</summary>
        public event CancelEventHandler DropDownClosing;
#pragma warning restore CS0067
    }

    /// <summary>An item of a drop-down menu, itself holding items.</summary>
    public class DropDownMenuItem : HeaderedItemsControl
    {
    }
}
