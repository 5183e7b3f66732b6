// Stand-in for Syncfusion's TreeViewAdv (Syncfusion.Tools.Wpf, not served): a plain WPF tree view; it renders nothing
// of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls;

    public class TreeViewAdv : TreeView
    {
    }
}
