// Stand-in for Syncfusion's RibbonBar (Syncfusion.Tools.Wpf, not served): a plain WPF items control holding the bar's
// items; it renders nothing of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls;

    public partial class RibbonBar : ItemsControl
    {
        public void Dispose()
        {
        }
    }
}
