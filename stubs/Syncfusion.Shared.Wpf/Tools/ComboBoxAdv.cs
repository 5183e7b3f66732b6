// Stand-in for Syncfusion's ComboBoxAdv (Syncfusion.Shared.Wpf, not served): a plain WPF combo box; it renders
// nothing of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls;

    public class ComboBoxAdv : ComboBox
    {
    }
}
