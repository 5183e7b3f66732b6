// Stand-in for Syncfusion's TabControlExt (Syncfusion.Tools.Wpf, not served): a plain WPF tab control; it renders
// nothing of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls;

    public class TabControlExt : TabControl
    {
    }
}
