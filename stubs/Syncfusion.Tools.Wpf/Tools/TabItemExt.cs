// Stand-in for Syncfusion's TabItemExt (Syncfusion.Tools.Wpf, not served): a plain WPF tab item; it renders nothing
// of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls;

    public class TabItemExt : TabItem
    {
    }
}
