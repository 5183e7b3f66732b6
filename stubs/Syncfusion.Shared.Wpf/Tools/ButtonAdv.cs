// Stand-in for Syncfusion's ButtonAdv (Syncfusion.Shared.Wpf, not served): a plain WPF button; it renders nothing
// of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls;

    public class ButtonAdv : Button
    {
    }
}
