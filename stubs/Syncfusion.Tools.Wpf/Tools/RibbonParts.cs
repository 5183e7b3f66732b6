// Stand-in for Syncfusion's ribbon parts (Syncfusion.Tools.Wpf, not served): the quick access toolbar, the contextual tab
// group and the drop-down button of a ribbon bar; plain WPF items controls that render nothing of their own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls;

    /// <summary>The toolbar above the ribbon; its buttons are its items.</summary>
    public class QuickAccessToolBar : ItemsControl
    {
    }

    /// <summary>A group of tabs shown only in a context; its tabs are its items.</summary>
    public class ContextTabGroup : ItemsControl
    {
    }

    /// <summary>A ribbon bar's button that opens its items.</summary>
    public class DropDownButton : ItemsControl
    {
        public string Label { get; set; }
    }
}
