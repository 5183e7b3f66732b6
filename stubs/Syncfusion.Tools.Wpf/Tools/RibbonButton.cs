// Stand-in for Syncfusion's RibbonButton (Syncfusion.Tools.Wpf, not served): a plain WPF button on a ribbon bar; it
// renders nothing of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls;

    public partial class RibbonButton : Button
    {
        public void Dispose()
        {
        }
    }
}
